using System.Collections;

using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal automation interface of <see cref="Automation.PlatformTriggerDefinesAutomation"/>.
    /// </summary>
    public interface IXaMeasurementPlatformTriggerDefinesInternal
    {
        bool Contains(object define);
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaMeasurementPlatformTriggerDefineInternal Item(object define);
        IXaMeasurementPlatformTriggerDefineInternal Add(string symbolName, string uri);
    }
}
