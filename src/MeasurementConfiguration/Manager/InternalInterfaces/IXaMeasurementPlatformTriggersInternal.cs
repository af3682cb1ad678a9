using System.Collections;

using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal automation interface of <see cref="Automation.PlatformTriggersAutomation"/>.
    /// </summary>
    public interface IXaMeasurementPlatformTriggersInternal
    {
        bool Contains(object trigger);
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaMeasurementPlatformTriggerInternal Item(object trigger);
        IXaMeasurementPlatformTriggerInternal Add(string name);
    }
}
