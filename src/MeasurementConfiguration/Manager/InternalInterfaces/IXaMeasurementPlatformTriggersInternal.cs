/*
 * Collection contract for platform triggers: count, membership, enumeration, lookup by an object
 * argument, and Add, which creates a trigger from a name and returns its internal interface.
 */
using System.Collections;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal automation interface of <see cref="Automation.PlatformTriggersAutomation"/>.
    /// </summary>
    public interface IXaMeasurementPlatformTriggersInternal
    {
        int Count { get; }
        IXaMeasurementPlatformTriggerInternal Add(string name);
        bool Contains(object trigger);
        IEnumerator GetEnumerator();
        IXaMeasurementPlatformTriggerInternal Item(object trigger);
    }
}
