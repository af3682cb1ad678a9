/*
 * Shows the measurement configuration properties as the page's data context, and forwards
 * modification events from the page to them.
 */
using System.Windows;

namespace torneTec.MeasurementConfiguration.Manager
{
  public partial class ConfigurationPropertyPage
  {
    private readonly MeasurementConfigurationProperties properties;

    public ConfigurationPropertyPage(MeasurementConfigurationProperties properties)
    {
      this.InitializeComponent();
      this.properties = properties;
      this.DataContext = properties;
    }

    /// <summary>
    /// The sender and event arguments are passed on unchanged, so that the properties object raises
    /// its modified notification.
    /// </summary>
    private void RaiseModified(object sender, RoutedEventArgs e) => this.properties.RaiseModifiedChanged(sender, e);
  }
}
