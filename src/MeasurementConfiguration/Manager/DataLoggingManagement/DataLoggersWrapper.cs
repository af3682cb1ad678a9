/*
 * Mirrors a platforms collection as tree children, one for each platform that is a data-loggers
 * container and reports data logging support. Each container platform gets a wrapper in a
 * dictionary when it arrives. The wrapper joins the visible children only once the support check
 * passes, which is tried at once and again on a later dispatcher pass. Collection changes remove
 * the wrappers of old items before wrapping new ones, a reset rebuilds from the whole collection,
 * and Dispose unsubscribes and disposes every wrapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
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
    /// <summary>
    /// Holds a wrapper for each tracked platform, shown or not; its keys stop a platform from being
    /// wrapped twice.
    /// </summary>
    private readonly Dictionary<IPlatform, DataLoggerPlatformWrapper> wrappers = new Dictionary<IPlatform, DataLoggerPlatformWrapper>();

    public DataLoggersWrapper(IPlatforms platforms)
    {
      this.InternalInterface = platforms;
      this.IsExpanded = true;
      this.AddPlatforms(platforms.OfType<IPlatform>());

      // Only a collection that raises change notifications is followed; otherwise the children
      // stay as built here.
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
      // A platform without this interface skips the call and counts as unsupported, since
      // supported stays false.
      bool supported = false;
      (platform as IDataLoggingConfiguration)?.CheckIfDataLoggingIsSupported(out supported, out _, out _);
      return supported;
    }

    private void AddPlatforms(IEnumerable<IPlatform> platforms)
    {
      foreach (IPlatform platform in platforms.Where(p => p is IDataLoggersContainer && !this.wrappers.ContainsKey(p)))
      {
        // The wrapper follows the data loggers from now on; it is shown once the platform supports data logging.
        var dataLoggerPlatform = new DataLoggerPlatform(platform);
        this.wrappers.Add(platform, new DataLoggerPlatformWrapper(dataLoggerPlatform) { InternalInterface = dataLoggerPlatform });
        this.ShowIfSupported(platform);

        // A new platform gets its platform object only after it entered the collection: check again then.
        this.Dispatcher.BeginInvoke(new Action(() => this.ShowIfSupported(platform)));
      }
    }

    private void ShowIfSupported(IPlatform platform)
    {
      // The Contains test keeps a wrapper from being added twice when both the immediate and the
      // deferred check pass; a platform removed before the deferred check has no entry and is
      // skipped.
      if (this.wrappers.TryGetValue(platform, out var wrapper) && !this.children.Contains(wrapper) && SupportsDataLogging(platform))
      {
        this.children.Add(wrapper);
      }
    }

    private void RemovePlatforms(IEnumerable<IPlatform> platforms)
    {
      foreach (IPlatform platform in platforms)
      {
        if (this.wrappers.TryGetValue(platform, out var wrapper))
        {
          this.wrappers.Remove(platform);
          this.children.Remove(wrapper);
          wrapper.Dispose();
        }
      }
    }

    private void OnPlatformsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Reset)
      {
        // The keys are copied to a list because RemovePlatforms deletes from the dictionary while
        // it runs.
        this.RemovePlatforms(this.wrappers.Keys.ToList());
        this.AddPlatforms(this.InternalInterface.OfType<IPlatform>());
        return;
      }

      // A null item list counts as empty, as with the old items of an Add; a Replace removes the
      // old platform's wrapper before wrapping the new one.
      this.RemovePlatforms(e.OldItems?.OfType<IPlatform>() ?? Enumerable.Empty<IPlatform>());
      this.AddPlatforms(e.NewItems?.OfType<IPlatform>() ?? Enumerable.Empty<IPlatform>());
    }

    public void Dispose()
    {
      if (this.InternalInterface is INotifyCollectionChanged notifier)
      {
        notifier.CollectionChanged -= this.OnPlatformsCollectionChanged;
      }
      this.RemovePlatforms(this.wrappers.Keys.ToList());
    }
  }
}
