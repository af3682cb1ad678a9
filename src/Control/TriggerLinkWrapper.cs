using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.Types.ExtensionMethods.ImagingExtension;
using torneTec.Common.Types.Utilities;
using torneTec.MeasurementConfiguration.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using IRasterInternal = global::torneTec.MeasurementConfiguration.Manager.InternalInterfaces.IRasterInternal;

namespace torneTec.MeasurementConfiguration.Control
{
	/// <summary>
	/// The start or stop link of a raster in the tree. InternalInterface is the linked trigger and
	/// is null when nothing is linked.
	/// </summary>
	internal class TriggerLinkWrapper : TreeItemWrapperBase<ITrigger>
	{
		public enum TriggerLinkType
		{
			Start,
			Stop
		}

		/// <summary>
		/// The effect is computed once in OnDragEnter so that OnDragOver can repeat it without
		/// evaluating again.
		/// </summary>
		private DragDropEffects effects;

		public TriggerLinkWrapper(TriggerLinksWrapper parent)
		{
			ParentCollection = parent;
		}

		public TriggerLinkType Type { get; set; }

		public TriggerLinksWrapper ParentCollection { get; set; }

		public override string DisplayName
		{
			get
			{
				if (InternalInterface == null)
				{
					return Properties.Resources.stringNone;
				}
				return InternalInterface.Name;
			}
		}

		public override BitmapSource Image
		{
			get
			{
				return InternalInterface switch
				{
					IPlatformTrigger or IDomainRasterTrigger => GetBitmapSourceFromString("PNGHWTrigger"), 
					IDurationTrigger => GetBitmapSourceFromString("PNGDurationTrigger"), 
					ISampleCountTrigger => GetBitmapSourceFromString("PNGSampleCountTrigger"), 
					_ => GetBitmapSourceFromString("PNGHostTrigger"), 
				};
			}
		}

		public override BitmapSource OverlayImage
		{
			get { return global::torneTec.Common.ManagedResources.Resource.overlay_link_small.CreateBitmapSource(); }
		}

		public override BitmapSource PrecedingImage
		{
			get
			{
				string resource = Type == TriggerLinkType.Start ? "PNGStart" : "PNGStop";
				return GetBitmapSourceFromString(resource);
			}
		}

		public override bool Enabled
		{
			get
			{
				if (InternalInterface != null)
				{
					return InternalInterface.Enabled;
				}

				return true;
			}
		}

		public override DragDropEffects OnDragEnter(object sender, object args)
		{
			effects = DragDropEffects.None;

			// ParentCollection.InternalInterface must be an IRasterInternal here.
			bool isTriggerChangeAllowed = (ParentCollection.InternalInterface as IRasterInternal).RasterContainer.ConfigurationEnabled
				&& ProductModeHelper.IsFullModeActive();

			ITrigger trigger = RetrieveTriggerFormat(args);
			// A dropped trigger takes precedence. Otherwise the drag is handed to the variable
			// mappings of the linked platform trigger.
			if (isTriggerChangeAllowed && trigger != null && IsTriggerAllowed(trigger))
			{
				effects = DragDropEffects.Link;
			}
			else if (InternalInterface is IPlatformTrigger platformTrigger && platformTrigger.VariableMappings is IDropSupport mappingsDropSupport)
			{
				effects = mappingsDropSupport.OnDragEnter(sender, args);
			}

			return effects;
		}

		public override DragDropEffects OnDragOver(object sender, object args)
		{
			return effects;
		}

		public override void OnDrop(object sender, object args)
		{
			ITrigger trigger = RetrieveTriggerFormat(args);
			if (trigger != null)
			{
				SetTrigger(trigger);
			}
			else if (InternalInterface is IPlatformTrigger platformTrigger && platformTrigger.VariableMappings is IDropSupport mappingsDropSupport)
			{
				mappingsDropSupport.OnDrop(sender, args);
			}
		}

