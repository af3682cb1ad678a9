using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;

namespace torneTec.MeasurementConfiguration.Control
{
	/// <summary>
	/// Represents the platform triggers in the UI tree.
	/// </summary>
	internal class TriggerPlatformWrapper : TreeItemWrapperBase<object>
	{
		/// <summary>
		/// The type of a trigger platform
		/// </summary>
		public enum TriggerPlatformType
		{
			/// <summary>
			/// None platform
			/// </summary>
			Unassigned,

			/// <summary>
			/// Interface platforms
			/// </summary>
			Platform,

			/// <summary>
			/// Host platform
			/// </summary>
			Host,

			/// <summary>
			/// Duration platform
			/// </summary>
			Duration,

			/// <summary>
			/// Sample count platform
			/// </summary>
			SampleCount
		}

		private readonly TriggerPlatformType type;
		private readonly IPlatform? platform;
		private InterfaceCollectionWrapper<TriggerWrapper, ITrigger, object>? children;
		private readonly string displayName = string.Empty;

		/// <summary>
		/// Initializes a new instance of the <see cref="TriggerPlatformWrapper"/> class.
		/// </summary>
		/// <param name="displayName">Name of the display.</param>
		/// <param name="type">The type.</param>
		public TriggerPlatformWrapper(string displayName, TriggerPlatformType type)
		{
			this.displayName = displayName;
			this.type = type;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TriggerPlatformWrapper"/> class.
		/// </summary>
		/// <param name="platform">The platform instance.</param>
		public TriggerPlatformWrapper(IPlatform platform)
		{
			this.platform = platform;
			type = TriggerPlatformType.Platform;
			// Platform renames are forwarded through OnPlatformPropertyChanged, because
			// DisplayName reads the name from the platform rather than storing a copy.
			this.platform.RegisterPropertyChanged(OnPlatformPropertyChanged);
		}

		/// <summary>
		/// Gets the name of the display.
		/// </summary>
		/// <value>The name of the display.</value>
		public override string DisplayName
		{
			get
			{
				// The platform is null only for the name-and-type constructor. Its name is then
				// fixed at construction.
				if (platform is null)
				{
					return displayName;
				}

				return platform.DisplayName;
			}
		}

		/// <summary>
		/// Gets the type.
		/// </summary>
		/// <value>The type.</value>
		public TriggerPlatformType Type => type;

		/// <summary>
		/// Gets the image.
		/// </summary>
		/// <value>The image.</value>
		public override BitmapSource Image
		{
			get
			{
				if (TriggerPlatformType.Duration == Type)
				{
					return GetBitmapSourceFromString("PNGDurationTriggers");
				}

				if (TriggerPlatformType.SampleCount == Type)
				{
					return GetBitmapSourceFromString("PNGSampleCountTriggers");
				}

				if (TriggerPlatformType.Host == Type)
				{
					return GetBitmapSourceFromString("PNGHostTriggers");
				}

				// Platform and Unassigned both fall through to the hardware image.
				return GetBitmapSourceFromString("PNGHWTriggers");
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
				// The child collection is built on first access and then reused for every later
				// read.
				children ??= new InterfaceCollectionWrapper<TriggerWrapper, ITrigger, object>(InternalInterface);
				return children;
			}
		}

		private void OnPlatformPropertyChanged(object? sender, PropertyChangedEventArgs args)
		{
			// Only a DisplayName change is re-raised on this wrapper. Changes to any other
			// platform property are ignored. The check relies on the platform using the same
			// property name.
			if (args.PropertyName == nameof(DisplayName))
			{
				RaisePropertyChanged(args.PropertyName);
			}
		}
	}
}
