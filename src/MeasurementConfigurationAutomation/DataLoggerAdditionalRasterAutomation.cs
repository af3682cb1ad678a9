namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using torneTec.Common.MeasurementConfiguration;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
    using torneTec.ToolAutomation.ControlDeskNG;
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Implementation of <see cref="IXaDataLoggerAdditionalRaster"/>: a data logger raster that was added
    /// to a data logger as additional raster of one of its rasters.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaDataLoggerAdditionalRaster))]
    public class DataLoggerAdditionalRasterAutomation : DataLoggerRasterAutomation, IXaDataLoggerAdditionalRaster
    {
        private readonly IAdditionalRaster additionalRaster;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">The additional raster; it is a triggered raster.</param>
        internal DataLoggerAdditionalRasterAutomation(IAdditionalRaster owner)
            : base((ITriggeredRaster)owner)
        {
            this.additionalRaster = owner;
        }

        /// <summary>
        /// Gets the raster of which this raster is the additional raster.
        /// </summary>
        public IXaDataLoggerRaster OriginalRaster
        {
            get { return new DataLoggerRasterAutomation(this.additionalRaster.OriginalRaster as ITriggeredRaster); }
        }

        /// <summary>
        /// Removes the additional raster; only allowed while the data logger is not active and the raster has no signals.
        /// </summary>
        public void Remove()
        {
            DataLoggerAutomation.ThrowExceptionWhenActive((this.additionalRaster.OriginalRaster as IRasterInternal)?.RasterContainer);

            if (this.additionalRaster is IRaster raster && raster.Signals.Count == 0)
            {
                this.additionalRaster.Remove();
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
    }
}
