/*
 * Extends the public signal collection with enumeration of its signals and with internal add and
 * remove operations.
 */
using torneTec.Common.MeasurementConfiguration;
using System.Collections.Generic;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface ISignalsInternal : ISignals, IEnumerable<ISignal>
    {
        void Add(ISignalInternal signal);
        bool Remove(ISignalInternal signal);
    }
}
