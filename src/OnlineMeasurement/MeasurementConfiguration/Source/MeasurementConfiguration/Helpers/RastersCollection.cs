using System.Collections;           // IEnumerable
using System.Collections.Generic;   // IEnumerator
using System.Linq;
using torneTec.Common;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// RastersCollection
    /// </summary>
    internal class RastersCollection : List<IRaster>, IModifiableRasters
    {
        public RastersCollection()
        {
        }

        /// <summary>
        /// Copies the given rasters, so later changes to the source are not reflected. A null
        /// source throws ArgumentNullException.
        /// </summary>
        public RastersCollection(IEnumerable<IRaster> rasters) : base(rasters)
        {
        }

        #region IModifyRasters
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

        #region IRasters

        /// <summary>
        /// Item property which returns the an IRaster object for
        /// the given index.
        /// </summary>
        /// <param name="item">
        /// The index of the requested IRaster object.
        /// </param>
        /// <returns>
        /// The IRaster object at the given index.
        /// </returns>
        public IRaster Item(int item)
        {
            // Index only, with no name lookup. An index out of range throws.
            return this[item];
        }

        public bool Contains(string name)
        {
            // Case-sensitive name comparison.
            return this.Any(raster => raster.Name == name);
        }
        #endregion
    }
}
