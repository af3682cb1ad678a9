/*
 * Signal list whose Item lookup accepts only an int index; any other key type, names included,
 * yields null.
 */
using System.Collections;           // IEnumerable
using System.Collections.Generic;   // IEnumerator
using System.Linq;
using torneTec.Common;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// SignalsCollection
    /// </summary>
    internal class SignalsCollection : List<ISignal>, ISignals
    {
        #region ISignals
        public ISignal Item(object item)
        {
            if (item is int)
            {
                // ElementAt throws for an out-of-range index instead of returning null.
                return this.ElementAt((int)item);
            }

            return null;
        }
        #endregion
    }
}
