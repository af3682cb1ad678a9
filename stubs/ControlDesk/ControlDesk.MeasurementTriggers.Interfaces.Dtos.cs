// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos.

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos
{
    public enum RasterTriggerType { }
    public class DefineDto { }
    public class RasterTriggerDto { }
    public class PlatformTriggerDto { }
}
