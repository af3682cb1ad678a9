// Stand-in for the host's variable description model of a platform (see Platform.cs): the device is the
// container part of its variables, and each device variable is the modern variable (IVariable) as well as the
// legacy one (IVDVariable). A variable's path is its unique name.
using System.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.Host
{
    public partial class Device : IVariableDescriptionPart
    {
        string IVariableDescriptionPart.Name => DisplayName;

        IGroup IVariableDescriptionPart.RootGroup => null;

        /// <summary>The variable with the path, or null.</summary>
        public DeviceVariable FindVariable(string path) => variables.FirstOrDefault(variable => variable.UniqueName == path);
    }

    public partial class DeviceVariable : IVariable
    {
        public IVariable ParentVariable => null;

        public IGroup ParentGroup => null;

        public IVariableDescriptionPart ParentContainerPart => Device;
    }
}
