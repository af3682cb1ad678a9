/*
 * Groups rasters that share one name and presents them as one raster. Name, type, sampling periods
 * and editability come from the first member, and a new minimum sampling period is written to
 * every member. Signals are merged from all members into a new collection on each read. Add links
 * each raster back to this group. Drag feedback is computed once on enter and reused until the
 * next enter, and a drop is forwarded to the signal list by container and group name.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using torneTec.Common.DataTypes;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager
{
    internal class RasterGroup : PropertyChangedBase, IRasterGroupInternal
    {
        /// <summary>
        /// Owning container; supplies the platform, the default raster and the parent raster list
        /// for this group.
        /// </summary>
        private readonly RasterContainer rasterContainer;
        /// <summary>
        /// Effect computed by OnDragEnter and returned unchanged by OnDragOver and OnDragLeave
        /// until the next enter.
        /// </summary>
        private DragDropEffects effect;

        private readonly RastersCollection rasters = new RastersCollection();

        public RasterGroup(RasterContainer parent)
        {
            this.rasterContainer = parent;
        }

        public void Add(IRaster raster)
        {
            ((IRasterInternal)raster).Group = this;
            this.rasters.Add(raster);
        }

        public void RemoveAll()
        {
            this.rasters.Clear();
        }

        public void RemoveHardwarePollingRaster()
        {
            // Removal applies only to a multi-platform container; on any other platform the call
            // does nothing.
            if (this.Platform is MpPlatform mp)
            {
                bool removalAllowed = true;

                // First pass only checks. It stops at the first platform whose same-named raster
                // still has signals, reports their count and blocks removal. For example, if the
                // second of three platforms holds 4 signals in that raster, the message shows 4
                // and nothing is removed.
                foreach (Platform platform in mp.Platforms.OfType<Platform>())
                {
                    Raster raster = platform.Rasters.FirstOrDefault<IRasterInternal>(r => r.Name == this.Name) as Raster;
                    if (raster != null && raster.Signals.Count > 0)
                    {
                        IMessage message = MessageHandlerAccess.MessageHandler.SubmitMessage(new NotRemoveHWPollingRaster(raster.Signals.Count));
                        MessageHandlerAccess.MessageHandler.DisplayMessages(message, caption: Resources.stringDisplayModuleName);
                        removalAllowed = false;
                        break;
                    }
                }

                if (removalAllowed)
                {
                    // Second pass runs only when no member raster had signals, and removes the
                    // same-named raster from each platform.
                    foreach (Platform platform in mp.Platforms)
                    {
                        mp.DisplayedRastersCollection.Remove(this);
                        Raster raster = platform.Rasters.FirstOrDefault<IRasterInternal>(r => r.Name == this.Name) as Raster;
                        platform.Rasters.Remove(raster);
                    }

                    // The group itself leaves the multi-platform raster list last, after every
                    // per-platform raster is gone, and the experiment is then flagged as modified.
                    mp.Rasters.Remove(this);
                    ProjectExperiment.Instance.SetExperimentModified();
                }
            }
        }

        /// <summary>
        /// Compared by reference with the container's default; the container's DefaultRaster setter
        /// raises change notification for this property on each group.
        /// </summary>
        [Browsable(false)]
        public bool IsDefaultRaster => this.rasterContainer.DefaultRaster == this;

        /// <summary>
        /// Like Name, SamplingPeriod, Type and the MinimumSamplingPeriod getter, this reads the
        /// first member, so it assumes the group holds at least one raster.
        /// </summary>
        [Browsable(false)]
        public bool AllowEditingMinimumSamplingPeriod => (this.rasters[0] as IRasterInternal).AllowEditingMinimumSamplingPeriod;

        [Browsable(false)]
        public IRasters Rasters => this.rasters;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RASTER_NAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RASTER_NAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932936)]
        [SortOrder(3)]
        public string Name => this.rasters[0].Name;

        [Browsable(false)]
        public IPlatform Platform => this.rasterContainer.Platform;

        [Browsable(false)]
        [SuppressMessage("Microsoft.Naming", "CA1721:PropertyNamesShouldNotMatchGetMethods", Justification = "This member inteferes with a method in one of the including classes. But this could not be renamed.")]
        public RasterGroup Group { get; set; }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RASTER_SAMPLINGPERIOD", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RASTER_SAMPLINGPERIOD", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [Unit("s")]
        [HelpID(343932937)]
        [SortOrder(2)]
        public double SamplingPeriod => this.rasters[0].SamplingPeriod;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RASTER_MINIMUMSAMPLINGPERIOD", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RASTER_MINIMUMSAMPLINGPERIOD", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [Unit("s")]
        [HelpID(343932990)]
        [SortOrder(1)]
        [DependencyInvokeBinding("AllowEditingMinimumSamplingPeriod", true)]
        [RangeCheck(0, double.MaxValue, false, true)]
        public double MinimumSamplingPeriod
        {
            get => (this.rasters[0] as IRasterInternal).MinimumSamplingPeriod;
            // Writes the same value into every member so that all platforms stay in step, then
            // raises a single change notification for the group.
            set
            {
                foreach (IRaster r in this.rasters)
                {
                    (r as IRasterInternal).MinimumSamplingPeriod = value;
                }

                this.RaisePropertyChanged(nameof(this.MinimumSamplingPeriod));
            }
        }

        [Browsable(false)]
        public RasterTypes Type => this.rasters[0].Type;

        /// <summary>
        /// Unlike the other first-member properties, this one yields null for an empty group
        /// instead of indexing into it.
        /// </summary>
        [Browsable(false)]
        public string ShortName => !this.rasters.Any() ? null : this.rasters[0].ShortName;

        [Browsable(false)]
        public ISignals Signals
        {
            get
            {
                // Member signals are concatenated in member order; the result is a newly built
                // collection, so adding to or removing from it leaves the member rasters
                // unchanged.
                var allSignals = this.rasters.SelectMany(raster => raster.Signals);
                SignalsCollection newList = new SignalsCollection();
                newList.AddRange(allSignals);
                return newList;
            }
        }

        [Browsable(false)]
        public virtual object PropertyObject => this;

        public void AddSignal(ISignalInternal signal)
        {
            // is not allowed!
        }

        [Browsable(false)]
        public int CollectionCount { get; set; }

        [Browsable(false)]
        public Rasters Parent => this.rasterContainer.Rasters;

        [Browsable(false)]
        public IRasterContainer RasterContainer => this.rasterContainer;

        public virtual void CreateContextMenu(IExtensibleMenuItems items)
        {
            RasterContextMenu.Create(items, this);
        }

        public virtual DragDropEffects OnDragEnter(object sender, object args)
        {
            this.effect = DragDropEffects.None;
            // The effect becomes Copy when any member that supports dropping reports anything
            // other than None. Any stops at the first such member, so later members' OnDragEnter
            // is not called.
            if (this.rasters.OfType<IDropSupport>().Any(r => r.OnDragEnter(sender, args) != this.effect))
            {
                this.effect = DragDropEffects.Copy;
            }

            return this.effect;
        }

        public virtual DragDropEffects OnDragOver(object sender, object args)
        {
            return this.effect;
        }

        public virtual DragDropEffects OnDragLeave(object sender, object args)
        {
            return this.effect;
        }

        public virtual void OnDrop(object sender, object args)
        {
            // The drop is resolved by names: the container's Name and this group's Name, which is
            // the first member's name.
            MeasurementSignalList.Instance.InsertDraggedVariables(args, this.RasterContainer.Name, this.Name);
        }

        public event EventHandler Disposing;

        /// <summary>
        /// Only notifies Disposing subscribers; the member list and the back-references to this
        /// group are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (this.Disposing != null)
            {
                this.Disposing(this, new EventArgs());
            }
        }
    }
}
