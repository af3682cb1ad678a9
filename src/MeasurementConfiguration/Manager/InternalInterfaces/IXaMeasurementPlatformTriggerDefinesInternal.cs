/*
 * Collection contract for a platform trigger's defines: count, membership, enumeration and lookup
 * by an object argument.
 */
using System.Collections;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal automation interface of <see cref="Automation.PlatformTriggerDefinesAutomation"/>.
    /// </summary>
    public interface IXaMeasurementPlatformTriggerDefinesInternal
    {
        int Count { get; }
        /// <summary>
        /// Creates a define from a symbol name and a URI and returns its internal interface.
        /// </summary>
        IXaMeasurementPlatformTriggerDefineInternal Add(string symbolName, string uri);
        bool Contains(object define);
        IEnumerator GetEnumerator();
        IXaMeasurementPlatformTriggerDefineInternal Item(object define);
    }
}
