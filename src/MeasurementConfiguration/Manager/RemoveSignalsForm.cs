using System;
using System.Windows.Forms;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// Asks whether the signals that nothing uses any longer are removed (OK) or kept (Cancel).
  /// </summary>
  public partial class RemoveSignalsForm : Form
  {
    public RemoveSignalsForm()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Gets or sets whether the answer is kept as setting, so that the question is not asked again.
    /// </summary>
    public bool StoreSettings
    {
      get => this.checkBoxStoreSettings.Checked;
      set => this.checkBoxStoreSettings.Checked = value;
    }
  }
}
