/*
 * Provides tree items for trigger handling. One wrapper shows a client of trigger events with a
 * raster or plotter icon and a link overlay. The other is a two-entry collection that exposes a
 * triggered raster's start and stop triggers as child items. That collection fills its entries
 * when the raster is assigned and replaces them in place when the raster reports a change of
 * either trigger, so the tree refreshes just that entry.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.Types.ExtensionMethods.ImagingExtension;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using System.Windows.Media.Imaging;
using torneTec.Common.MeasurementConfiguration.Rasters;
using torneTec.Common.MeasurementConfiguration;
using d = torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Items that implement ITriggeredRaster get the raster icon; every other client gets the
    /// plotter icon.
    /// </summary>
    internal class TriggerEventsClientWrapper : TreeItemWrapperBase<ITriggerEventsClient>,
        ITriggerEventsClient
    {
        public override BitmapSource Image
        {
            get
            {
                if (InternalInterface is d.ITriggeredRaster)
                    return GetBitmapSourceFromString("PNGRaster");
                else
                    return GetBitmapSourceFromString("PNGPlotter");
            }
        }

        public override BitmapSource OverlayImage
        {
            // Every client item carries the small link overlay over its base image.
            get { return global::torneTec.Common.ManagedResources.Resource.overlay_link_small.CreateBitmapSource(); }
        }

        public override string DisplayName
        {
            get { return InternalInterface.DisplayName; }
        }


        /// <summary>
        /// Called if the underlying trigger is removed.
        /// </summary>
        /// <param name="trigger"></param>
        public void TriggerRemoving(ITrigger trigger)
        {
        }

        /// <summary>
        /// Opens the contextmenu
        /// </summary>
        public override void CreateContextMenu(IExtensibleMenuItems items)
        {
            // Overrides the base menu logic. Only the properties entry for the wrapped client
            // itself is added, without asking the client for its own entries.
            PropertiesContextMenu.Create(items, InternalInterface);
        }
    }

    /// <summary>
    /// TreeItem helper class.
    /// </summary>
    internal class TriggerLinksWrapper : ObservableCollection<TriggerLinkWrapper>
    {
        /// <summary>
        /// Backing field; the setter builds the start and stop entries and subscribes to changes.
        /// </summary>
        private d.IRaster internalInterface;
        public d.IRaster InternalInterface
        {
            get
            {
                return internalInterface;
            }
            set
            {
                // A raster that is not an ITriggeredRaster is stored but leaves the collection
                // empty and is not subscribed to.
                internalInterface = value;
                var raster = internalInterface as d.ITriggeredRaster;
                if (raster != null)
                {
                    var link = new TriggerLinkWrapper(this);
                    link.Type = TriggerLinkWrapper.TriggerLinkType.Start;
                    link.InternalInterface = raster.StartTrigger;
                    // The start link is always at index 0 and the stop link at index 1.
                    // OnPropertyChanged relies on these fixed positions.
                    base.Add(link);
                    link = new TriggerLinkWrapper(this);
                    link.Type = TriggerLinkWrapper.TriggerLinkType.Stop;
                    link.InternalInterface = raster.StopTrigger;
                    base.Add(link);
                    if (internalInterface is INotifyPropertyChanged)
                    {
                        (internalInterface as INotifyPropertyChanged).PropertyChanged += OnPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Reached only after the setter has added both entries, because the subscription is made
        /// in the same branch. Replacing through the indexer raises a Replace change, so only that
        /// child is refreshed in the tree.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var raster = InternalInterface as d.ITriggeredRaster;
            if (e.PropertyName == "StartTrigger" && raster != null)
            {
                var link = new TriggerLinkWrapper(this);
                link.InternalInterface = raster.StartTrigger;
                link.Type = TriggerLinkWrapper.TriggerLinkType.Start;
                // A new wrapper is created instead of updating the existing one, so the
                // collection's change event reports the new start trigger.
                base[0] = link;
            }
            if (e.PropertyName == "StopTrigger" && raster != null)
            {
                var link = new TriggerLinkWrapper(this);
                link.InternalInterface = raster.StopTrigger;
                link.Type = TriggerLinkWrapper.TriggerLinkType.Stop;
                base[1] = link;
            }
        }
    }
} // namespace torneTec.MeasurementConfiguration.Control
