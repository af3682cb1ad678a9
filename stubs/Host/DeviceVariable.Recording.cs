// Stand-in for the host's variable description model (see Device.Signals.cs): a device variable is a scalar
// value, which recorders record (a data logger's template lists them).
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.VariablesManagementInterfaces;

namespace torneTec.Host
{
    public partial class DeviceVariable : IScalarVariable
    {
        VariableKind IScalarVariable.Kind => VariableKind.Value;
    }
}
