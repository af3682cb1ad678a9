using System.Collections;

using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal automation interface of <see cref="Automation.PlatformTriggerAutomation"/>.
    /// </summary>
    public interface IXaMeasurementPlatformTriggerInternal
    {
        string Name { get; set; }
        bool IsValid { get; }
        double Delay { get; set; }
        string Condition { get; set; }
        object Defines { get; }
        bool UseTimeout { get; set; }
        double Timeout { get; set; }
        void Remove();
    }
}
