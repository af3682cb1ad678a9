using System.Collections;           // IEnumerable
using System.Collections.Generic;   // IEnumerator
using System.Linq;
using torneTec.Common;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// PlatformsCollection
    /// </summary>
    internal class PlatformsCollection : List<IPlatform>, IModifiablePlatforms
    {
        #region IModifyPlatform
        /// <summary>
        /// Removes the first element equal to the one at index, which is not always that slot. An
        /// index out of range throws ArgumentOutOfRangeException.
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

        #region IPlatforms

        /// <summary>
        /// Item property which returns the an IPlatform object for
        /// the given item.
        /// </summary>
        /// <param name="item">
        /// If item is of type int the item will be handled as an index
        /// and returns the matching IPlatform object.
        /// For string the search will looking for a matching name of an
        /// IPlatform object and return it. If no matching object
        /// is found null will be returned.
        /// </param>
        /// <returns>
        /// In case of success an IPlatform object which could be edited.
        /// Any other case will return null.
        /// </returns>
        public IPlatform Item(object item)
        {
            IPlatform lPlatform = null;
            // Any key other than int or string yields null. An out-of-range int throws rather than
            // returning null.
            if (item is int)
            {
                int index = (int)item;
                lPlatform = this[index];
            }
            else if (item is string)
            {
                string name = (string)item;
                foreach (IPlatform p in this)
                {
                    // Case-sensitive ordinal match; the first platform with that name wins.
                    if (name == p.Name)
                    {
                        lPlatform = p;
                        break;
                    }
                }
            }

            return lPlatform;
        }

        public bool Contains(string name)
        {
            // Same case-sensitive comparison as Item(string).
            return this.Any(platform => platform.Name == name);
        }
        #endregion
    }
}
