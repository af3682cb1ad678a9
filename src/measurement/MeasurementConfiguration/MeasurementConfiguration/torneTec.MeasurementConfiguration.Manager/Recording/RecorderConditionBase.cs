/*
 * Base class for a recorder's start and stop conditions. It holds the owning recorder and listens
 * to the acquisition's measuring-state changes through an overridable hook. It also provides the
 * trigger-rule setter that derived conditions route their SelectedTriggerRule through.
 */
using System;
using System.Linq;
using torneTec.Common.Automation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Serialization;

namespace torneTec.MeasurementConfiguration.Manager.Recording
{
    internal class RecorderConditionBase : PropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Dispose sets this to null, so members that read Parent.State must not run after
        /// disposal.
        /// </summary>
        protected Recorder Parent { get; private set; }

        public RecorderConditionBase(Acquisition acquisition, Recorder parent)
        {
            Parent = parent;
            // The acquisition keeps this object referenced through the handler until Dispose
            // removes it.
            acquisition.IsMeasuringChanged += OnIsMeasuringChanged;
        }

        /// <summary>
        /// Does nothing here; derived conditions override it to refresh properties that depend on
        /// whether a measurement is running.
        /// </summary>
        protected virtual void OnIsMeasuringChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Writes straight into the caller's backing field through ref. Null or empty clears the
        /// rule. Any other value is taken only if it is in AvailableTriggerRules, or while an
        /// experiment is loading. An unknown value leaves the field unchanged, yet the notification
        /// and the modified flag below still fire.
        /// </summary>
        internal void SetSelectedTriggerRule(ref string property, string value)
        {
            // #ComponentAutomationAPI
            if (Parent.State != RecorderState.Idle && AutomationFlag.IsAutomated)
                throw new InvalidOperationException();


            if (string.IsNullOrEmpty(value))
            {
                // ControlDesk supports an explicit "none" selection.
                property = string.Empty;
            }
            else
            {
                var availableRules = MeasurementSignalList.Instance.MeasureDataManagementAccess.AvailableTriggerRules;
                if (
                      MeasurementSignalList.Instance.Serializer.ExperimentLoading ||
                      availableRules.Any(s => s == value))
                {
                      property = value;
                }
            }

            // The only common base class part provides us the OnPropertyChanged method. To avoid this issue, 
            // we would need to override OnPropertyChanged in both derived classes unnecessarily.
            RaisePropertyChanged("SelectedTriggerRule");

            // Runs even when the value was rejected or unchanged.
            ProjectExperiment.Instance.SetExperimentModified();
        }

        public void Dispose()
        {
            MeasurementSignalList.Instance.Acquisition.IsMeasuringChanged -= OnIsMeasuringChanged;
            Parent = null;
        }
    }
}
