namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// Event handler for events without arguments.
    /// </summary>
    internal delegate void SimpleEventHandler();
}
