/*
 * Collection contract for measurement signals that takes signal definitions as plain objects:
 * adding one or several, membership, lookup, enumeration, a bandwidth check and removing all
 * signals.
 */
using System.Collections;

using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal automation interface of <see cref="Automation.SignalsAutomation"/>.
    /// </summary>
    public interface IXaMeasurementSignalsInternal
    {
        int Count { get; }
        IXaMeasurementSignal Add(object SignalDefinition);
        /// <summary>
        /// Adds several definitions in one call; the flag chooses whether a warning raises an
        /// exception.
        /// </summary>
        int AddMultiple(object SignalDefinitions, bool ExceptionOnWarning);
        BandwidthCheckState CheckBandwidth();
        bool Contains(object SignalDefinition);
        IEnumerator GetEnumerator();
        IXaMeasurementSignal Item(object signalDef);
        void RemoveAll();
    }
}
