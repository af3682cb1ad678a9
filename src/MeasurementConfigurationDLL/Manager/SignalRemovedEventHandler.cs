using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// Event handler for signal removed event.
    /// </summary>
    /// <param name="sender">Signal to be removed.</param>
    internal delegate void SignalRemovedEventHandler(ISignal sender);
}
