/*
 * Property grid editor that opens a modal DescriptionForm filled with the current text. It returns
 * the edited text when the user confirms with OK, and the old text otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using torneTec.MeasurementConfiguration.Manager;

namespace torneTec.MeasurementConfiguration.Helpers
{
    internal class MultilineEditControl : UITypeEditor
    {
        /// <summary>
        /// GetPropertyEditStyle -> tells the PropertyGrid to show editor for Value
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// EditPropertyValue -> shows DescriptionForm
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string rValue = string.Empty;
            // A null value skips the dialog entirely and yields an empty string.
            if (value != null)
            {
                rValue = value.ToString();

                // Show UITypeEditor dialog
                DescriptionForm lDescriptionForm = new DescriptionForm();
                lDescriptionForm.Description = value.ToString();
                // Any result other than OK, such as Cancel, keeps the original text already stored
                // in rValue.
                if (lDescriptionForm.ShowDialog() == DialogResult.OK)
                {
                    rValue = lDescriptionForm.Description;
                }
            }

            return rValue;
        }
    }
}
