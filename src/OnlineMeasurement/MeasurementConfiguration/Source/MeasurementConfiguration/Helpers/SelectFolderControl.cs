using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// Selecting a directory
    /// Usage example:
    ///    [Attribute], Editor(typeof(SelectFolderControl), typeof(UITypeEditor))] string Element
    /// </summary>
     
    internal class SelectFolderControl : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            string rValue = string.Empty;
            FolderBrowserDialog lFolderDialog = new FolderBrowserDialog();
            // preselect the current path when opening the Editor
            if ((value != null) && (Directory.Exists(value.ToString()) == true))
            {
                lFolderDialog.SelectedPath = value.ToString();
            }

            // open dialog
            if (lFolderDialog.ShowDialog() == DialogResult.OK)
            {
                rValue = lFolderDialog.SelectedPath;
            }
            else
            {
                if (value != null)
                {
                    rValue = value.ToString();
                }
            }

            return rValue;
        }

        /// <summary>
        ///  Is called first by PropertyGrid -> return value determines the behavior of the PropertyGrid
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the grid show the button that opens EditValue.
            return UITypeEditorEditStyle.Modal;
        }
    }
}
