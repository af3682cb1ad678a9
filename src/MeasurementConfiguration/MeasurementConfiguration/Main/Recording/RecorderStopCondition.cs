using System;
using System.ComponentModel;
using torneTec.Common.Automation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager.Recording
{
    /// <summary>
    /// Stop settings for a recorder, shown as an expandable node in the property grid. Type decides
    /// whether TimeLimit or SelectedTriggerRule applies. Every accepted change marks the project as
    /// modified.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    internal class RecorderStopCondition : RecorderConditionBase, IRecorderStopCondition
    {
        /// <summary>
        /// Defaults: the warning time is 60 s and the time limit is 3600 s, which is one hour.
        /// </summary>
        double recordingStopWarningTime = 60;
        bool recordingStopWarningEnabled;
        string selectedTriggerRule = string.Empty;
        double timeLimit = 3600;
        RecorderStopType type;

        double triggerDelay; // RR461 Propertygrid Level 100 - The trigger delay when used for recording stop control

        #region Constructor
        public RecorderStopCondition(Acquisition acquisition, Recorder parent) : base(acquisition, parent)
        {
        }
        #endregion

        #region protected methods

        protected override void OnIsMeasuringChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsMeasuring");
            // CanSelectTriggerRule also depends on the measuring state, so it is re-raised
            // whenever that state changes.
            RaisePropertyChanged(nameof(CanSelectTriggerRule)); // IR132
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// True: Type of recorder stop condition can be changed. False: Type of recorder stop condition can not be changed.
        /// </summary>
        [Browsable(false)]
        public bool CanChangeType
        {
            // Parent must implement IRecorderStateReceiver, or the cast throws
            // InvalidCastException. The same cast is used by CanSetTimeLimit and the setters.
            get
            {
                return ((IRecorderStateReceiver)Parent).State == RecorderState.Idle; // M16
            }
        }

        /// <summary>
        /// True:  SelectedTriggerRule can be selected. False:  SelectedTriggerRule can not be selected.
        /// </summary>
        [Browsable(false)]
        public bool CanSelectTriggerRule
        {
            get
            {
                // IR132: Disable trigger rule if data acquisition is running to avoid "experiment not running" error.
                return (RecorderStopType.TriggerRule == Type && !MeasurementSignalList.Instance.Acquisition.IsMeasuring);
            }
        }

        /// <summary>
        /// True:  TimeLimit can be set. False:  TimeLimit can not be set.
        /// </summary>
        [Browsable(false)]
        public bool CanSetTimeLimit
        {
            get
            {
                return RecorderStopType.TimeLimit == Type && ((IRecorderStateReceiver)Parent).State == RecorderState.Idle; // M16
            }
        }

        /// <summary>
        /// Gets or sets property RecordingStopWarningEnabled
        /// True: Warning is required when recording is stopped. False: Warning is not required.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTOPCONDITION_RECORDINGSTOPWARNINGENABLED", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTOPCONDITION_RECORDINGSTOPWARNINGENABLED", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [DependencyInvokeBinding("CanSetTimeLimit", true)] // IR111
        [HelpID(343932941)]
        [SortOrder(130)]
        public bool RecordingStopWarningEnabled
        {
            get
            {
                return recordingStopWarningEnabled;
            }
            // Bound to CanSetTimeLimit, so the grid offers this only for the TimeLimit stop type
            // while the recorder is idle.
            set
            {
                // M16: Do not allow to change settings while the recorder is recording (recording stop condition not needed anymore)
                if (((IRecorderStateReceiver)Parent).State != RecorderState.Idle && AutomationFlag.IsAutomated)
                    throw new System.InvalidOperationException();

                recordingStopWarningEnabled = value;
                RaisePropertyChanged(nameof(RecordingStopWarningEnabled));
                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        /// <summary>
        /// Gets or sets property RecordingStopWarningTime. This time is measured from the moment when data acquisition starts.
        /// Only used when RecorderStopType is TimeLimit.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTOPCONDITION_RECORDINGSTOPWARNINGTIME", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTOPCONDITION_RECORDINGSTOPWARNINGTIME", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [DependencyInvokeBinding("CanSetTimeLimit", true)] // IR111
        [Unit("s")]
        [HelpID(343932942)]
        [SortOrder(120)]
        [RangeCheck(0, double.MaxValue)]
        public double RecordingStopWarningTime
        {
            get
            {
                return recordingStopWarningTime;
            }
            // Same rule as TimeLimit: outside Idle, automation gets InvalidOperationException,
            // while the grid disables the field through CanSetTimeLimit.
            set
            {
                // M16: Do not allow to change settings while the recorder is recording (recording stop condition not needed anymore)
                if (((IRecorderStateReceiver)Parent).State != RecorderState.Idle && AutomationFlag.IsAutomated)
                    throw new System.InvalidOperationException();

                // Zero is a valid warning time. Negative values leave the field unchanged, and
                // only automated callers get an ArgumentException.
                if (value >= 0)
                {
                    recordingStopWarningTime = value;
                    RaisePropertyChanged(nameof(RecordingStopWarningTime));
                    ProjectExperiment.Instance.SetExperimentModified();
                }
                else if (AutomationFlag.IsAutomated)
                    throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// Gets or sets property SelectedTriggerRule
        /// SelectedTriggerRule Name of a selected rule If RecorderStopType is TriggerRule
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTOPCONDITION_SELECTEDTRIGGERRULE", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTOPCONDITION_SELECTEDTRIGGERRULE", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [DependencyInvokeBinding("CanSelectTriggerRule", true)]
        [SortOrder(100)]
        [HelpID(343932943)]
        [Editor(typeof(SelectTriggerRuleControl), typeof(System.Drawing.Design.UITypeEditor))]
        public string SelectedTriggerRule
        {
            get
            {
                return selectedTriggerRule;
            }
            set
            {
                // Delegated to SetSelectedTriggerRule, which gets the field by reference so it can
                // update it.
                SetSelectedTriggerRule(ref selectedTriggerRule, value);
            }
        }

        /// <summary>
        /// Gets or sets property Type
        /// RecorderStopControlType, How the recording stop should be controlled
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTOPCONDITION_STOPTYPE", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTOPCONDITION_STOPTYPE", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [DependencyMaster("E558314F-5CC9-4ab2-9CB7-2A5A7DD3EF38", true)]
        [DependencyInvokeBinding("CanChangeType", true)] // IR111
        [HelpID(343932944)]
        [SortOrder(160)]
        public RecorderStopType Type
        {
            get
            {
                return type;
            }
            // CanChangeType is the same Idle check used by the other setters, so under automation
            // a change outside Idle throws.
            set
            {
                // M16: Do not allow to change settings while the recorder is recording (recording stop condition not needed anymore)
                if (!CanChangeType && AutomationFlag.IsAutomated)
                    throw new System.InvalidOperationException();

                type = value;
                RaisePropertyChanged(nameof(Type));
                // CanSelectTriggerRule depends on Type, so the grid must be told to re-evaluate it
                // whenever Type changes.
                RaisePropertyChanged(nameof(CanSelectTriggerRule)); // IR132
                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        /// <summary>
        /// Gets or sets property TimeLimit
        /// The measure time until recording is stopped automatically.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTOPCONDITION_TIMELIMIT", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTOPCONDITION_TIMELIMIT", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [DependencyInvokeBinding("CanSetTimeLimit", true)] // IR111
        [Unit("s")]
        [HelpID(343932945)]
        [SortOrder(140)]
        [RangeCheck(0, double.MaxValue, false, true)]
        public double TimeLimit
        {
            get
            {
                return timeLimit;
            }
            // The idle check throws only for automated callers. Grid edits are held back by the
            // CanSetTimeLimit binding, which also requires Type to be TimeLimit.
            set
            {
                // M16: Do not allow to change settings while the recorder is recording (recording stop condition not needed anymore)
                if (((IRecorderStateReceiver)Parent).State != RecorderState.Idle && AutomationFlag.IsAutomated)
                    throw new System.InvalidOperationException();

                // Zero is rejected here, unlike RecordingStopWarningTime, which accepts it. A
                // non-positive value is silently dropped in interactive use and throws
                // ArgumentException only under automation, so the stored limit stays above zero.
                if (value > 0)
                {
                    timeLimit = value;
                    RaisePropertyChanged(nameof(TimeLimit));
                    ProjectExperiment.Instance.SetExperimentModified();
                }
                else if (AutomationFlag.IsAutomated)
                    throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// Gets or sets property TriggerDelay
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTOPCONDITION_TRIGGERDELAY", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTOPCONDITION_TRIGGERDELAY", @"torneTec.MeasurementConfiguration.Properties.Resources", @"MeasurementConfiguration")]
        [DependencyBinding("E558314F-5CC9-4ab2-9CB7-2A5A7DD3EF38", RecorderStopType.TriggerRule)] // RR461 Propertygrid Level 100
        [Unit("s")]
        [HelpID(343932946)]
        [SortOrder(80)] // RR461 Propertygrid Level 100
        public double TriggerDelay
        {
            get
            {
                return triggerDelay;
            }
            // No state or range check here, so any value, including a negative one, is stored. The
            // grid shows it only when Type is TriggerRule, through the dependency key shared with
            // Type.
            set
            {
                triggerDelay = value;
                RaisePropertyChanged(nameof(TriggerDelay));
                ProjectExperiment.Instance.SetExperimentModified();
            }
        }
        #endregion
    }
}
