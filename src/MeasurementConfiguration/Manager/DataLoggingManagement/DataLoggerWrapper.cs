/*
 * Shows a data logger as a tree item, with its display name and an icon that switches to an
 * unknown variant while the logger is unknown.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;

using torneTec.ControlDesk.DataLogging;
using torneTec.MeasurementConfiguration.Manager.DataLogging;

namespace torneTec.MeasurementConfiguration.Control
{
  /// <summary>
  /// Tree item of a data logger.
  /// </summary>
  internal class DataLoggerWrapper : TreeItemWrapperBase<IDataLogger>
  {
    public override string DisplayName => (this.InternalInterface as DataLogger)?.DisplayName;

    public override BitmapSource Image
    {
      get
      {
        // A wrapped object that is not a DataLogger counts as known and gets the normal icon.
        bool unknown = (this.InternalInterface as DataLogger)?.IsUnknown ?? false;
        return GetBitmapSourceFromString(unknown ? "PNGUnknownDataLogger" : "PNGDataLogger");
      }
    }

    protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // An IsUnknown change alters the icon, so Image is announced as changed too, before the base
      // handling.
      if (e.PropertyName == "IsUnknown")
      {
        this.RaisePropertyChanged("Image");
      }
      base.OnPropertyChanged(sender, e);
    }
  }
}
