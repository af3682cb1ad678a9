// Stand-in for the host's test API assembly: namespace torneTec.Test.ControlDesk.MeasurementConfiguration.
// Implemented by MeasurementConfigurationComponent, which registers itself as this service.

using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.Test.ControlDesk.MeasurementConfiguration
{
    public interface IMeasurementConfigurationTestApi
    {
        IXaMeasurementPlatformTriggers PlatformTriggers { get; }
    }
}
