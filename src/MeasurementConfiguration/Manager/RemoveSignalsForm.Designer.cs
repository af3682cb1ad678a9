using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.MeasurementConfiguration.Manager
{
  partial class RemoveSignalsForm
  {
    private IContainer components = (IContainer) null;
    private Label labelQuestion;
    private CheckBox checkBoxStoreSettings;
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
      labelQuestion = new Label();
      checkBoxStoreSettings = new CheckBox();
      buttonOK = new Button();
      buttonCancel = new Button();
      SuspendLayout();
      labelQuestion.Location = new Point(12, 12);
      labelQuestion.Name = "labelQuestion";
      labelQuestion.Size = new Size(300, 40);
      labelQuestion.TabIndex = 0;
      labelQuestion.Text = "Some signals are no longer used. Remove them from the measurement signal list?";
      checkBoxStoreSettings.AutoSize = true;
      checkBoxStoreSettings.Location = new Point(12, 60);
      checkBoxStoreSettings.Name = "checkBoxStoreSettings";
      checkBoxStoreSettings.TabIndex = 1;
      checkBoxStoreSettings.Text = "Do not ask again";
      checkBoxStoreSettings.UseVisualStyleBackColor = true;
      buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonOK.DialogResult = DialogResult.OK;
      buttonOK.Location = new Point(156, 92);
      buttonOK.Name = "buttonOK";
      buttonOK.Size = new Size(75, 23);
      buttonOK.TabIndex = 2;
      buttonOK.Text = "OK";
      buttonOK.UseVisualStyleBackColor = true;
      buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonCancel.DialogResult = DialogResult.Cancel;
      buttonCancel.Location = new Point(237, 92);
      buttonCancel.Name = "buttonCancel";
      buttonCancel.Size = new Size(75, 23);
      buttonCancel.TabIndex = 3;
      buttonCancel.Text = "Cancel";
      buttonCancel.UseVisualStyleBackColor = true;
      AcceptButton = buttonOK;
      CancelButton = buttonCancel;
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(324, 127);
      Controls.Add((System.Windows.Forms.Control) buttonCancel);
      Controls.Add((System.Windows.Forms.Control) buttonOK);
      Controls.Add((System.Windows.Forms.Control) checkBoxStoreSettings);
      Controls.Add((System.Windows.Forms.Control) labelQuestion);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = nameof (RemoveSignalsForm);
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      Text = "Remove unused signals";
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
