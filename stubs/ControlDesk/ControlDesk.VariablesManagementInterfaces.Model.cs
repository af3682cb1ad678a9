// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.VariablesManagementInterfaces.Model.

using System.Collections.Generic;

namespace torneTec.ControlDesk.VariablesManagementInterfaces.Model
{
    /// <summary>The variable description of a platform; a multi-core one consists of sub variable descriptions.</summary>
    public interface IVariableDescription
    {
        bool IsMultiCore { get; }

        IEnumerable<ISubVariableDescription> SubVariableDescriptions { get; }
    }
}
