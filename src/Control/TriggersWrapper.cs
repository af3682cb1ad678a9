using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Media.Imaging;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;
using RasterTriggerType = torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos.RasterTriggerType;

namespace torneTec.MeasurementConfiguration.Control
{
	/// <summary>
	/// Represents the triggers in the UI tree.
	/// </summary>
	internal class TriggersWrapper : TreeItemWrapperBase<TriggersWrapper>
	{
		/// <summary>
		/// Each tree entry is keyed by its display name. The host triggers entry is listed first in
		/// Children.
		/// </summary>
		private IPlatforms? platforms;
		private IHostTriggers? hostTriggers;
		private IDurationTriggers? durationTriggers;
		private ISampleCountTriggers? sampleCountTriggers;
		private IDomainPlatformTriggers? platformTriggers;
		private readonly Dictionary<string, TriggerPlatformWrapper> dictTriggerPlatforms;

		/// <summary>
		/// Initializes a new instance of the <see cref="TriggersWrapper"/> class.
		/// </summary>
		public TriggersWrapper()
		{
			dictTriggerPlatforms = new Dictionary<string, TriggerPlatformWrapper>();
			IsExpanded = true;
		}

		/// <summary>
		/// Gets or sets the platforms.
		/// </summary>
		/// <value>The platforms.</value>
		public IPlatforms? Platforms
		{
			get => platforms;
			set
			{
				platforms = value;
				// The initial set adds every platform that has at least one trigger. Platforms
				// added later are added only for hardware capabilities, even when they have no
				// triggers.
				foreach (IPlatform platform in platforms)
				{
					if (0 < platform.AvailableTriggers.Count)
					{
						CreateTriggerPlatform(platform.Name, TriggerPlatformWrapper.TriggerPlatformType.Platform,
							platform.AvailableTriggers);
					}
				}

				if (platforms is INotifyCollectionChanged notifyCollectionChanged)
				{
					// Keeps the tree in step with platforms added to or removed from the
					// collection later.
					notifyCollectionChanged.CollectionChanged += OnCollectionChanged;
				}
			}
		}

		/// <summary>
		/// Gets or sets the triggers.
		/// </summary>
		/// <value>The triggers.</value>
		public IHostTriggers? HostTriggers
		{
			get => hostTriggers;
			// The entry is created even for null, unlike PlatformTriggers.
			set => CreateTriggerPlatform(Resources.stringHostTriggers, TriggerPlatformWrapper.TriggerPlatformType.Host, hostTriggers = value);
		}

		/// <summary>
		/// Gets or sets the triggers.
		/// </summary>
		/// <value>The triggers.</value>
		public IDurationTriggers? DurationTriggers
		{
			get => durationTriggers;
			set
			{
				durationTriggers = value;
				CreateTriggerPlatform(Resources.stringDurationTriggers,
					TriggerPlatformWrapper.TriggerPlatformType.Duration,
					durationTriggers);
			}
		}

		/// <summary>
		/// Gets or sets the triggers.
		/// </summary>
		/// <value>The triggers.</value>
		public ISampleCountTriggers? SampleCountTriggers
		{
			get => sampleCountTriggers;
			set
			{
				sampleCountTriggers = value;
				CreateTriggerPlatform(Resources.stringSampleCountTriggers,
					TriggerPlatformWrapper.TriggerPlatformType.SampleCount,
					sampleCountTriggers);
			}
		}

		/// <summary>
		/// Gets or sets the triggers.
		/// </summary>
		/// <value>The triggers.</value>
		public IDomainPlatformTriggers? PlatformTriggers
		{
			get => platformTriggers;
			set
			{
				platformTriggers = value;
				if (platformTriggers is not null)
				{
					// A null value adds no entry.
					CreateTriggerPlatform(Resources.stringPlatformTriggers,
						TriggerPlatformWrapper.TriggerPlatformType.Platform,
						platformTriggers);
				}
			}
		}

		/// <summary>
		/// Called when [collection changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="T:System.Collections.Specialized.NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
		public void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.NewItems is not null)
			{
				foreach (IPlatform platform in e.NewItems)
				{
					if (platform.RasterCapabilities == RasterCapabilities.Hardware ||
						platform.RasterCapabilities == RasterCapabilities.HardwarePeriodicAndTriggerable)
					{
						CreateTriggerPlatform(platform);
					}
				}
			}

			if (e.OldItems is not null)
			{
				foreach (IPlatform platform in e.OldItems)
				{
					if (dictTriggerPlatforms.ContainsKey(platform.Name))
					{
						dictTriggerPlatforms.Remove(platform.Name);
					}
				}
			}

			// Children is rebuilt on each read, so this notification makes the tree fetch a fresh
			// list.
			RaisePropertyChanged(nameof(Children));
		}

		/// <summary>
		/// An existing entry is kept: setting a property again doesn't replace its wrapper or the
		/// wrapper's interface.
		/// </summary>
		private void CreateTriggerPlatform(string platformName,
			TriggerPlatformWrapper.TriggerPlatformType type,
			object internalInterface)
		{
			if (!dictTriggerPlatforms.ContainsKey(platformName))
			{
				var triggerPlatform = new TriggerPlatformWrapper(platformName, type);
				triggerPlatform.InternalInterface = internalInterface;
				dictTriggerPlatforms.Add(platformName, triggerPlatform);
			}
		}

		private void CreateTriggerPlatform(IPlatform platform)
		{
			if (!dictTriggerPlatforms.ContainsKey(platform.Name))
			{
				var triggerPlatformWrapper = new TriggerPlatformWrapper(platform);
				triggerPlatformWrapper.InternalInterface = platform.AvailableTriggers;
				dictTriggerPlatforms.Add(platform.Name, triggerPlatformWrapper);
			}
		}

		/// <summary>
		/// Gets the name of the display.
		/// </summary>
		/// <value>The name of the display.</value>
		public override string DisplayName => Resources.stringTriggers;

		/// <summary>
		/// Gets the image.
		/// </summary>
		/// <value>The image.</value>
		public override BitmapSource Image
		{
			get
			{
				return GetBitmapSourceFromString("PNGTriggers");
			}
		}

		/// <summary>
		/// Gets the children.
		/// </summary>
		/// <value>The children.</value>
		public override IEnumerable Children
		{
			get
			{
				// A new collection is created on each read. Host triggers are inserted first and
				// the others follow in the dictionary's enumeration order.
				var list = new ObservableCollection<TriggerPlatformWrapper>();
				foreach (string key in dictTriggerPlatforms.Keys)
				{
					TriggerPlatformWrapper triggerPlatform = dictTriggerPlatforms[key];
					if (Resources.stringHostTriggers == key)
					{
						list.Insert(0, triggerPlatform);
					}
					else
					{
						list.Add(triggerPlatform);
					}
				}

				return list;
			}
		}
	}
}