		/// <summary>
		/// This method populates an IExtensibleMenuItems implementation passed by caller with all contextmenu options for the start/stop trigger links.
		/// </summary>
		/// <param name="items"> Object where the menu options shall be created in.</param>
		public override void CreateContextMenu(IExtensibleMenuItems items)
		{
			// Trigger choices are offered only under a triggered raster. The properties entries
			// are always added.
			ITriggeredRaster? raster = ParentCollection.InternalInterface as ITriggeredRaster;
			if (raster != null)
			{
				IEnumerable<ITrigger> availableTriggers = raster.Platform.AvailableTriggers.AsEnumerable();
				IEnumerable<ITrigger> durationTriggers = ConfigurationControl.Instance.DurationTriggers.AsEnumerable();
				IEnumerable<ITrigger> sampleCountTriggers = ConfigurationControl.Instance.SampleCountTriggers.AsEnumerable();

				// Select all triggers from availableTrigger, durationTriggers and sampleCountTriggers that are not assigned to another raster 
				// and allowed by trigger type combination with this link
				IEnumerable<ITrigger> selectableTriggers = availableTriggers.
					Concat(durationTriggers).
					Concat(sampleCountTriggers).
					Where(t => GetRasterFromTrigger(t) == null && IsTriggerAllowed(t));

				TriggerLinkContextMenu.Create(items, selectableTriggers, OnTriggerSelected);
			}

			PropertiesContextMenu.Create(items, InternalInterface);
		}

		private void OnTriggerSelected(ITrigger trigger)
		{
			SetTrigger(trigger);
		}

