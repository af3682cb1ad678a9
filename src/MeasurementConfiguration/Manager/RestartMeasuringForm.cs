using System;
using System.Windows.Forms;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// Asks whether the running measurement is restarted (Yes) or not (No).
  /// </summary>
  public partial class RestartMeasuringForm : Form
  {
    /// <param name="restart">The answer offered as default.</param>
    public RestartMeasuringForm(bool restart)
    {
      this.InitializeComponent();
      this.Text = Resources.stringAutoRestartMeasuringHeader;
      this.labelQuestion.Text = Resources.stringAutoRestartMeasuring;
      this.AcceptButton = restart ? this.buttonYes : this.buttonNo;
    }

    /// <summary>
    /// Gets whether the answer is kept as setting, so that the question is not asked again.
    /// </summary>
    public bool StoreSettings => this.checkBoxStoreSettings.Checked;
  }
}
