/*
 * Exposes a recorder's start condition as property-grid settings: whether a start trigger is used,
 * which trigger rule, a delay in seconds and the number of recording cycles. Each setter stores
 * its value, raises PropertyChanged and marks the experiment modified. CanEnable and
 * CanSelectTriggerRule feed the dependency attributes that decide which properties the grid lets
 * the user edit. Automation callers get exceptions where the GUI only disables editing or ignores
 * the input.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using torneTec.Common.Automation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager.Recording
{
    /// <summary>
    /// ExpandableObjectConverter lets the property grid show this condition as an expandable node.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    internal class RecorderStartCondition : RecorderConditionBase, IRecorderStartCondition
    {
        public RecorderStartCondition(Acquisition acquisition, Recorder parent)
            : base(acquisition, parent)
        {
        }

        /// <summary>
        /// CanSelectTriggerRule reads IsMeasuring, so it is re-announced whenever measuring starts
        /// or stops.
        /// </summary>
        protected override void OnIsMeasuringChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("CanSelectTriggerRule");
        }

        [Browsable(false)]
        public bool CanEnable
        {
            // Enabled may change only while the owning recorder is idle.
            get { return Parent.State == RecorderState.Idle; }
        }

        [Browsable(false)]
        public bool CanSelectTriggerRule
        {
            // A rule can be chosen only when the start trigger is enabled and no measurement is
            // running.
            get { return Enabled && !MeasurementSignalList.Instance.Acquisition.IsMeasuring; }
        }


        #region Enabled

        private bool enabled;

        /// <summary>
        /// RecordingCycleCount and TriggerDelay carry the same identifier in DependencyBinding,
        /// which ties them to this property as their master.
        /// </summary>
        [LocalizableDisplayName(
            "MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTARTCONDITION_USESTARTTRIGGER", 
            "torneTec.MeasurementConfiguration.Properties.Resources",
            "MeasurementConfiguration")]
        [LocalizableDescription(
            "MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTARTCONDITION_USESTARTTRIGGER", 
            "torneTec.MeasurementConfiguration.Properties.Resources",
            "MeasurementConfiguration")]
        [DependencyMaster("AD43DF26-A0F6-4013-8735-99DFB4AEC43E", true)]
        [DependencyInvokeBinding("CanEnable", true)]
        [HelpID(343932948)]
        [SortOrder(80)]  
        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                // Only automation callers are rejected when the recorder is busy; GUI edits are
                // blocked by the CanEnable binding instead.
                if (!CanEnable && AutomationFlag.IsAutomated)
                    throw new InvalidOperationException();

                enabled = value;
                RaisePropertyChanged("Enabled");
                // CanSelectTriggerRule is derived from Enabled, so it must be re-raised too.
                RaisePropertyChanged("CanSelectTriggerRule");
                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        #endregion

        #region RecordingCycleCount

        /// <summary>
        /// Starts at 1, the lower bound of the RangeCheck below.
        /// </summary>
        private int recordingCycleCount = 1;

        [LocalizableDisplayName(
            "MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTARTCONDITION_RECORDINGCYCLECOUNT",
            "torneTec.MeasurementConfiguration.Properties.Resources",
            "MeasurementConfiguration")]
        [LocalizableDescription(
            "MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTARTCONDITION_RECORDINGCYCLECOUNT",
            "torneTec.MeasurementConfiguration.Properties.Resources",
            "MeasurementConfiguration")]
        [DependencyBinding("AD43DF26-A0F6-4013-8735-99DFB4AEC43E", true)]
        [HelpID(343932949)]
        [SortOrder(60)]  
        [RangeCheck(1, int.MaxValue)]
        public int RecordingCycleCount
        {
            get
            {
                return recordingCycleCount;
            }
            set
            {
                // Zero or a negative value is silently ignored for GUI callers and raises
                // ArgumentException for automation. For example, setting 0 through automation
                // throws, while from the GUI the count stays at 1.
                if (value > 0)
                {
                    recordingCycleCount = value;
                    RaisePropertyChanged("RecordingCycleCount");
                    ProjectExperiment.Instance.SetExperimentModified();
                }
                else
                    // the GUI should take care of this
                    if (AutomationFlag.IsAutomated)
                        throw new ArgumentException();
            }
        }

        #endregion

        #region SelectedTriggerRule

        private string selectedTriggerRule = string.Empty;

        [LocalizableDisplayName(
            "MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTARTCONDITION_SELECTEDTRIGGERRULE",
            "torneTec.MeasurementConfiguration.Properties.Resources",
            "MeasurementConfiguration")]
        [LocalizableDescription(
            "MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTARTCONDITION_SELECTEDTRIGGERRULE",
            "torneTec.MeasurementConfiguration.Properties.Resources",
            "MeasurementConfiguration")]
        [DependencyInvokeBinding("CanSelectTriggerRule", true)]
        [SortOrder(70)]
        [HelpID(343932950)]
        [Editor(typeof(SelectTriggerRuleControl), typeof(UITypeEditor))]
        public string SelectedTriggerRule
        {
            get
            {
                return selectedTriggerRule;
            }
            set
            {
                // Validation and notifications happen in the base class; an unknown rule name
                // leaves the field as it was.
                SetSelectedTriggerRule(ref selectedTriggerRule, value);
            }
        }
        #endregion

        #region TriggerDelay

        /// <summary>
        /// Seconds, as stated by the Unit attribute.
        /// </summary>
        private double triggerDelay;

        [LocalizableDisplayName(
            "MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTARTCONDITION_TRIGGERDELAY",
            "torneTec.MeasurementConfiguration.Properties.Resources",
            "MeasurementConfiguration")]
        [LocalizableDescription(
            "MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTARTCONDITION_TRIGGERDELAY",
            "torneTec.MeasurementConfiguration.Properties.Resources",
            "MeasurementConfiguration")]
        [DependencyBinding("AD43DF26-A0F6-4013-8735-99DFB4AEC43E", true)]
        [Unit("s")]
        [HelpID(343932951)]
        [SortOrder(50)]  
        public double TriggerDelay
        {
            get
            {
                return triggerDelay;
            }
            set
            {
                // Unlike Enabled, this setter does not check the recorder state or the automation
                // flag.
                triggerDelay = value;
                RaisePropertyChanged("TriggerDelay");
                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        #endregion
    }
}
