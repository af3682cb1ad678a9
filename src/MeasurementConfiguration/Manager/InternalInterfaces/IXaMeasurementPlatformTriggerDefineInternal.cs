namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal automation interface of <see cref="Automation.PlatformTriggerDefineAutomation"/>.
    /// </summary>
    public interface IXaMeasurementPlatformTriggerDefineInternal
    {
        string SymbolName { get; set; }
        /// <summary>
        /// Paired with SymbolName; Add on the defines collection takes both values.
        /// </summary>
        string UniformResourceIdentifier { get; set; }
        void Remove();
    }
}
