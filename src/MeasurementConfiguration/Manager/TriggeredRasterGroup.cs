/*
 * Groups triggered rasters under one node and presents them as a single triggered raster. Settings
 * such as auto repeat, capture history and downsampling are read from the first raster in Rasters
 * and written to every child that supports them. Each write is followed by one change notification
 * on the group. Capture commands go only to the master raster, the first triggered child that is
 * not remote triggered. Start and stop triggers are held on the group, pushed down to the children
 * and subscribed to for trigger events; removing a trigger clears it from the group and from its
 * children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using torneTec.Common.ExceptionHandling;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Serialize;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.Serializing;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager
{
    [TypeConverter(typeof(TriggeredRasterTypeConverter))]
    internal class TriggeredRasterGroup : RasterGroup, ITriggeredRasterInternal, ITriggeredRaster, IRaster, IRasterInternal, IRasterDownsampling, ITriggerEventsClient, IToolTipProvider
    {
        #region Private Members

        /// <summary>
        /// The current triggers; the setters keep the group's event subscription on exactly these
        /// objects.
        /// </summary>
        private ITrigger startTrigger;
        private ITrigger stopTrigger;
        /// <summary>
        /// Backing fields for CaptureState and CaptureActive, which raise change events only when
        /// the value really changes.
        /// </summary>
        private CaptureState captureState;
        private bool captureActive;

        #endregion

        #region Constructor

        /// <summary>
        /// Starts with no triggers, so IsContinuous is true until a trigger is set.
        /// </summary>
        public TriggeredRasterGroup(RasterContainer parent)
            : base(parent)
        { }

        #endregion

        #region Public Methods

        /// <summary>
        /// The first TriggeredRaster that is not remote triggered. It is null when there is none,
        /// and then the capture and mode methods below do nothing.
        /// </summary>
        private TriggeredRaster MasterRaster
        {
            get
            {
                return this.Rasters.OfType<TriggeredRaster>().FirstOrDefault(r => !r.IsRemoteTriggered);
            }
        }

        /// <summary>
        /// Only the master raster is called; no other raster in the group is called from here.
        /// </summary>
        public void StartCapture()
        {
            this.MasterRaster?.StartCapture();
        }

        public void StopCapture()
        {
            this.MasterRaster?.StopCapture();
        }

        public void EnableContinuousMode()
        {
            this.MasterRaster?.EnableContinuousMode();
        }

        public void EnableTriggeredMode()
        {
            this.MasterRaster?.EnableTriggeredMode();
        }

        public virtual void Remove()
        { }

        /// <summary>
        /// Skipped when auto restart is disabled for all triggered rasters, or while an experiment
        /// is loading. The two loops make every raster begin its restart before any raster commits,
        /// so no raster commits while another has not yet begun.
        /// </summary>
        public void AutoRestartCapture()
        {
            if (!TriggeredRaster.DisableCaptureAutoRestart && !MeasurementSignalList.Instance.Serializer.ExperimentLoading)
            {
                foreach (var raster in this.Rasters.OfType<TriggeredRaster>())
                {
                    raster.RaiseBeginRestartCapture();
                }
                foreach (var raster in this.Rasters.OfType<TriggeredRaster>())
                {
                    raster.RaiseCommitRestartCapture();
                }
            }
        }

        #endregion

        #region ITriggeredRaster Members

        /// <summary>
        /// A missing trigger counts as disabled.
        /// </summary>
        private bool IsEnabled(ITrigger trigger)
        {
            return trigger != null && trigger.Enabled;
        }

        [Browsable(false)]
        public bool IsMeasuring
        {
            get { return MeasurementSignalList.Instance.Acquisition.IsMeasuring; }
        }

        [Browsable(false)]
        public bool IsContinuous
        {
            // True only when neither trigger is active. For example, a null start trigger with a
            // disabled stop trigger gives true, while an enabled stop trigger on its own gives
            // false.
            get { return !this.IsEnabled(this.StartTrigger) && !this.IsEnabled(this.StopTrigger); }
        }

        [Browsable(false)]
        public bool IsDataLoggerRaster
        {
            // True when the owning container is a data logger; the type converter then hides most
            // properties.
            get { return this.RasterContainer is ControlDesk.DataLogging.IDataLogger; }
        }

        [Browsable(false)]
        public bool IsAdvancedTriggered
        {
            // Depends on the platform's raster capabilities; AutoRepeatBehavior is tied to this
            // flag by its DependencyInvokeBinding attribute.
            get { return (Platform.RasterCapabilities == RasterCapabilities.ExpandedTrigger); }
        }

#pragma warning disable S3885 // "Assembly.Load" should be used
        /// <summary>
        /// Shown first in the raster category (sort order 0). It is set internally and notifies
        /// only when the state changes.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_CAPTURESTATE", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_CAPTURESTATE", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [HelpID(HelpPageItem.RasterTriggeredCaptureState)]
        [SortOrder(0)]
        public CaptureState CaptureState
#pragma warning restore S3885 // "Assembly.Load" should be used
        {
            get { return this.captureState; }
            internal set
            {
                if (this.captureState != value)
                {
                    this.captureState = value;
                    this.RaisePropertyChanged(nameof(this.CaptureState));
                }
            }
        }

        [Browsable(false)]
        public bool CaptureActive
        {
            get { return this.captureActive; }
            // Same pattern as CaptureState: equal values are ignored, so repeated assignments
            // raise no events.
            internal set
            {
                if (this.captureActive != value)
                {
                    this.captureActive = value;
                    this.RaisePropertyChanged(nameof(this.CaptureActive));
                }
            }
        }

        [Browsable(false)]
        public virtual ITrigger StartTrigger
        {
            get { return this.startTrigger; }
            // Reads the old trigger through the getter before overwriting it, so the handler is
            // detached from the old trigger and attached to the new one. Assigning the same
            // trigger again detaches and re-attaches it, which leaves one subscription. Children
            // receive the new trigger before the group notifies.
            set
            {
                if (this.StartTrigger is ITriggerEvents oldStartTriggerEvents)
                {
                    oldStartTriggerEvents.TriggerOccurred -= this.TriggerOccurredEventHandler;
                }
                this.startTrigger = value;
                foreach (ITriggeredRaster raster in this.Rasters.OfType<ITriggeredRaster>())
                {
                    raster.StartTrigger = value;
                }
                if (this.startTrigger is ITriggerEvents newStartTriggerEvents)
                {
                    newStartTriggerEvents.TriggerOccurred += this.TriggerOccurredEventHandler;
                }
                this.RaisePropertyChanged(nameof(this.StartTrigger));
            }
        }

        [Browsable(false)]
        public virtual ITrigger StopTrigger
        {
            get { return this.stopTrigger; }
            // Mirrors the StartTrigger setter, for the stop trigger.
            set
            {
                if (this.StopTrigger is ITriggerEvents oldStopTriggerEvents)
                {
                    oldStopTriggerEvents.TriggerOccurred -= this.TriggerOccurredEventHandler;
                }
                this.stopTrigger = value;
                foreach (ITriggeredRaster raster in this.Rasters.OfType<ITriggeredRaster>())
                {
                    raster.StopTrigger = value;
                }
                if (this.stopTrigger is ITriggerEvents newStopTriggerEvents)
                {
                    newStopTriggerEvents.TriggerOccurred += this.TriggerOccurredEventHandler;
                }
                this.RaisePropertyChanged(nameof(this.StopTrigger));
            }
        }

#pragma warning disable S3885 // "Assembly.Load" should be used
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_AUTOREPEAT", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_AUTOREPEAT", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [HelpID(HelpPageItem.RasterTriggeredAutoRepeatEnabled)]
        [SortOrder(2)]
        public virtual bool AutoRepeatEnabled
#pragma warning restore S3885 // "Assembly.Load" should be used
        {
            // Reads from Rasters[0], so the group needs at least one raster and its first raster
            // must be an ITriggeredRaster; otherwise the getter throws.
            get { return (this.Rasters[0] as ITriggeredRaster).AutoRepeatEnabled; }
            set
            {
                // OfType skips children that are not ITriggeredRaster, and those children keep
                // their own value.
                foreach (ITriggeredRaster raster in this.Rasters.OfType<ITriggeredRaster>())
                {
                    raster.AutoRepeatEnabled = value;
                }
                this.RaisePropertyChanged(nameof(this.AutoRepeatEnabled));
            }
        }

#pragma warning disable S3885 // "Assembly.Load" should be used
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_AUTOREPEATBEHAVIOR", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_AUTOREPEATBEHAVIOR", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [DependencyInvokeBinding(nameof(IsAdvancedTriggered), true)]
        [SortOrder(1)]
        [HelpID(HelpPageItem.RasterTriggeredAutoRepeatBehavior)]
        public virtual AutoRepeatBehaviorType AutoRepeatBehavior
#pragma warning restore S3885 // "Assembly.Load" should be used
        {
            // Same pattern as AutoRepeatEnabled: read from the first raster, write to every child.
            get { return (this.Rasters[0] as ITriggeredRaster).AutoRepeatBehavior; }
            set
            {
                foreach (ITriggeredRaster raster in this.Rasters.OfType<ITriggeredRaster>())
                {
                    raster.AutoRepeatBehavior = value;
                }
                this.RaisePropertyChanged(nameof(this.AutoRepeatBehavior));
            }
        }

#pragma warning disable S3885 // "Assembly.Load" should be used
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_MULTICAPTUREHISTORYENABLED", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_MULTICAPTUREHISTORYENABLED", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [DependencyInvokeBinding(nameof(IsMeasuring), false)]
        [HelpID(HelpPageItem.RasterTriggeredMultiCaptureHistoryEnabled)]
        [SortOrder(4)]
        public virtual bool MultiCaptureHistoryEnabled
#pragma warning restore S3885 // "Assembly.Load" should be used
        {
            get { return (this.Rasters[0] as ITriggeredRaster).MultiCaptureHistoryEnabled; }
            set
            {
                foreach (ITriggeredRaster raster in this.Rasters.OfType<ITriggeredRaster>())
                {
                    raster.MultiCaptureHistoryEnabled = value;
                }
                this.RaisePropertyChanged(nameof(this.MultiCaptureHistoryEnabled));
            }
        }

        #region ITriggeredRasterInternal Members

        /// <summary>
        /// The group itself is never remote triggered, for start, for stop or overall; only its
        /// children can be, and MasterRaster checks exactly that.
        /// </summary>
        [Browsable(false)]
        public bool IsStartTriggerRemote
        {
            get { return false; }
        }

        [Browsable(false)]
        public bool IsStopTriggerRemote
        {
            get { return false; }
        }

        [Browsable(false)]
        public bool IsRemoteTriggered
        {
            get { return false; }
        }

        /// <summary>
        /// Delegates to the owning container and passes this group along. It requires the container
        /// to be a RasterContainer.
        /// </summary>
        public IAdditionalRaster AddAdditionalRaster(string name)
        {
            return (this.RasterContainer as RasterContainer).AddAdditionalRaster(name, this);
        }

        #endregion
        #endregion

        #region ITriggerEventsClient Members

        public void TriggerOccurredEventHandler(double timestamp)
        {
        }

        #endregion

        #region IRasterDownsampling Members

#pragma warning disable S3885 // "Assembly.Load" should be used
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_DOWNSAMPLING", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_DOWNSAMPLING", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [SortOrder(1)]
        [HelpID(HelpPageItem.RasterDownsamplingFactor)]
        public int DownsamplingFactor
#pragma warning restore S3885 // "Assembly.Load" should be used
        {
            // Reads the factor from the first raster as IRasterDownsampling and writes it to every
            // child that implements that interface; the value is passed on unchecked.
            get { return (this.Rasters[0] as IRasterDownsampling).DownsamplingFactor; }
            set
            {
                foreach (IRasterDownsampling raster in this.Rasters.OfType<IRasterDownsampling>())
                {
                    raster.DownsamplingFactor = value;
                }
                this.RaisePropertyChanged(nameof(this.DownsamplingFactor));
            }
        }

        #endregion

        #region ITriggeredRaster Members

        /// <summary>
        /// Compares by reference against both triggers, so a trigger used as both start and stop is
        /// cleared from both. Clearing goes through the setters, which detach the event handler and
        /// pass null to every child.
        /// </summary>
        public virtual void TriggerRemoving(ITrigger trigger)
        {
            if (trigger == this.StartTrigger)
            {
                this.StartTrigger = null;
            }
            if (trigger == this.StopTrigger)
            {
                this.StopTrigger = null;
            }
        }

        #endregion

        #region ITriggerEventsClient Members

        string ITriggerEventsClient.DisplayName => this.Name;

        #endregion

        #region IRaster Members

        public override void CreateContextMenu(IExtensibleMenuItems items)
        {
            TriggeredRasterContextMenu.Create(items, this);
        }

        #endregion

        #region IToolTipProvider Members

        /// <summary>
        /// Lists each child raster's platform with its variable description file, one per line
        /// under a header, and returns null if any platform has no file name. Example: platforms P1
        /// with file f1 and P2 with file f2 give the header, then "P1 (f1)" and "P2 (f2)". With no
        /// Raster children, All is true and the tooltip is just the header line.
        /// </summary>
        [Browsable(false)]
        public string ToolTip
        {
            get
            {
                string toolTip = null;
                Platform[] platforms = this.Rasters.OfType<Raster>().Select(r => r.Platform).ToArray();
                if (platforms.All(p => p.VariableDescriptionFileName != null))
                {
                    string header = Properties.Resources.stringSupportingVarDescNamesHeader + "\n";
                    IEnumerable<string> platformNameFileNamePairs = platforms.Select(p => string.Format("{0} ({1})", p.DisplayName, p.VariableDescriptionFileName));
                    toolTip = header + string.Join("\n", platformNameFileNamePairs);
                }
                return toolTip;
            }
        }

        #endregion
    }
}
