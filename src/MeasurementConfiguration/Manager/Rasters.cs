/*
 * Holds a raster container's rasters in a monitored collection and exposes them through the
 * IRasters and IModifiableRasters views. The typed add methods create a plain or triggered raster
 * that knows this collection and its container. Dispose tears the whole set down after telling the
 * Disposing listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.DataTypes;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Collections;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// The rasters of a raster container: rasters, triggered rasters, raster groups and additional rasters.
    /// </summary>
    internal class Rasters : MonitoredCollection<IRasterInternal>, IModifiableRasters, IDisposingProvider, IDisposable
    {
        public event EventHandler Disposing;

        /// <summary>
        /// The raster is added without a name check; callers can test for duplicates with Contains,
        /// which compares names exactly.
        /// </summary>
        public Raster AddRaster(string name, RasterContainer rasterContainer, RasterTypes type, double samplingPeriod)
        {
            var raster = new Raster(this, rasterContainer, name, type, samplingPeriod);
            Add(raster);
            return raster;
        }

        public TriggeredRaster AddTriggeredRaster(string name, RasterContainer rasterContainer, RasterTypes type, double samplingPeriod)
        {
            var raster = new TriggeredRaster(this, rasterContainer, name, type, samplingPeriod);
            Add(raster);
            return raster;
        }

        #region IRasters Members

        IEnumerator<IRaster> IEnumerable<IRaster>.GetEnumerator()
        {
            foreach (IRasterInternal raster in this)
            {
                yield return raster;
            }
        }

        IRaster IRasters.this[int index] => this[index];

        public bool Contains(string name)
        {
            return ((IEnumerable<IRasterInternal>)this).Any(raster => raster.Name == name);
        }

        #endregion

        #region IModifiableRasters Members

        void IModifiableRasters.Add(IRaster raster)
        {
            // The cast throws InvalidCastException for a raster that is not an IRasterInternal.
            Add((IRasterInternal)raster);
        }

        void IModifiableRasters.Remove(int index)
        {
            RemoveAt(index);
        }

        void IModifiableRasters.RemoveAll()
        {
            Clear();
        }

        #endregion

        /// <summary>
        /// Disposes the rasters that are still held and empties the collection.
        /// </summary>
        public void Dispose()
        {
            // Listeners hear Disposing while the rasters are still in the collection.
            Disposing?.Invoke(this, EventArgs.Empty);
            // Looping over a copy keeps the loop valid even if a raster's Dispose changes the
            // collection. Rasters that are not IDisposable are skipped here but are still removed
            // by Clear.
            foreach (IDisposable raster in this.OfType<IDisposable>().ToList())
            {
                raster.Dispose();
            }
            Clear();
        }
    }
}
