/*
 * Contract for one platform trigger: reads and sets its name, condition, delay and timeout
 * settings, reports whether it is valid and removes it; its defines come back as a plain object.
 */
namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal automation interface of <see cref="Automation.PlatformTriggerAutomation"/>.
    /// </summary>
    public interface IXaMeasurementPlatformTriggerInternal
    {
        string Condition { get; set; }
        object Defines { get; }
        double Delay { get; set; }
        bool IsValid { get; }
        string Name { get; set; }
        double Timeout { get; set; }
        bool UseTimeout { get; set; }
        void Remove();
    }
}
