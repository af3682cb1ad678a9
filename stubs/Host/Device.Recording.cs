// Stand-in for the host's variable description model of a platform (see Platform.cs, Device.Signals.cs): the
// variables that a description file gives have scalar types (Real, Int), so each device variable is a scalar
// variable, which a recorder can record. A parameter is a value; a variable of another kind is offered by the
// platform for measurement.
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.VariablesManagementInterfaces;

namespace torneTec.Host
{
    public partial class DeviceVariable : IScalarVariable
    {
        VariableKind IScalarVariable.Kind => Kind == "Parameter" ? VariableKind.Value : VariableKind.OfferedVariable;
    }
}
