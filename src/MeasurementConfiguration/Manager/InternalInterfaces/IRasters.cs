using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Interface for <see cref="Rasters"/> class.
    /// </summary>
    internal interface IModifiableRasters : IRasters
    {
        /// <summary>
        /// Adds a raster to the rasters.
        /// </summary>
        /// <param name="raster">Raster to add.</param>
        void Add(IRaster raster);

        /// <summary>
        /// Removes a raster from the Rasters.
        /// </summary>
        /// <param name="index">Index of the raster to remove.</param>
        void Remove(int index);

        /// <summary>
        /// Removes all rasters from the rasters.
        /// </summary>
        void RemoveAll();
    }
}
