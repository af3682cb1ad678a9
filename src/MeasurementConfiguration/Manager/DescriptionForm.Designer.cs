using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.MeasurementConfiguration.Manager
{
  partial class DescriptionForm
  {
    private IContainer components = (IContainer) null;
    private TextBox textBoxDescription;
    private Button buttonOK;
    private Button buttonCancel;

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      textBoxDescription = new TextBox();
      buttonOK = new Button();
      buttonCancel = new Button();
      SuspendLayout();
      textBoxDescription.AcceptsReturn = true;
      textBoxDescription.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      textBoxDescription.Location = new Point(12, 12);
      textBoxDescription.Multiline = true;
      textBoxDescription.Name = "textBoxDescription";
      textBoxDescription.Size = new Size(268, 210);
      textBoxDescription.TabIndex = 0;
      buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonOK.DialogResult = DialogResult.OK;
      buttonOK.Location = new Point(124, 238);
      buttonOK.Name = "buttonOK";
      buttonOK.Size = new Size(75, 23);
      buttonOK.TabIndex = 1;
      buttonOK.Text = "OK";
      buttonOK.UseVisualStyleBackColor = true;
      buttonOK.Click += new System.EventHandler(OnButtonOkClick);
      buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonCancel.DialogResult = DialogResult.Cancel;
      buttonCancel.Location = new Point(205, 239);
      buttonCancel.Name = "buttonCancel";
      buttonCancel.Size = new Size(75, 23);
      buttonCancel.TabIndex = 2;
      buttonCancel.Text = "Cancel";
      buttonCancel.UseVisualStyleBackColor = true;
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(292, 273);
      Controls.Add((System.Windows.Forms.Control) buttonCancel);
      Controls.Add((System.Windows.Forms.Control) buttonOK);
      Controls.Add((System.Windows.Forms.Control) textBoxDescription);
      MinimumSize = new Size(300, 300);
      Name = nameof (DescriptionForm);
      ShowIcon = false;
      Text = "Description";
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