		/// <summary>
		/// This method checks, whether the trigger and its type is allowed for this particular link wrapper.
		/// - a start trigger link is not allowed for duration or sample count triggers
		/// - a stop trigger link is not allowed for raster triggers or if the current raster's platform is no hardware
		/// </summary>
		/// <param name="trigger">The trigger to check.</param>
		/// <returns>True - if start or stop trigger during link creation is allowed, False - otherwise</returns>
		private bool IsTriggerAllowed(ITrigger trigger)
		{
			// Returns false when the parent is not a triggered raster. For a start link, platform
			// triggers are allowed only when the platform lists them, domain triggers always, and
			// all others never. For a stop link, unassigned duration triggers are allowed only on
			// duration rasters, and unassigned sample count triggers on duration or sample count
			// rasters.
			bool allowed = false;
			ITriggeredRaster? raster = ParentCollection.InternalInterface as ITriggeredRaster;
			if (raster != null)
			{
				// Platform triggers are matched by name.
				bool availableTrigger = raster.Platform.AvailableTriggers.Contains(trigger.Name);
				bool unassignedTrigger = GetRasterFromTrigger(trigger) == null;

				switch (Type)
				{
					case TriggerLinkType.Start:
						allowed = trigger switch
						{
							IPlatformTrigger => availableTrigger,
							IDomainPlatformTrigger => true,
							_ => false,
						};
						break;

					case TriggerLinkType.Stop:
						allowed = trigger switch
						{
							IDurationTrigger when unassignedTrigger => raster.Type == global::torneTec.Common.DataTypes.RasterTypes.Duration,
							ISampleCountTrigger when unassignedTrigger => (global::torneTec.Common.DataTypes.RasterTypes.Duration == raster.Type || global::torneTec.Common.DataTypes.RasterTypes.SampleCount == raster.Type),
							IPlatformTrigger => availableTrigger && RasterCapabilities.HardwarePeriodicAndTriggerable == raster.Platform.RasterCapabilities,
							IDomainPlatformTrigger => true,
							_ => false,
						};
						break;

					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			return allowed;
		}

		/// <summary>
		/// Sets the passed trigger as 'Start' or 'Stop' trigger
		/// </summary>
		/// <param name="trigger"></param>
		private void SetTrigger(ITrigger trigger)
		{
			var assignedWithinContext = GetRasterFromTrigger(trigger) as IRasterInternal;
			// Any trigger already linked to a raster counts here, including one linked to this
			// raster. A raster that is not an IRasterInternal counts as unassigned.
			bool unavailablePlatformTrigger = assignedWithinContext != null;

			if ((ParentCollection.InternalInterface is ITriggeredRaster raster))
			{
				if (unavailablePlatformTrigger)
				{
					// Inform when platform trigger is unavailable due to assignment to another raster
					if (trigger is IPlatformTrigger platformTrigger)
					{
						var messageUnavailablePlatformTrigger = new TriggerAlreadyUsed(platformTrigger.Name, platformTrigger.Raster.Name, assignedWithinContext.RasterContainer.DisplayName);
						var message = MessageHandlerAccess.MessageHandler.SubmitMessage(messageUnavailablePlatformTrigger, null, null);
						MessageHandlerAccess.MessageHandler.DisplayMessages(message, null, Properties.Resources.stringDisplayModuleName);
					}
				}

				// Set a platform trigger only if valid else always set a host or a domain trigger
				bool isDomainTrigger = trigger is IDomainPlatformTrigger;
				// Domain triggers are applied even when assigned. An assigned platform, duration
				// or sample count trigger is not applied, and only the platform trigger produces a
				// message.
				if (!unavailablePlatformTrigger || isDomainTrigger)
				{
					SetTrigger(trigger, raster);
				}
			}
		}

		/// <summary>
		/// Triggers that don't match a case are ignored. For a start link these are duration,
		/// sample count and host triggers. For a stop link they are host triggers and platform
		/// triggers on rasters that aren't hardware periodic and triggerable.
		/// </summary>
		private void SetTrigger(ITrigger trigger, ITriggeredRaster raster)
		{
			switch (Type)
			{
				case TriggerLinkType.Start:
					// Domain triggers need to be activated, as they are not part of a collection.
					// So each trigger has to activate or deactivate itself.
					if (!(trigger is IPlatformTrigger))
						if (trigger is IDomainPlatformTrigger domainTrigger)
							domainTrigger.AssignToRaster(raster, global::torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos.RasterTriggerType.StartTrigger);
						else
							return;
					else
					{
						// the raster is not null and the trigger is a RasterTrigger. So set it in idle state
						// with an else if statement would it be skipped.
						if (raster.StartTrigger is IDomainRasterTrigger idleStartTrigger)
							idleStartTrigger.UnassignTrigger();

						raster.StartTrigger = trigger;
					}

					break;

				case TriggerLinkType.Stop:
					switch (trigger)
					{
						case IDurationTrigger durationTrigger:
						case ISampleCountTrigger sampleCountTrigger:
						case IPlatformTrigger platformTrigger when raster.Platform.RasterCapabilities == RasterCapabilities.HardwarePeriodicAndTriggerable:
							if (raster.StopTrigger is IDomainRasterTrigger idleStopTrigger)
								idleStopTrigger.UnassignTrigger();

							raster.StopTrigger = trigger;
							break;

						case IDomainPlatformTrigger domainTrigger:
							domainTrigger.AssignToRaster(raster, global::torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos.RasterTriggerType.StopTrigger);
							break;
					}

					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private ITrigger? RetrieveTriggerFormat(object args)
		{
			ITrigger? trigger = null;

			// check if a serialized trigger is dropped only
			var dataObject = ServiceAccess.GetService<IMeasurementDragDropServices>().GetMeasurementDataObject(args);
			// A drop carrying several triggers yields null and is treated as a non-trigger drop.
			if (dataObject != null)
			{
				// one trigger at a time supported
				if (1 == dataObject.Triggers.Count)
				{
					trigger = dataObject.Triggers.Item(0);
				}
			}

			return trigger;
		}

		/// <summary>
		/// This methods gives the current raster of a passed trigger or returns null if it isn't linked to any raster
		/// </summary>
		/// <param name="trigger">The trigger to check for.</param>
		/// <returns>IRaster - raster instance or null if no raster found</returns>
		private IRaster? GetRasterFromTrigger(ITrigger trigger)
		{
			// Domain and host triggers always yield null and therefore count as unassigned.
			IRaster? raster;

			switch (trigger)
			{
				case IPlatformTrigger platformTrigger:                    // Platform trigger
					raster = platformTrigger.Raster;
					break;
				case IDurationTrigger durationTrigger:                    // Duration trigger
					raster = durationTrigger.Raster;
					break;
				case ISampleCountTrigger sampleCountTrigger:              // Sample count trigger
					raster = sampleCountTrigger.Raster;
					break;
				default:												  // nothing assigned yet -> default/idle states
					raster = null;
					break;
			}

			return raster;
		}
	}
}
