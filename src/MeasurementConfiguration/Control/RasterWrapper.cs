namespace torneTec.MeasurementConfiguration.Control
{
    using System.Collections;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using Common;
    using Common.ManagedResources;
    using Common.MeasurementConfiguration;
    using Common.Types.ExtensionMethods.ImagingExtension;
    using Helpers;
    using MeasurementConfiguration.Manager.InternalInterfaces;

    /// <summary>
    /// Wrapper class to represent the measurement configuration IRaster interface object.
    /// </summary>
    internal class RasterWrapper : TreeItemWrapperBase<IRaster>
    {
        #region Properties

        /// <summary>
        /// Gets the 16*16 bitmap for the object.
        /// </summary>
        /// <value>
        /// Returns 16*16 bitmap image for object.
        ///
        /// </value>
        public override BitmapSource Image
        {
            get
            {
                // The additional-raster icon is used only when the raster is both an
                // ITriggeredRaster and an IAdditionalRaster. Every other raster gets the plain
                // raster icon.
                var img = this.GetBitmapSourceFromString("PNGRaster");
                var triggeredRaster = this.InternalInterface as ITriggeredRaster;
                if (triggeredRaster != null)
                {
                    if (this.InternalInterface is IAdditionalRaster)
                    {
                        img = this.GetBitmapSourceFromString("PNGRasterAdditional");
                    }
                }

                return img;
            }
        }

        /// <summary>
        /// Gets the child items.
        /// </summary>
        /// <value>The child items.</value>
        public override IEnumerable Children
        {
            // A new wrapper is created on every read, so repeated reads never return the same
            // object.
            get { return new TriggerLinksWrapper { InternalInterface = this.InternalInterface }; }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public override string DisplayName
        {
            get { return this.InternalInterface.Name; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is default raster.
        /// </summary>
        /// <value><c>true</c> if this instance is default raster; otherwise, <c>false</c>.</value>
        private bool IsDefaultRaster
        {
            get
            {
                var internalRaster = this.InternalInterface as IRasterInternal;
                // Rasters that do not implement IRasterInternal are never treated as default and
                // never shown bold.
                return internalRaster != null && internalRaster.IsDefaultRaster;
            }
        }

        /// <summary>
        /// Gets the font weight.
        /// </summary>
        /// <value>
        /// The font of variables/rasters.
        /// </value>
        public override FontWeight FontWeight
        {
            get
            {
                return this.IsDefaultRaster ? FontWeights.Bold : base.FontWeight;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Ons the property changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A change of the default-raster flag refreshes only the font weight and the tooltip,
            // and is not passed to the base handler. All other property names go to the base.
            if (e.PropertyName == "IsDefaultRaster")
            {
                this.RaisePropertyChanged("FontWeight");
                this.RaisePropertyChanged("ToolTip");
            }
            else
            {
                base.OnPropertyChanged(sender, e);
            }
        }
        #endregion
    }
}
