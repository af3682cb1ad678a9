using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;

using torneTec.Common.ManagedResources;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.ExtensionMethods.ImagingExtension;
using torneTec.Common.Types.ExtensionMethods.ListExtension;
using torneTec.ControlDesk.DataLogging;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.DataLogging;

namespace torneTec.MeasurementConfiguration.Control
{
  /// <summary>
  /// Tree node for one data logger platform. Its children wrap the platform's data loggers and
  /// follow changes to that collection.
  /// </summary>
  internal class DataLoggerPlatformWrapper : TreeItemWrapperBase<IDataLoggerPlatform>, IDisposable
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DataLoggerPlatformWrapper"/> class.
    /// </summary>
    /// <param name="platform">An platform object.</param>
    public DataLoggerPlatformWrapper(IDataLoggerPlatform platform)
    {
      this.platform = platform;
      this.IsExpanded = true;

      // Only platforms that are an IDataLoggersContainer feed change notifications. For any other
      // platform nothing fills children, so the list stays empty.
      if (platform.AcquisitionPlatform is IDataLoggersContainer dataLoggersContainer)
      {
        dataLoggersContainer.DataLoggers.RegisterCollectionChanged(OnDataLoggersCollectionChanged);
      }

      platform.AcquisitionPlatform.RegisterPropertyChanged(this.OnPlatformPropertyChanged);
    }

    #region private member

    private readonly ObservableCollection<DataLoggerWrapper> children = new ObservableCollection<DataLoggerWrapper>();
    private readonly IDataLoggerPlatform platform;

    #endregion

    #region TreeItemWrapperBase overrides

    /// <summary>
    /// Gets the image.
    /// </summary>
    /// <value>The image as <see cref="BitmapSource" />.</value>
    public override BitmapSource Image
    {
      get { return Resource.Platform.CreateBitmapSource(); }
    }

    /// <summary>
    /// Gets the display name.
    /// </summary>
    /// <value>The display name.</value>
    public override string DisplayName => this.platform.AcquisitionPlatform.DisplayName;

    /// <summary>
    /// Gets the children items.
    /// </summary>
    /// <value>The children items as <see cref="IEnumerable" />.</value>
    public override IEnumerable Children
    {
      get { return this.children; }
    }

    #endregion

    /// <summary>
    /// Notifies the <see cref="OnDataLoggersCollectionChanged"/> to update the collection of dataloggers
    /// </summary>
    /// <param name="e">Event args</param>
    private void OnDataLoggersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
      if (e.NewItems != null)
      {
        foreach (var newItem in e.NewItems.OfType<IDataLogger>())
        {
          // Each wrapper is inserted at the source index so the wrapper order mirrors the logger
          // order, provided both lists started aligned.
          this.children.Insert(e.NewStartingIndex, new DataLoggerWrapper()
          {
            InternalInterface = newItem
          });
        }
      }

      if (e.OldItems != null)
      {
        foreach (var item in e.OldItems.OfType<IDataLogger>())
        {
          var logger = item;
          // Removal matches by reference, so every wrapper of the removed logger goes, wherever it
          // sits.
          this.children.RemoveItems(wrapper => wrapper.InternalInterface == logger);
        }
      }
    }

    /// <summary>
    /// Notifies the <see cref="OnPlatformPropertyChanged"/> to update the platform name
    /// </summary>
    /// <param name="args">Event args</param>
    private void OnPlatformPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      // Only DisplayName is forwarded because this wrapper's DisplayName reads through to the
      // platform.
      if (args.PropertyName == "DisplayName")
      {
        this.RaisePropertyChanged("DisplayName");
      }
    }

    /// <summary>
    /// Perform tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
      // This stops forwarding platform name changes to this wrapper.
      this.platform.AcquisitionPlatform.UnregisterPropertyChanged(OnPlatformPropertyChanged);
    }
  }
}
