namespace torneTec.MeasurementConfiguration.Control
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media.Imaging;
    using Common;
    using Common.DataTypes;
    using Common.ManagedResources;
    using Common.MeasurementConfiguration;
    using Common.Types.ExtensionMethods.ImagingExtension;
    using Common.Types.Utilities;
    using Helpers;

    /// <summary>
    /// Wrapper class to represent the measurement configuration IPlatform interface object.
    /// </summary>
    internal class PlatformWrapper : TreeItemWrapperBase<IPlatform>, IDisposable
    {
        #region Fields

        /// <summary>
        /// The child items.
        /// </summary>
        private InterfaceCollectionWrapper<RasterWrapper, IRaster, IRasters> children;

        /// <summary>
        /// The rasters which are part of the measurement variable selection.
        /// </summary>
        private Dictionary<IRaster, int> usedRastersCount;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PlatformWrapper"/> class.
        /// </summary>
        public PlatformWrapper()
        {
            // Maps each raster to the number of its signals currently in use. An entry is removed
            // when its count reaches zero, so ContainsKey means "in use".
            this.usedRastersCount = new Dictionary<IRaster, int>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the 16*16 bitmap for the object.
        /// </summary>
        /// <value>
        /// Returns 16*16 bitmap image for object.
        /// </value>
        public override BitmapSource Image
        {
            get
            {
                // Calculated-variables platforms get their own icon.
                return this.InternalInterface is ICalculatedVariablesPlatform ? Resource.Calculated_Type.CreateBitmapSource() :
                Resource.Platform.CreateBitmapSource();
            }
        }

        /// <summary>
        /// Gets the child items.
        /// </summary>
        /// <value>The child items.</value>
        public override IEnumerable Children
        {
            get
            {
                // The wrapper collection, the subscriptions and the filter are all set up on the
                // first read of Children. The signal handlers can therefore rely on children being
                // non-null.
                if (this.children == null)
                {
                    this.children = new InterfaceCollectionWrapper<RasterWrapper, IRaster, IRasters>(this.InternalInterface.Rasters);
                    this.InternalInterface.DisplayedRasters.RegisterCollectionChanged(this.OnDisplayedRastersChanged);
                    this.InternalInterface.RegisterPropertyChanged(this.OnPlatformPropertyChanged);

                    // Without the events service, the usage counts never change.
                    var events = ServiceAccess.GetService<IMeasurementConfigurationEvents>();
                    if (events != null)
                    {
                        events.SignalAdded += this.OnSignalAdded;
                        events.SignalRemoving += this.OnSignalRemoving;
                    }

                    // The filter can be applied only now, because the view is taken from the
                    // children collection.
                    this.SetFilterState(this.InternalInterface.FilteredRastersView);
                }

                return this.children;
            }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public override string DisplayName
        {
            get { return this.InternalInterface.DisplayName; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Keep count of all variables that were selected from a raster.
        /// </summary>
        /// <param name="sender">The sender.</param>
        private void OnSignalRemoving(ISignal sender)
        {
            var raster = sender.Raster;
            // Signals whose raster belongs to another platform are ignored.
            if (raster.Platform == this.InternalInterface)
            {
                // A removal without a matching earlier addition is ignored.
                if (this.usedRastersCount.ContainsKey(raster))
                {
                    this.usedRastersCount[raster]--;
                    if (this.usedRastersCount[raster] <= 0)
                    {
                        this.usedRastersCount.Remove(raster);
                        // hide raster in the column of the calculated platform trigger maps
                        var displayed = raster.Platform.DisplayedRasters.Contains(raster);
                        // A raster that stays in DisplayedRasters remains visible anyway, so no
                        // refresh is needed.
                        if (!displayed)
                        {
                            CollectionViewSource.GetDefaultView(this.children).Refresh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keep list of rasters that were selected from raster variable.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="temporary">if set to <c>true</c> [temporary].</param>
        private void OnSignalAdded(ISignal sender, bool temporary)
        {
            var raster = sender.Raster;
            if (raster.Platform == this.InternalInterface)
            {
                if (this.usedRastersCount.ContainsKey(raster))
                {
                    // A further signal on a raster that is already visible needs no refresh.
                    this.usedRastersCount[raster]++;
                }
                else
                {
                    // raster was added - refresh filter
                    this.usedRastersCount[raster] = 1;
                    var displayed = raster.Platform.DisplayedRasters.Contains(raster);
                    if (!displayed)
                    {
                        // show raster in the column of the calculated platform trigger maps
                        CollectionViewSource.GetDefaultView(this.children).Refresh();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the filter state.
        /// </summary>
        /// <param name="filtered">if set to <c>true</c> [filtered].</param>
        private void SetFilterState(bool filtered)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(this.children);

            if (filtered)
            {
                // The filter is re-evaluated only on Refresh, which is why count changes refresh
                // the view explicitly.
                view.Filter = this.FilterRasters;
            }
            else
            {
                view.Filter = null;
            }
        }

        /// <summary>
        /// Is triggered if displayed rasters collection has changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnDisplayedRastersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // force update of the view
            CollectionViewSource.GetDefaultView(this.children).Refresh();
        }

        /// <summary>
        /// Handles the FilteredRastersView property changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPlatformPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FilteredRastersView")
            {
                this.SetFilterState(this.InternalInterface.FilteredRastersView);
            }
        }

        /// <summary>
        /// Filter rasters.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// <c>True</c>, if the raster can be shown; otherwise <c>false</c>.
        /// </returns>
        private bool FilterRasters(object item)
        {
            RasterWrapper rasterWrapper = item as RasterWrapper;
            if (rasterWrapper != null)
            {
                IRaster raster = rasterWrapper.InternalInterface;
                // A raster is shown when it has signals in use, is displayed, is an additional
                // raster, or is a formula raster.
                return this.usedRastersCount.ContainsKey(raster) || this.InternalInterface.DisplayedRasters.Contains(raster) ||
                    raster is IAdditionalRaster || raster.Type == RasterTypes.Formula;
            }

            // Items that are not rasters are always shown.
            return true;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            ICollectionView collectionView = CollectionViewSource.GetDefaultView(this.children);
            if (collectionView != null)
            {
                collectionView.Filter = null;
            }

            // These calls go through InternalInterface, so they must run before it is cleared.
            this.InternalInterface.DisplayedRasters.UnregisterCollectionChanged(this.OnDisplayedRastersChanged);
            this.InternalInterface.UnregisterPropertyChanged(this.OnPlatformPropertyChanged);

            this.InternalInterface = null;

            var events = ServiceAccess.GetService<IMeasurementConfigurationEvents>();
            if (events != null)
            {
                // Removing a handler that was never added has no effect, so this is harmless even
                // if Children was never read.
                events.SignalAdded -= this.OnSignalAdded;
                events.SignalRemoving -= this.OnSignalRemoving;
            }
        }
        #endregion
    }
}
