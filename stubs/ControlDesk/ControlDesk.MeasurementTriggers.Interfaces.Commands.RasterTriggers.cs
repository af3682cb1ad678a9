// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.RasterTriggers.

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.RasterTriggers
{
    public class SetRasterTriggerEnabledCommand { }
    public class UnassignPlatformTriggerFromRasterTriggerCommand { }
}
