// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.RasterTriggers.

using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Commands;

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.RasterTriggers
{
    public class SetRasterTriggerEnabledCommand : ApplicationCommandBase
    {
        public SetRasterTriggerEnabledCommand(string rasterTriggerId, bool isEnabled)
        {
            RasterTriggerId = rasterTriggerId;
            IsEnabled = isEnabled;
        }

        public string RasterTriggerId { get; }

        public bool IsEnabled { get; }
    }

    public class UnassignPlatformTriggerFromRasterTriggerCommand : ApplicationCommandBase
    {
        public UnassignPlatformTriggerFromRasterTriggerCommand(string rasterTriggerId)
        {
            RasterTriggerId = rasterTriggerId;
        }

        public string RasterTriggerId { get; }
    }
}
