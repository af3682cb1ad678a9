using torneTec.MeasurementConfiguration.Helpers;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{

    /// <summary>
    /// Implements the start condition automation.
    /// </summary>
    public partial class StartConditionAutomation : IXaStartConditionInternal
    {
        #region IXaStartCondition Members

        /// <summary>
        /// Gets or sets whether the start condition is enabled
        /// </summary>
        bool IXaStartConditionInternal.Enabled
        {
            get
            {
                // There is no null check on Owner here; the COM wrapper checks IsValid before
                // calling in.
                return Owner.Enabled;
            }
            set
            {
                Owner.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of to be measured and recorded cycles
        /// </summary>
        int IXaStartConditionInternal.RecordingCycles
        {
            get
            {
                return Owner.RecordingCycleCount;
            }
            set
            {
                Owner.RecordingCycleCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the related trigger rule
        /// </summary>
        IXaTriggerRule IXaStartConditionInternal.Trigger
        {
            get
            {
                // Only a rule name is stored, so each read looks the rule up again. The result is
                // null when the lookup does not give an IXaTriggerRule.
                return MeasurementSignalList.Instance.MeasureDataManagementAccess.GetTriggerRuleForAutomation(Owner.SelectedTriggerRule) as IXaTriggerRule;
            }
            set
            {
                // Only the name is kept, not the object passed in. A later read returns whatever
                // the lookup finds under that name.
                Owner.SelectedTriggerRule = value.Name;
            }
        }

        /// <summary>
        /// Gets or sets the trigger delay
        /// </summary>
        double IXaStartConditionInternal.TriggerDelay
        {
            get
            {
                return Owner.TriggerDelay;
            }
            set
            {
                Owner.TriggerDelay = value;
            }
        }

        #endregion

    }
}
