using System.Collections;           // IEnumerable
using System.Collections.Generic;   // IEnumerator
using System.Linq;
using torneTec.Common;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// TriggersCollection
    /// </summary>
    internal class TriggersCollection : System.Collections.Generic.List<ITrigger>, IModifiableTriggers
    {
        #region IModifyTriggers
        /// <summary>
        /// Removes the first element equal to the one at index. An index out of range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Remove(int index)
        {
            Remove(this[index]);
        }

        public void RemoveAll()
        {
            this.Clear();
        }
        #endregion

        #region ITriggers

        /// <summary>
        /// Item property which returns the an ITrigger object for
        /// the given index.
        /// </summary>
        /// <param name="item">
        /// The index of the requested ITrigger object.
        /// </param>
        /// <returns>
        /// The ITrigger object at the given index.
        /// </returns>
        public ITrigger Item(int item)
        {
            // Index only, with no name lookup. An index out of range throws.
            return this[item];
        }

        public bool Contains(string name)
        {
            // Case-sensitive name comparison.
            return this.Any(trigger => trigger.Name == name);
        }
        #endregion
    }
}
