using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// Handling editing the different Trigger Rules in the properties grid of the Online Calibration Preview
    /// </summary>
    internal class SelectTriggerRuleControl : UITypeEditor
    {
        /// <summary>
        /// A null or non-string value opens the rule dialog with an empty rule.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // Get the current trigger rule from the propertygrid
            string rValue = value as string ?? string.Empty;

            // Let MeasureDataManagement open the edit trigger rule dialog
            rValue = MeasurementSignalList.Instance.MeasureDataManagementAccess.EditHostTriggerRule(rValue);

            // Save the trigger rule internally
            var objects = context.Instance as object[];
            // The rule is written straight to the object only when a rule came back and the grid
            // instance is an array of exactly one object. Otherwise the new value reaches the grid
            // only through the return value.
            if ((rValue != null) && (objects != null) && (objects.Length == 1))
            {
                var recorderstartcondition = objects[0] as IRecorderStartCondition;
                var recorderstopcondition = objects[0] as IRecorderStopCondition;
                // Separate checks rather than else-if, so an object implementing both condition
                // interfaces gets the rule on both.
                if (recorderstartcondition != null)
                {
                    recorderstartcondition.SelectedTriggerRule = rValue;
                }

                if (recorderstopcondition != null)
                {
                    recorderstopcondition.SelectedTriggerRule = rValue;
                }
            }

            // return the new value
            return rValue;
        }

        /// <summary>
        /// Is called first by PropertyGrid -> return value determines the behavior of the PropertyGrid
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
