using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media.Imaging;

using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.DataLogging;
using torneTec.MeasurementConfiguration.Manager.DataLogging;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Control
{
  /// <summary>
  /// Tree item that holds the platforms which support data logging, each with its data loggers.
  /// </summary>
  internal class DataLoggersWrapper : TreeItemWrapperBase<IPlatforms>, IDisposable
  {
    private readonly ObservableCollection<DataLoggerPlatformWrapper> children = new ObservableCollection<DataLoggerPlatformWrapper>();

    public DataLoggersWrapper(IPlatforms platforms)
    {
      this.InternalInterface = platforms;
      this.IsExpanded = true;
      this.Fill();

      if (platforms is INotifyCollectionChanged notifier)
      {
        notifier.CollectionChanged += this.OnPlatformsCollectionChanged;
      }
    }

    public override string DisplayName => Resources.stringDataLoggers;

    public override BitmapSource Image => GetBitmapSourceFromString("PNGDataLoggers");

    public override IEnumerable Children => this.children;

    private static bool SupportsDataLogging(IPlatform platform)
    {
      bool supported = false;
      (platform as IDataLoggingConfiguration)?.CheckIfDataLoggingIsSupported(out supported, out _, out _);
      return supported;
    }

    private void Fill()
    {
      foreach (IPlatform platform in ((IEnumerable)this.InternalInterface).OfType<IPlatform>().Where(SupportsDataLogging))
      {
        var dataLoggerPlatform = new DataLoggerPlatform(platform);
        this.children.Add(new DataLoggerPlatformWrapper(dataLoggerPlatform) { InternalInterface = dataLoggerPlatform });
      }
    }

    private void Clear()
    {
      foreach (var child in this.children)
      {
        child.Dispose();
      }
      this.children.Clear();
    }

    private void OnPlatformsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      this.Clear();
      this.Fill();
    }

    public void Dispose()
    {
      if (this.InternalInterface is INotifyCollectionChanged notifier)
      {
        notifier.CollectionChanged -= this.OnPlatformsCollectionChanged;
      }
      this.Clear();
    }
  }
}
