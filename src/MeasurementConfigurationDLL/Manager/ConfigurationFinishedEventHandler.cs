using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// Event handler for the event that the configuration of a platform is finished.
    /// </summary>
    /// <param name="platform">Platform whose configuration is finished.</param>
    internal delegate void ConfigurationFinishedEventHandler(IPlatform platform);
}
