using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace torneTec.MeasurementConfiguration.Manager
{
  partial class RestartMeasuringForm
  {
    private IContainer components = (IContainer) null;
    private Label labelQuestion;
    private CheckBox checkBoxStoreSettings;
    private Button buttonYes;
    private Button buttonNo;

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
      buttonYes = new Button();
      buttonNo = new Button();
      SuspendLayout();
      labelQuestion.Location = new Point(12, 12);
      labelQuestion.Name = "labelQuestion";
      labelQuestion.Size = new Size(300, 40);
      labelQuestion.TabIndex = 0;
      checkBoxStoreSettings.AutoSize = true;
      checkBoxStoreSettings.Location = new Point(12, 60);
      checkBoxStoreSettings.Name = "checkBoxStoreSettings";
      checkBoxStoreSettings.TabIndex = 1;
      checkBoxStoreSettings.Text = "Do not ask again";
      checkBoxStoreSettings.UseVisualStyleBackColor = true;
      buttonYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonYes.DialogResult = DialogResult.Yes;
      buttonYes.Location = new Point(156, 92);
      buttonYes.Name = "buttonYes";
      buttonYes.Size = new Size(75, 23);
      buttonYes.TabIndex = 2;
      buttonYes.Text = "Yes";
      buttonYes.UseVisualStyleBackColor = true;
      buttonNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonNo.DialogResult = DialogResult.No;
      buttonNo.Location = new Point(237, 92);
      buttonNo.Name = "buttonNo";
      buttonNo.Size = new Size(75, 23);
      buttonNo.TabIndex = 3;
      buttonNo.Text = "No";
      buttonNo.UseVisualStyleBackColor = true;
      CancelButton = buttonNo;
      AutoScaleDimensions = new SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      ClientSize = new Size(324, 127);
      Controls.Add((System.Windows.Forms.Control) buttonNo);
      Controls.Add((System.Windows.Forms.Control) buttonYes);
      Controls.Add((System.Windows.Forms.Control) checkBoxStoreSettings);
      Controls.Add((System.Windows.Forms.Control) labelQuestion);
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = nameof (RestartMeasuringForm);
      ShowIcon = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
