/*
 * Models a measurement raster whose capture is governed by optional start and stop triggers, plus
 * auto-repeat, multi-capture history and downsampling settings. The trigger setters unhook the old
 * trigger and hook the new one: they move the TriggerOccurred subscription and the trigger's
 * back-reference to this raster, then mark the experiment and raster container as modified. When a
 * setting changes while a capture is Running or Triggered, a restart is signalled by raising
 * BeginRestartCapture and then CommitRestartCapture, in that order. AutoRestartSuppressor sets a
 * shared flag so that batches of trigger changes do not set off AutoRestartCapture. Capture state
 * and the active flag are set from outside only through the master setters, which run on the main
 * dispatcher thread and copy the value to an owning TriggeredRasterGroup.
 */
#pragma warning disable 1591
using System;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using System.ComponentModel;

using torneTec.Common.DataTypes;
using torneTec.Common.MessageHandling;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// Triggered raster class
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(TriggeredRasterTypeConverter))]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(Common.MeasurementConfiguration.IRasterComEvents))]
    internal class TriggeredRaster : Raster, ITriggeredRasterInternal, ITriggerEventsClient, IRasterDownsampling
    {
        #region fields....................................................

        /// <summary>
        /// Flag whether to disable the automatic capture restart after changing some raster properties
        /// </summary>
        public static readonly bool DisableCaptureAutoRestart;

        /// <summary>
        /// Starts as true; the setter stores any value without comparing it, so every assignment
        /// raises a change and marks the experiment modified.
        /// </summary>
        private bool autoRepeatEnabled = true;

        /// <summary>
        /// Starts at 1, meaning every sample is kept; the setter rejects anything below 1, so the
        /// field stays at 1 or more.
        /// </summary>
        private int downsamplingFactor = 1;

        /// <summary>
        /// Only the StartTrigger setter writes this field, and it keeps the event subscription and
        /// the platform trigger back-reference in step with it.
        /// </summary>
        private ITrigger startTrigger;
        /// <summary>
        /// Only the StopTrigger setter writes this field, and it keeps the back-reference for
        /// platform, duration and sample-count triggers in step with it.
        /// </summary>
        private ITrigger stopTrigger;

        /// <summary>
        /// Set by the constructors to RepeatPreTrigger, or to the configured default on advanced
        /// platforms; the setter ignores changes on other platforms.
        /// </summary>
        private AutoRepeatBehaviorType autoRepeatBehavior;

        /// <summary>
        /// Written only through the private CaptureState setter, which SetCaptureStateMaster
        /// reaches on the main thread.
        /// </summary>
        private CaptureState captureState;

        /// <summary>
        /// Written only through the private CaptureActive setter, which SetCaptureActiveMaster
        /// reaches on the main thread.
        /// </summary>
        private bool captureActive;

        private bool multiCaptureHistoryEnabled;

        /// <summary>
        /// True only while an AutoRestartSuppressor is alive; AutoRestartCapture returns early
        /// while it is set.
        /// </summary>
        private bool suppressCaptureStart;

        #endregion fields.................................................

        #region constructors..............................................

        /// <summary>
        /// Static constructor
        /// </summary>
        static TriggeredRaster()
        {
            // If no settings service is registered, DisableCaptureAutoRestart keeps the default
            // false and auto restart stays on.
            Common.Configuration.IReadSettings settings = ServiceAccess.GetService<Common.Configuration.IReadSettings>();
            if (settings != null)
            {
                // The option is stored as an integer: 0 keeps auto restart on, and any nonzero
                // value such as 1 disables it for the whole process, because the field is static
                // and readonly.
                DisableCaptureAutoRestart = Convert.ToBoolean(settings.ReadInt32(@"MeasurementConfiguration\Options", "DisableCaptureAutoRestart", 0));
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TriggeredRaster(Rasters parent, RasterContainer rasterContainer, string name, Common.DataTypes.RasterTypes type, double samplingPeriod)
            : base(parent, rasterContainer, name, type, samplingPeriod)
        {
            SetRasterClientRaster();

            // This fallback holds for platforms without advanced raster capabilities, where the
            // AutoRepeatBehavior setter cannot change it later.
            autoRepeatBehavior = AutoRepeatBehaviorType.RepeatPreTrigger;

            // Platform is set up by the base constructor, so the capability check is valid at this
            // point.
            if (IsAdvancedTriggered)
            {
                autoRepeatBehavior = MeasurementSignalList.Instance.GeneralProperties.DefaultAutoRepeatBehavior;
            }
        }

        /// <summary>
        /// Creates a sibling raster that takes its parent, container, type and sampling period from
        /// an existing triggered raster and uses additionalRaster as its name; its trigger fields
        /// start empty.
        /// </summary>
        public TriggeredRaster(string additionalRaster, ITriggeredRasterInternal triggeredRaster)
            : base(triggeredRaster.Parent, triggeredRaster.RasterContainer as RasterContainer, additionalRaster, triggeredRaster.Type, triggeredRaster.SamplingPeriod)
        {
            SetRasterClientRaster();

            autoRepeatBehavior = AutoRepeatBehaviorType.RepeatPreTrigger;

            if (IsAdvancedTriggered)
            {
                autoRepeatBehavior = MeasurementSignalList.Instance.GeneralProperties.DefaultAutoRepeatBehavior;
            }
        }

        #endregion constructors...........................................

        #region methods...................................................

        /// <summary>
        /// Attempt a capture restart after one or more properties have changed.
        /// </summary>
        public void AutoRestartCapture()
        {
            // Three cases skip the restart: the process-wide option, an active
            // AutoRestartSuppressor, and an experiment that is still being loaded.
            if (TriggeredRaster.DisableCaptureAutoRestart || suppressCaptureStart || MeasurementSignalList.Instance.Serializer.ExperimentLoading)
            {
                return;
            }

            // A restart is only meaningful while a capture is in progress; in any other state the
            // new settings take effect at the next start.
            if ((CaptureState == CaptureState.Triggered) || (CaptureState == CaptureState.Running))
            {
                RaiseBeginRestartCapture();
                RaiseCommitRestartCapture();
            }
        }

        private bool IsEnabled(ITrigger trigger)
        {
            // Null-safe check, so a missing trigger counts as disabled.
            return (trigger != null) && trigger.Enabled;
        }

        /// <summary>
        /// Flag whether a measurement is running
        /// </summary>
        [Browsable(false)]
        public bool IsMeasuring
        {
            get
            {
                return MeasurementSignalList.Instance.Acquisition.IsMeasuring;
            }
        }

        /// <summary>
        /// Is continuous flag
        /// </summary>
        [Browsable(false)]
        public bool IsContinuous
        {
            get
            {
                // Continuous means neither trigger is enabled; with both triggers null the raster
                // is continuous.
                return (IsEnabled(StartTrigger) == false) && (IsEnabled(StopTrigger) == false);
            }
        }

        /// <summary>
        /// Flag which is true if the raster is a DataLogger raster.
        /// </summary>
        [Browsable(false)]
        public bool IsDataLoggerRaster
        {
            get
            {
                return this.RasterContainer is ControlDesk.DataLogging.IDataLogger;
            }
        }

        /// <summary>
        /// Indicates whether the raster supports the advanced raster feature (triggered acquisition continuation).
        /// true if the raster supports advanced raster, otherwise false. 
        /// </summary>
        [Browsable(false)]
        public bool IsAdvancedTriggered
        {
            get
            {
                // Compared exactly, so any capability value other than Advanced counts as not
                // advanced.
                return Platform.RasterCapabilities == RasterCapabilities.Advanced;
            }
        }

        /// <summary>
        /// The trigger setters subscribe this handler to the TriggerOccurred event of each assigned
        /// trigger's event source and unsubscribe it when the trigger is replaced.
        /// </summary>
        public void TriggerOccurredEventHandler(double timestamp)
        {
        }

        /// <summary>
        /// Enables the continuous mode
        /// </summary>
        public void EnableContinuousMode()
        {
            // Keeps AutoRestartCapture from acting while both triggers are switched off; the
            // single restart below follows once the suppressor is disposed.
            using (new AutoRestartSuppressor(this))
            {
                if (StartTrigger != null)
                {
                    StartTrigger.Enabled = false;
                }

                if (StopTrigger != null)
                {
                    StopTrigger.Enabled = false;
                }
            }

            // Runs after the using block, so suppressCaptureStart is false again, and only
            // restarts a capture that is already Running or Triggered.
            if ((CaptureState == CaptureState.Running) || (captureState == CaptureState.Triggered))
            {
                RaiseBeginRestartCapture();
                RaiseCommitRestartCapture();
            }
        }

        private void EnableTrigger(ITrigger trigger)
        {
            if (trigger == null)
            {
                return;
            }

            // A platform trigger is switched on only if it has a non-empty condition; any other
            // trigger type is switched on unconditionally.
            if (trigger is IPlatformTrigger platformTrigger)
            {
                if (!string.IsNullOrEmpty(platformTrigger.Condition))
                {
                    trigger.Enabled = true;
                }
            }
            else
            {
                trigger.Enabled = true;
            }
        }

        /// <summary>
        /// Enables the triggered modes
        /// </summary>
        public void EnableTriggeredMode()
        {
            // Both triggers are enabled under one suppressor, so a single restart follows instead
            // of one per trigger.
            using (new AutoRestartSuppressor(this))
            {
                EnableTrigger(StartTrigger);
                EnableTrigger(StopTrigger);
            }

            // Same restart rule as EnableContinuousMode: it applies only while a capture is
            // Running or Triggered.
            if ((CaptureState == CaptureState.Running) || (captureState == CaptureState.Triggered))
            {
                RaiseBeginRestartCapture();
                RaiseCommitRestartCapture();
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool IsStartTriggerRemote
        {
            get
            {
                var result = false;
                // Only an enabled platform trigger can make the start side remote.
                if ((StartTrigger is IPlatformTrigger platformTrigger) && (platformTrigger.Enabled))
                {
                    var triggerPlatform = platformTrigger.VariableMappings.PlatformName;                        
                    // Remote means mapped to another platform: an empty mapping name gives false,
                    // a name equal to this raster's platform gives false, and any other name gives
                    // true.
                    result = ((triggerPlatform != string.Empty) && (triggerPlatform != Platform.Name));
                }

                return result;
            }
        }

        [Browsable(false)]
        public bool IsStopTriggerRemote
        {
            get
            {
                var result = false;
                // This check does not look at Enabled, so a disabled platform stop trigger mapped
                // to another platform still counts as remote.
                if (StopTrigger is IPlatformTrigger platformTrigger)
                {
                    var triggerPlatformName = platformTrigger.VariableMappings.PlatformName;
                    result = ((triggerPlatformName != string.Empty) && (triggerPlatformName != Platform.Name));
                }

                return result;
            }
        }

        [Browsable(false)]
        public bool IsRemoteTriggered
        {
            get
            {
                // True if either side is remote by the rules of the two properties above.
                return IsStartTriggerRemote || IsStopTriggerRemote;
            }
        }

        public virtual void Remove()
        {
            // With no parent the call does nothing.
            Parent?.Remove(this);
        }

        /// <summary>
        /// Current capture state of the raster.
        /// </summary>
        [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_CAPTURESTATE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_CAPTURESTATE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932952)]
        [SortOrder(0)]
        public virtual CaptureState CaptureState
        {
            get
            {
                return captureState;
            }

            private set
            {
                // Notifies only on a real change; the new value is then copied to the owning group
                // when Group is a TriggeredRasterGroup.
                if (captureState != value)
                {
                    captureState = value;
                    RaisePropertyChanged(nameof(CaptureState));

                    var group = Group as TriggeredRasterGroup;
                    if (group != null)
                    {
                        group.CaptureState = value;
                    }
                }
            }
        }


        /// <summary>
        /// Flag whether the capture is active.
        /// </summary>
        [Browsable(false)]
        public virtual bool CaptureActive
        {
            get
            {
                return this.captureActive;
            }

            private set
            {
                // Same change-only rule as CaptureState, including copying the value to a
                // TriggeredRasterGroup owner.
                if (this.captureActive != value)
                {
                    this.captureActive = value;
                    this.RaisePropertyChanged(nameof(this.CaptureActive));

                    var group = Group as TriggeredRasterGroup;
                    if (group != null)
                    {
                        group.CaptureActive = value;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the trigger for starting a measurement signal capture.
        /// </summary>
        [Browsable(false)]
        public virtual ITrigger StartTrigger
        {
            get
            {
                return startTrigger;
            }

            set
            {
                // The order matters here: detach from the old trigger, store the new one, attach
                // to it, then notify. Assigning the same trigger again unsubscribes before it
                // resubscribes, so the handler is never attached twice.
                ITrigger oldStartTrigger = startTrigger;

                // Events come from the invocation trigger, which is the assigned platform trigger
                // for an IDomainRasterTrigger, so the handler must be removed from that same
                // object.
                var invocation = GetInvocationTrigger(oldStartTrigger) as ITriggerEvents;
                if (invocation != null)
                {
                    invocation.TriggerOccurred -= TriggerOccurredEventHandler;
                }

                // Clears the old trigger's back-reference so it no longer points at this raster
                // after it is replaced or removed.
                if (oldStartTrigger is PlatformTrigger platformTrigger)
                {
                    platformTrigger.Raster = null;
                }

                startTrigger = value;

                PlatformTrigger newPlatformTrigger = startTrigger as PlatformTrigger;
                if (newPlatformTrigger != null)
                {
                    newPlatformTrigger.Raster = this;
                }

                // Subscribes to the new trigger's event source, found the same way as when
                // unsubscribing, so the two stay symmetric.
                invocation = GetInvocationTrigger(this.startTrigger) as ITriggerEvents;
                if (invocation != null)
                {
                    invocation.TriggerOccurred += TriggerOccurredEventHandler;
                }

                RaisePropertyChanged(nameof(StartTrigger));
                // Every assignment, null included, marks both the experiment and the raster
                // container as modified.
                ProjectExperiment.Instance.SetExperimentModified();
                SetRasterContainerModified();
            }
        }

        /// <summary>
        /// Sets the trigger defining when to stop a measurment signal capture. 
        /// </summary>
        [Browsable(false)]
        public virtual ITrigger StopTrigger
        {
            get
            {
                return stopTrigger;
            }

            set
            {
                ITrigger oldStopTrigger = stopTrigger;

                // Pattern match: nothing is unsubscribed when the old trigger is null or its event
                // source does not implement ITriggerEvents.
                if (GetInvocationTrigger(oldStopTrigger) is ITriggerEvents invocation)
                {
                    invocation.TriggerOccurred -= TriggerOccurredEventHandler;
                }

                if (oldStopTrigger is PlatformTrigger platformTrigger)
                {
                    platformTrigger.Raster = null;
                }

                // A stop trigger can also be a duration or sample-count trigger, and each of these
                // carries its own back-reference that must be cleared.
                if (oldStopTrigger is DurationTrigger fixedDurationTrigger)
                {
                    fixedDurationTrigger.Raster = null;
                }

                if (oldStopTrigger is SampleCountTrigger sampleTrigger)
                {
                    sampleTrigger.Raster = null;
                }

                stopTrigger = value;

                // Points the new trigger back at this raster, for whichever of the three types it
                // is.
                if (stopTrigger is PlatformTrigger newPlatformTrigger)
                {
                    newPlatformTrigger.Raster = this;
                }

                if (stopTrigger is DurationTrigger newFixedDurationTrigger)
                {
                    newFixedDurationTrigger.Raster = this;
                }

                if (stopTrigger is SampleCountTrigger newSampleTrigger)
                {
                    newSampleTrigger.Raster = this;
                }

                // Resubscribes only after the back-references are set, which is the same order as
                // in the StartTrigger setter.
                if (GetInvocationTrigger(stopTrigger) is ITriggerEvents newInvocation)
                {
                    newInvocation.TriggerOccurred += TriggerOccurredEventHandler;
                }

                RaisePropertyChanged(nameof(StopTrigger));
                ProjectExperiment.Instance.SetExperimentModified();
                SetRasterContainerModified();
            }
        }

        /// <summary>
        /// Enables or disables auto repeat of the measurement signal capture.
        /// <para>true if enabled, otherwise false </para>
        /// </summary>
        [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_AUTOREPEAT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_AUTOREPEAT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932973)]
        [SortOrder(2)]
        [DependencyInvokeBinding("ConfigurationEnabled", true)]
        public virtual bool AutoRepeatEnabled
        {
            get
            {
                return autoRepeatEnabled;
            }

            set
            {
                autoRepeatEnabled = value;
                RaisePropertyChanged("AutoRepeatEnabled");
                ProjectExperiment.Instance.SetExperimentModified();
                SetRasterContainerModified();
            }
        }

        /// <summary>
        /// Sets the behavior of the auto repeat
        /// </summary>
        [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_AUTOREPEATBEHAVIOR", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_AUTOREPEATBEHAVIOR", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [DependencyInvokeBinding("IsAdvancedTriggered", true)]
        [SortOrder(1)]
        [HelpID(343932995)]
        public virtual AutoRepeatBehaviorType AutoRepeatBehavior
        { 
            get
            {
                return autoRepeatBehavior;
            }
            set
            {
                // On platforms that are not advanced the assignment is silently ignored: there is
                // no notification, no modified mark and no exception.
                if (IsAdvancedTriggered)
                {
                    autoRepeatBehavior = value;
                    RaisePropertyChanged("AutoRepeatBehavior");
                    ProjectExperiment.Instance.SetExperimentModified();
                    SetRasterContainerModified();
                }
            }
        }
        /// <summary>
        /// Enables or disables capturing acquisition history of the measurement signal.
        /// <para>true if enabled, otherwise false </para>
        /// </summary>
        [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_MULTICAPTUREHISTORYENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_MULTICAPTUREHISTORYENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [DependencyInvokeBinding("IsMeasuring", false)]
        [HelpID(343932974)]
        [SortOrder(4)]
        public virtual bool MultiCaptureHistoryEnabled
        {
            get
            {
                return multiCaptureHistoryEnabled;
            }

            set
            {
                // No equality check, so every assignment notifies and marks the experiment
                // modified.
                multiCaptureHistoryEnabled = value;
                RaisePropertyChanged("MultiCaptureHistoryEnabled");
                ProjectExperiment.Instance.SetExperimentModified();
                SetRasterContainerModified();
            }
        }

        [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGEREDRASTER_DOWNSAMPLING", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGEREDRASTER_DOWNSAMPLING", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932975)]
        [SortOrder(3)]
        [DependencyInvokeBinding("ConfigurationEnabled", true)]
        [RangeCheck(1, int.MaxValue)]
        public virtual int DownsamplingFactor
        {
            get
            {
                return downsamplingFactor;
            }

            set
            {
                // Zero or a negative value throws an ArgumentException that has no message, and
                // the stored factor stays unchanged.
                if (0 < value)
                {
                    // Only a real change marks the experiment modified, but the notification and
                    // any restart below still run when the same value is assigned again.
                    if (downsamplingFactor != value)
                    {
                        downsamplingFactor = value;
                        ProjectExperiment.Instance.SetExperimentModified();
                        SetRasterContainerModified();
                    }
                }
                else
                {
                    throw new ArgumentException();
                }

                // While a capture is in progress the change notification sits between Begin and
                // Commit. For example, setting 1 to 4 while Running marks the experiment modified,
                // raises Begin, notifies DownsamplingFactor, then raises Commit.
                if ((CaptureState == CaptureState.Running) || (captureState == CaptureState.Triggered))
                {
                    RaiseBeginRestartCapture();
                    RaisePropertyChanged(nameof(DownsamplingFactor));
                    RaiseCommitRestartCapture();
                }
                else
                {
                    RaisePropertyChanged(nameof(DownsamplingFactor));
                }
            }
        }
        
        /// <summary>
        /// Sets the capture state of the associated triggered raster from the master.
        /// </summary>
        /// <param name="captureStateNew">New capture state</param>
        public void SetCaptureStateMaster(CaptureState captureStateNew)
        {
            // The setter is private, so this is the outside path to CaptureState; the assignment
            // runs on the main dispatcher thread.
            Action action = new Action(() => { this.CaptureState = captureStateNew; });
            // On the main thread the action runs directly; otherwise Invoke blocks the caller
            // until the dispatcher has run it at Send priority.
            if (MeasurementSignalList.Instance.DispatcherMainThread.CheckAccess()) action(); else MeasurementSignalList.Instance.DispatcherMainThread.Invoke(System.Windows.Threading.DispatcherPriority.Send, action);
        }

        /// <summary>
        /// Sets the active flag from the master.
        /// </summary>
        /// <param name="active">The new active flag</param>
        public void SetCaptureActiveMaster(bool active)
        {
            Action action = new Action(() => { this.CaptureActive = active; });
            // Same marshalling as SetCaptureStateMaster, so CaptureActive and its group copy only
            // change on the main thread.
            if (MeasurementSignalList.Instance.DispatcherMainThread.CheckAccess()) action(); else MeasurementSignalList.Instance.DispatcherMainThread.Invoke(System.Windows.Threading.DispatcherPriority.Send, action);
        }

        /// <summary>
        /// Raised by StartCapture and StopCapture; these events only ask subscribers to start or
        /// stop, and this class does no acquisition itself.
        /// </summary>
        public event SimpleEventHandler ManualStartRequested;
        public event SimpleEventHandler ManualStopRequested;

        /// <summary>
        /// Restart signal pair: subscribers get Begin before the raster changes further and Commit
        /// after it, and every restart here raises Begin before Commit.
        /// </summary>
        public event SimpleEventHandler BeginRestartCapture;
        public event SimpleEventHandler CommitRestartCapture;

        /// <summary>
        /// Raises the ManualStartRequest event.
        /// </summary>
        protected void RaiseManualStartRequested()
        {
            // If no handler is attached, the request is dropped without error.
            ManualStartRequested?.Invoke();
        }

        private void RaiseManualStopRequested()
        {
            ManualStopRequested?.Invoke();
        }

        /// <summary>
        /// Public so that callers outside this class can also raise a restart; they should follow
        /// it with RaiseCommitRestartCapture.
        /// </summary>
        public void RaiseBeginRestartCapture()
        {
            BeginRestartCapture?.Invoke();
        }

        public void RaiseCommitRestartCapture()
        {
            CommitRestartCapture?.Invoke();
        }

        public virtual void TriggerRemoving(ITrigger trigger)
        {
            // If the same trigger instance is in both slots, both are cleared; each runs the full
            // setter, so the subscription and back-reference are removed.
            if (trigger == StartTrigger)
            {
                StartTrigger = null;
            }

            if (trigger == StopTrigger)
            {
                StopTrigger = null;
            }
        }    

        string ITriggerEventsClient.DisplayName
        {
            get
            {
                // Without the platform trigger feature only the raster name is shown; with it the
                // name is prefixed, as in "P - R" for platform display name P and raster name R.
                if (!MeasurementSignalList.Instance.DomainAdapter.IsPlatformTriggerFeatureAvailable)
                {
                    return Name;
                }
                else
                {
                    return Platform.DisplayName + " - " + Name;
                }
            }
        }

        public void StartCapture()
        {
            // Manual start only raises the request event; whether a capture begins depends on the
            // subscribers.
            RaiseManualStartRequested();
        }

        public void StopCapture()
        {
            RaiseManualStopRequested();
        }

        /// <inheritdoc/>
        public IAdditionalRaster AddAdditionalRaster(string name) => RasterContainer.AddAdditionalRaster(name, this);

        private ITrigger GetInvocationTrigger(ITrigger trigger)
        {
            // A domain raster trigger does not raise events itself, so its assigned platform
            // trigger is used; every other trigger is its own event source, and null passes
            // through as null.
            var recorderTrigger = trigger as IDomainRasterTrigger;
            if (recorderTrigger == null)
            {
                return trigger;
            }
            else
            {
                return recorderTrigger.AssignedPlatformTrigger;
            }
        }

        public override void CreateContextMenu(Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            // The menu contents come from TriggeredRasterContextMenu, which receives this raster.
            TriggeredRasterContextMenu.Create(items, this);
        }

        #endregion methods................................................

        /// <summary>
        /// Scoped guard used with using: it blocks AutoRestartCapture from creation until disposal.
        /// </summary>
        private class AutoRestartSuppressor : IDisposable
        {
            private readonly TriggeredRaster raster;

            public AutoRestartSuppressor(TriggeredRaster raster)
            {
                this.raster = raster;
                // Set in the constructor, so the guard is active as soon as the using statement
                // begins.
                this.raster.suppressCaptureStart = true;
            }

            public void Dispose()
            {
                // Resets to false rather than restoring any earlier value.
                raster.suppressCaptureStart = false;
            }
        }
    }
}
#pragma warning restore 1591
