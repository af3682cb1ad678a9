/*
 * Models one measured platform: it builds its rasters from the raster service's groups, manages
 * triggers and hardware-polling rasters, and keeps a list of data loggers. At construction it
 * subscribes to the sequence controller's start and stop online-calibration events. On those
 * events a top-level platform compares the data logging configuration IDs reported for the RTA and
 * for the platform with its loggers, then downloads, deactivates or activates configurations to
 * bring them into line. Most data logging calls are forwarded to the platform object when it
 * implements IDataLoggingConfiguration, and otherwise return false, null or empty. Dispose undoes
 * the subscriptions made in the constructor and announces the removal of each data logger's raster
 * service.
 */
namespace torneTec.MeasurementConfiguration.Manager
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Linq;
  using torneTec.Common;
  using torneTec.Common.Automation;
  using torneTec.Common.DataTypes;
  using torneTec.Common.ExtensibleContextMenus;
  using torneTec.Common.MeasurementConfiguration;
  using torneTec.Common.MessageHandler;
  using torneTec.Common.PlatformServices;
  using torneTec.Common.Types.Utilities;
  using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
  using torneTec.Common.VariableFramework.VariableDescriptionModel;
  using torneTec.ControlDesk.DataLogging;
  using torneTec.ControlDeskSequenceController.Enums;
  using torneTec.ControlDeskSequenceController.Interfaces;
  using torneTec.ControlDeskSequenceController.Interfaces.EventArgs;
  using torneTec.InterfaceDefinitions.PlatformManagement;
  using torneTec.LegacyRasterService.Events;
  using torneTec.MeasurementConfiguration.Helpers;
  using torneTec.MeasurementConfiguration.Manager.DataLogging;
  using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
  using torneTec.MeasurementConfiguration.Messages;
  using torneTec.MeasurementConfiguration.Properties;
  using Microsoft.Extensions.DependencyInjection;
  using Action = System.Action;

  /// <summary>
  /// Represents a measured platform in a measurement configuration.
  /// </summary>
  internal class Platform : RasterContainer, IPropertyProvider, IDataLoggersContainer, IPlatform, IDropSupport, IContextMenuCreator, IDisposingProvider, IDataLoggingConfiguration, ICSCClientIdentity
  {
    /// <summary>
    /// Holds both the regular loggers and, at index 0, the single unknown logger created for a
    /// configuration found only on the platform.
    /// </summary>
    private readonly ObservableCollection<IDataLogger> dataLoggers;
    private readonly IPlatformNameProvider platformNameProvider;
    /// <summary>
    /// Platform triggers owned by this platform; they are cleared and disposed in Dispose.
    /// </summary>
    private PlatformTriggers triggers;
    private RasterCapabilities rasterCapabilities;
    /// <summary>
    /// The logger standing for a configuration that exists on the platform but matches no known
    /// logger; null when there is none.
    /// </summary>
    private DataLogger unknownDataLogger;

    private IPlatformObject platformObject;

    /// <summary>
    /// Occurs when the instance is being disposed.
    /// </summary>
    public event EventHandler Disposing;

    /// <summary>
    /// Sequences whose events drive the data logging checks; the handlers attached in the
    /// constructor are detached in Dispose.
    /// </summary>
    private ICSCSequenceEventsStartLocalOnlineCalibration seqStartOnline;
    private ICSCSequenceEventsStopLocalOnlineCalibration seqStopOnline;

    /// <summary>
    /// Gets a reference to an <see cref="IRasters"/> instance for access to calculated rasters.
    /// </summary>
    [Browsable(false)]
    public IRasters CalculatedRasters => null;

    /// <summary>
    /// Gets or sets the <see cref="PlatformTriggers"/> instance containing the platform triggers of this platform.
    /// </summary>
    [Browsable(false)]
    public PlatformTriggers Triggers
    {
      get
      {
        // Used by EnsureStartTrigger as the source of new unique platform triggers when domain
        // triggers are not available.
        return this.triggers;
      }

      set
      {
        this.triggers = value;
      }
    }

    /// <summary>
    /// Gets or sets the platforms instance to which this platform instance belongs.
    /// </summary>
    [Browsable(false)]
    public Platforms Parent { get; set; }

    /// <summary>
    /// Gets or sets the platform object instance representing this platform.
    /// </summary>
    /// <value>
    /// If it is a measurement configuration item, the <see cref="Platform"/> instance, otherwise an
    /// <see cref="IPlatformObject"/> instance received from the variable database.
    /// </value>
    [Browsable(false)]
    public IPlatformObject PlatformObject
    {
      get
      {
        return this.platformObject;
      }

      set
      {
        this.platformObject = value;
      }
    }

    /// <summary>
    /// Gets or sets a reference to the parent platform.
    /// </summary>
    [Browsable(false)]
    internal MpPlatform ParentPlatform { get; set; }

    /// <summary>
    /// Gets or sets the file name of the variable description of the platform. Loaded when measurement configuration is opened.
    /// </summary>
    /// <value>
    /// File name of the variable description of the platform.
    /// </value>
    [Browsable(false)]
    internal string VariableDescriptionFileName { get; set; }

    /// <summary>
    /// Gets an enumeration of the platform ids. The activities of the platform instance affect the ids.
    /// </summary>
    /// <value>
    /// Enumeration of platform ids.
    /// </value>
    [Browsable(false)]
    internal virtual IEnumerable<string> PlatformIds => new string[] { this.Name };

    /// <summary>
    /// Effect computed in OnDragEnter and returned unchanged by OnDragOver and OnDragLeave until
    /// the next enter.
    /// </summary>
    protected DragDropEffects Effect { get; set; }

    /// <summary>
    /// Set at each online calibration start to whether the system supports data logging, and
    /// checked again when calibration stops.
    /// </summary>
    protected bool SystemSupportsDataLogger { get; set; }

    /// <summary>
    /// Gets the actual property provider object if the instance itself does not provide
    /// properties.
    /// </summary>
    [Browsable(false)]
    public virtual object PropertyObject => this;

    /// <summary>
    /// Sets up the platform as the root of its own raster tree, looks up the platform display name,
    /// and subscribes to the online calibration sequences; the sequence controller and both
    /// sequences are used without a null check.
    /// </summary>
    public Platform(string name, Platforms parent, RasterCapabilities rasterCapabilities, IRasterService rasterService, IAddRemoveRaster additionalRasterProvider) :
      base(name, rasterService, additionalRasterProvider)
    {
      // Connect with root.
      this.Platform = this;

      this.rasterCapabilities = rasterCapabilities;

      this.dataLoggers = new ObservableCollection<IDataLogger>();

      this.triggers = new PlatformTriggers(this);

      this.DisplayName = name;
      this.Parent = parent;
      this.SystemSupportsDataLogger = false;

      // The rename provider is optional: without it the display name stays the raw name passed in.
      this.platformNameProvider = ServiceAccess.GetService<IPlatformNameProvider>();
      if (this.platformNameProvider is not null)
      {
        this.platformNameProvider.PlatformRenamed += this.OnPlatformRenamed;
        this.UpdateDisplayName();
      }

      ISequenceController seqCtrl = torneTec.Common.Types.Utilities.ServiceAccess.GetService<ISequenceController>();
      this.seqStartOnline = seqCtrl.GetSequence(SequenceTypes.StartLocalOnlineCalibration) as ICSCSequenceEventsStartLocalOnlineCalibration;
      this.seqStopOnline = seqCtrl.GetSequence(SequenceTypes.StopLocalOnlineCalibration) as ICSCSequenceEventsStopLocalOnlineCalibration;

      this.seqStartOnline.FinalizeLocalOnlineCalibrationStart += this.OnFinalizeLocalOnlineCalibrationStart;
      this.seqStopOnline.AnnounceLocalOnlineCalibrationStopped += this.OnAnnounceLocalOnlineCalibrationStopped;
    }

    /// <summary>
    /// Identifies the client to the sequence framework as "MeasurementConfiguration", not by the
    /// platform name.
    /// </summary>
    string ICSCClientIdentity.Name => nameof(MeasurementConfiguration);

    protected void DisplayActivateMessage(bool success)
    {
      // Nothing is shown on success; on failure the message is displayed only if SubmitMessage
      // returned one.
      if (!success)
      {
        // Display warning if datalogger activation failed
        var activateFailed = new DataLoggerActivateFailed(this.DisplayName);
        IMessage resultMsg = MessageHandlerAccess.MessageHandler.SubmitMessage(activateFailed, null, null);
        if (resultMsg is not null)
        {
          MessageHandlerAccess.MessageHandler.DisplayMessages(resultMsg, null, Resources.stringDisplayModuleName);
        }
      }
    }

    /// <summary>
    /// Runs when local online calibration is being started. It syncs the data logging configuration
    /// between RTA and platform, then records whether logging is supported so the stop handler
    /// knows whether to act.
    /// </summary>
    private void OnFinalizeLocalOnlineCalibrationStart(ICSCContext context)
    {
      // Only top-level platforms handle this; a platform with a parent platform leaves the work to
      // that parent.
      if (this.ParentPlatform == null)
      {
        bool configurationIsAvailableInRta = false;
        string configurationIdInRta = string.Empty;
        bool configurationIsAvailableOnPlatform = false;
        bool configurationIdinRtaIsKnown = false;
        string configurationIdOnPlatform = string.Empty;

        bool systemSupportsDataLogging;
        bool systemIsReady;
        bool systemTypeSupportsDataLogging;
        this.CheckIfDataLoggingIsSupported(out systemTypeSupportsDataLogging, out systemIsReady, out systemSupportsDataLogging);

        if (systemSupportsDataLogging)
        {
          // By position, the third out argument receives whether a configuration exists on the
          // platform and the fifth whether any logger matched; the local variable names do not
          // follow that order.
          this.CheckDataLoggerIdentifier(out configurationIsAvailableInRta, out configurationIdInRta, out configurationIdinRtaIsKnown, out configurationIdOnPlatform, out configurationIsAvailableOnPlatform);

          // A configuration is in the RTA but none is reported on the platform: it is downloaded,
          // and the identifiers are checked again to refresh the logger states.
          if (configurationIsAvailableInRta && !configurationIdinRtaIsKnown)
          {
            this.DownloadDataLoggerConfigurationFromRta(configurationIdInRta);
            this.CheckDataLoggerIdentifier();
          }
          else if (configurationIsAvailableInRta && configurationIdinRtaIsKnown && configurationIdInRta != configurationIdOnPlatform)
          {
            // Switch Data Logger Configuration
            bool inRTA = true;
            bool onPlatform = false;
            this.DeactivateDataLogger(inRTA, onPlatform);

            string configurationIdInRta_tmp;
            // Re-reads the states after deactivation; the new RTA ID is discarded so the earlier
            // value stays in configurationIdInRta.
            this.CheckDataLoggerIdentifier(out configurationIsAvailableInRta, out configurationIdInRta_tmp, out configurationIdinRtaIsKnown, out configurationIdOnPlatform, out configurationIsAvailableOnPlatform);
          }

          // By the out mapping above, logging is activated when a logger matched, nothing is left
          // in the RTA and a configuration exists on the platform; for example, after the
          // deactivation branch with a matching logger this starts the platform configuration.
          bool startLogging = configurationIsAvailableOnPlatform && !configurationIsAvailableInRta && configurationIdinRtaIsKnown;
          if (startLogging)
          {
            this.ActivateDataLoggerInRta(configurationIdOnPlatform);
          }
        }

        this.SystemSupportsDataLogger = systemSupportsDataLogging;
      }
    }

    /// <summary>
    /// Activates every logger whose unique identifier equals the first 36 characters of the
    /// configuration ID, without showing a message; the ID must be at least 36 characters long or
    /// Substring throws.
    /// </summary>
    internal void ActivateDataLoggerInRta(string id)
    {
      foreach (DataLogger dl in this.dataLoggers)
      {
        if (id.Substring(0, 36) == dl.UniqueIdentifier)
        {
          bool showMsg = false;
          dl.Activate(showMsg);
        }
      }
    }

    /// <summary>
    /// Overload for callers that only need the refresh side effects and the boolean result.
    /// </summary>
    internal bool CheckDataLoggerIdentifier()
    {
      return this.CheckDataLoggerIdentifier(out _, out _, out _, out _, out _);
    }

    /// <summary>
    /// Refreshes every logger's loaded state from the IDs in the RTA and on the platform, and keeps
    /// the unknown logger in step. Returns true when some logger is in the experiment or a
    /// configuration exists only on the platform.
    /// </summary>
    internal bool CheckDataLoggerIdentifier(out bool configurationInRtaAvailable, out string configurationIdInRta, out bool configurationOnPlatformAvailable, out string configurationIdOnPlatform, out bool dataLoggerIsInExperiment)
    {
      configurationInRtaAvailable = false;
      configurationOnPlatformAvailable = false;
      configurationIdInRta = string.Empty;
      configurationIdOnPlatform = string.Empty;
      dataLoggerIsInExperiment = false;
      bool configurationOnlyOnPlatform;

      (configurationInRtaAvailable, configurationIdInRta) = this.GetConfigurationIDinRTA();
      (configurationOnPlatformAvailable, configurationIdOnPlatform) = this.GetConfigurationIDonPlatform();

      // Check if data loggers exist in RTA.
      foreach (DataLogger dl in this.dataLoggers)
      {
        // The loop also visits the unknown logger, since it sits in the same collection, so its
        // result counts toward dataLoggerIsInExperiment.
        var isInExperiment = dl.UpdateLoadedState(configurationOnPlatformAvailable, configurationIdOnPlatform, configurationInRtaAvailable, configurationIdInRta);
        dataLoggerIsInExperiment = dataLoggerIsInExperiment || isInExperiment;
      }

      // True when the platform holds a configuration that no logger claimed, which is the case an
      // unknown logger represents.
      configurationOnlyOnPlatform = (!dataLoggerIsInExperiment && configurationOnPlatformAvailable);

      if (this.unknownDataLogger is not null)
      {
        bool removeUnknownDataLogger = true;
        // The unknown logger is kept only while the configuration is still only on the platform
        // and the logger still matches it; otherwise it is removed.
        if (configurationOnlyOnPlatform)
        {
          removeUnknownDataLogger = !this.unknownDataLogger.UpdateLoadedState(configurationOnPlatformAvailable, configurationIdOnPlatform, configurationInRtaAvailable, configurationIdInRta);
        }

        if (removeUnknownDataLogger)
        {
          this.RemoveUnknownDataLogger();
        }
      }

      // Check if data loggers exist on platform but not in rta.
      if (this.unknownDataLogger == null && configurationOnlyOnPlatform)
      {
        // Add an unknown data logger
        this.AddUnknownDataLogger(configurationIdOnPlatform);
      }

      return dataLoggerIsInExperiment || configurationOnlyOnPlatform;
    }

    /// <summary>
    /// When calibration stops, the unknown logger is dropped and the states are rechecked; this is
    /// skipped when the platform has a parent or the last start found no logging support.
    /// </summary>
    private void OnAnnounceLocalOnlineCalibrationStopped(ICSCContext context)
    {
      if (this.ParentPlatform == null && this.SystemSupportsDataLogger)
      {
        this.RemoveUnknownDataLogger();

        // Check if data loggers exist in RTA.
        this.CheckDataLoggerIdentifier();
      }
    }

    /// <summary>
    /// Checks whether the given variable belongs to this platform.
    /// </summary>
    /// <param name="variable">The variable which should be checked.</param>
    /// <returns><see langword="true"/> if the variable may be added, otherwise <see langword="false"/>.</returns>
    public override bool AcceptsVariable(IVariable variable)
    {
      // A variable belongs here when the signal list maps it to a platform with this platform's
      // internal name, not its display name.
      var name = MeasurementSignalList.Instance.GetPlatformName(variable);
      return name == this.Name;
    }

    /// <summary>
    /// Creates one raster per raster-service group in RasterGroupComparer order, which sets the
    /// order of the rasters in the collection; this blocks on the Groups task's Result.
    /// </summary>
    public void AddRasters()
    {
      var groupsInfo = this.RasterService.Groups.Result
        .OrderBy(group => group, new RasterGroupComparer());

      foreach (var groupInfo in groupsInfo)
      {
        // A group without a cycle time is passed on with -1.0.
        var cycleTime = groupInfo.CycleTime ?? -1.0;
        var rasterType = AcquisitionTypesMapping[groupInfo.AcquisitionType];
        var triggerCapabilities = groupInfo.TriggerCapabilities;
        this.AddRaster(groupInfo.Name, cycleTime, triggerCapabilities, rasterType);
      }
    }

    /// <summary>
    /// Adds a triggered raster to the raster container.
    /// </summary>
    /// <param name="name">Name of the raster.</param>
    /// <param name="baseRaster">The base rate from which the new raster should be derived.</param>
    /// <returns>A reference to the new <see cref="IRaster"/> instance.</returns>
    public override IAdditionalRaster AddAdditionalRasterInternal(string name, ITriggeredRaster baseRaster)
    {
      // The name is made unique for the base raster and registered before the base class creates
      // the raster, so the registered name and the raster name match.
      name = this.CreateUniqueAdditionalRasterName(name, baseRaster);
      this.RegisterAdditionalRaster(name, baseRaster.Name);

      return base.AddAdditionalRasterInternal(name, baseRaster);
    }

    private void OnPlatformRenamed(string id, string oldDisplayName, string newDisplayName)
    {
      // The provider raises renames for all platforms; only events with this platform's internal
      // name are handled.
      if (id == this.Name)
      {
        this.UpdateDisplayName();
      }
    }

    private void UpdateDisplayName()
    {
      var name = this.platformNameProvider.GetPlatformDisplayName(this.Name);
      // An empty or null name from the provider leaves the current display name as it is; on a
      // change the parent's tooltips are refreshed.
      if (!string.IsNullOrEmpty(name))
      {
        this.DisplayName = name;
        this.ParentPlatform?.UpdateToolTips();
      }
    }

    /// <summary>
    /// Inserts the hardware-polling raster with the given name into the visible rasters. Returns
    /// null when no such hardware-polling raster exists or when a raster of another type already
    /// has that name.
    /// </summary>
    public virtual IRaster InsertHardwarePollingRaster(string rasterName)
    {
      IRasterInternal result = null;
      var hwpRasterInternal = this.HardwarePollingRasters.AsEnumerable<IRasterInternal>();

      if (hwpRasterInternal.Any(r => r.Name == rasterName))
      {
        // A name clash with a raster of another type blocks the insert: under automation it throws
        // with the message text, otherwise the message is shown and null is returned.
        if (this.Rasters.OfType<IRaster>().Any(r => r.Name == rasterName && r.Type != RasterTypes.HardwarePolling))
        {
          var msg = new CannotEnableHWPRaster(rasterName);
          var resultMsg = MessageHandlerAccess.MessageHandler.SubmitMessage(msg);
          if (AutomationFlag.IsAutomated)
          {
            throw new ArgumentOutOfRangeException(resultMsg.GetMessageText());
          }
          else
          {
            MessageHandlerAccess.MessageHandler.DisplayMessages(resultMsg, null, Resources.stringDisplayModuleName);
          }
        }
        else
        {
          result = hwpRasterInternal.First(r => r.Name == rasterName);
          this.InsertHardwarePollingRaster(result);
        }
      }

      return result;
    }

    public void InsertHardwarePollingRaster(IRasterInternal hwpRaster)
    {
      // Computes the insertion index as the number of rasters minus those of the same type whose
      // period is not shorter. For example, with same-type periods 0.01, 0.1 and 1.0, inserting
      // 0.1 gives 3 - 2 = 1.
      int count = 0;
      foreach (var raster in this.Rasters)
      {
        count++;
        if (hwpRaster.SamplingPeriod <= raster.SamplingPeriod && hwpRaster.Type == raster.Type)
        {
          count--;
        }
      }

      // Already present rasters are not inserted again and do not mark the experiment as modified.
      if (!this.Rasters.Contains(hwpRaster))
      {
        this.Rasters.Insert(count, hwpRaster);

        var maxDispRast = MeasurementSignalList.Instance.GeneralProperties.MaximumNumberOfDisplayedRasters;
        // The raster is shown only while the displayed count is below the configured maximum; it
        // is still added to Rasters either way.
        if (DisplayedRasters.Count() < maxDispRast)
        {
          this.DisplayedRastersCollection.Add(hwpRaster);
        }

        ProjectExperiment.Instance.SetExperimentModified();
      }
    }

    /// <summary>
    /// Picks the hardware-polling raster with the shortest period of at least 0.1, or else the one
    /// with the longest period, and inserts it. For periods 0.01, 0.05, 0.5 and 1.0 it picks 0.5;
    /// for 0.01 and 0.05 it picks 0.05. Returns null when there are no hardware-polling rasters.
    /// </summary>
    public IRaster InsertDefaultHardwarePollingRaster()
    {
      IRaster hwPollingRaster = null;
      var hwpRasters = this.HardwarePollingRasters;

      if (hwpRasters.Any<IRasterInternal>())
      {
        IRaster raster = hwpRasters.OrderBy((IRasterInternal r) => r.SamplingPeriod).FirstOrDefault(r => r.SamplingPeriod >= 0.1);
        if (raster is null)
        {
          raster = hwpRasters.OrderByDescending((IRasterInternal r) => r.SamplingPeriod).First();
        }

        hwPollingRaster = raster;
        // The chosen raster goes through an as-cast to Raster before insertion.
        this.InsertHardwarePollingRaster(hwPollingRaster as Raster);
      }

      return hwPollingRaster;
    }

    #region IPlatform Members

    [Browsable(false)]
    public virtual IPlatformTriggers AvailableTriggers => this.triggers;

    /// <summary>
    /// Gets the data loggers of this platform.
    /// </summary>
    [Browsable(false)]
    public ObservableCollection<IDataLogger> DataLoggers => this.dataLoggers;

    /// <summary>
    /// Explicit implementation so IPlatform consumers see the base class's raster collection as
    /// IRasters.
    /// </summary>
    IRasters IPlatform.Rasters => this.Rasters;

    /// <summary>
    /// Gets the raster capabilities.
    /// </summary>
    [Browsable(false)]
    public virtual RasterCapabilities RasterCapabilities => this.rasterCapabilities;

    #endregion

    #region IDropSupport Members

    public virtual DragDropEffects OnDragEnter(object sender, object args)
    {
      // Reset first so that any rejected drag reports None.
      this.Effect = DragDropEffects.None;

      // Drops are accepted only in full or bus-navigator standalone mode.
      if (ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive())
      {
        var signals = MeasurementSignalList.GetDraggedVariables(args);
        var variables = signals.Select(si => si.VariableIdentifier);
        // At least one dragged variable must be measurable and every one must belong to this
        // platform.
        if (variables.Any(MeasurementSignalList.CanBeMeasured)
            && variables.All(this.AcceptsVariable))
        {
          this.Effect = DragDropEffects.Move;
        }
      }

      return this.Effect;
    }

    public virtual DragDropEffects OnDragOver(object sender, object args)
    {
      return this.Effect;
    }

    public virtual DragDropEffects OnDragLeave(object sender, object args)
    {
      return this.Effect;
    }

    public virtual void OnDrop(object sender, object args)
    {
      // Insertion is left to the signal list, which reads the variables from the drag arguments;
      // the two empty strings are passed as they stand.
      MeasurementSignalList.Instance.InsertDraggedVariables(args, string.Empty, string.Empty);
    }

    #endregion

    #region IContextMenuCreator Members

    /// <summary>
    /// Creates the context menu for this platform.
    /// </summary>
    /// <param name="items">Signal list context menu items to add options for this platform to.</param>
    public void CreateContextMenu(IExtensibleMenuItems items)
    {
      ContextMenus.PlatformContextMenu.Create(items, this);
    }

    #endregion

    /// <summary>
    /// Removes the item and performs cleanup work.
    /// </summary>
    public override void Dispose()
    {
      // Removal events for each logger's raster service are sent before the base class tears the
      // rasters down.
      foreach (IDataLogger dataLogger in this.DataLoggers)
      {
        SendRasterServiceRemovedEvent(dataLogger.Name);
      }

      base.Dispose();

      // Subscribers are told after base disposal, while the triggers and event subscriptions are
      // still in place.
      if (this.Disposing is not null)
      {
        this.Disposing(this, new EventArgs());
      }

      if (this.platformNameProvider is not null)
      {
        this.platformNameProvider.PlatformRenamed -= this.OnPlatformRenamed;
      }

      this.platformObject = null;

      this.triggers.Clear();
      this.triggers.Dispose();

      // Detaches the handlers attached in the constructor, so the sequence controller no longer
      // calls into this disposed platform.
      this.seqStartOnline.FinalizeLocalOnlineCalibrationStart -= this.OnFinalizeLocalOnlineCalibrationStart;
      this.seqStopOnline.AnnounceLocalOnlineCalibrationStopped -= this.OnAnnounceLocalOnlineCalibrationStopped;
    }

    /// <summary>
    /// Removes all platform triggers and causes all connected rasters to be triggered at regular
    /// intervals.
    /// </summary>
    public void RemoveTriggers()
    {
      foreach (ITriggeredRaster raster in this.Rasters.OfType<ITriggeredRaster>())
      {
        // Domain platform triggers are left in place; other start and stop triggers that are
        // Trigger instances are removed.
        if (!(raster.StartTrigger is IDomainPlatformTrigger))
        {
          (raster.StartTrigger as Trigger)?.Remove();
        }

        if (!(raster.StopTrigger is IDomainPlatformTrigger))
        {
          (raster.StopTrigger as Trigger)?.Remove();
        }
      }
    }

    #region Helper Methods

    /// <summary>
    /// Adds a new raster to collection.
    /// </summary>
    /// <param name="rasterName">Name of the new raster that should be added.</param>
    /// <param name="type">Type of raster to add.</param>
    /// <param name="samplingPeriod">Sampling period in seconds.</param>
    /// <param name="capabilities">DataCapture Raster capabilities.</param>
    /// <returns>A reference to the new <see cref="IRaster"/> instance.</returns>
    public virtual IRaster AddRaster(string rasterName, double samplingPeriod, RasterCapabilities capabilities, RasterTypes type)
    {
      Raster raster = null;

      switch (type)
      {
        case RasterTypes.HardwarePolling:
          {
            // Uses the parent platform's object when there is one, since only a
            // calibration-capable platform object allows hardware-polling rasters.
            var platform = this.ParentPlatform ?? this;
            if (platform.platformObject is IPlatformCalibration)
            {
              // Otherwise raster stays null and null is returned, as for any type the switch does
              // not handle.
              raster = this.HardwarePollingRasters.AddRaster(rasterName, this, type, samplingPeriod);
            }

            break;
          }

        case RasterTypes.EventDriven:
          raster = this.Rasters.AddRaster(rasterName, this, type, samplingPeriod);
          break;

        case RasterTypes.PolledSamples:
        {
          if (capabilities == RasterCapabilities.None)
          {
            raster = this.Rasters.AddRaster(rasterName, this, type, samplingPeriod);
          }
          else
          {
            raster = this.Rasters.AddTriggeredRaster(rasterName, this, type, samplingPeriod);

            var triggeredRaster = (TriggeredRaster)raster;
            // Stored trigger settings are loaded first so the defaults below are created only for
            // triggers that are still missing.
            MeasurementSignalList.Instance.Serializer.DeserializeTriggeredRaster(this.Name, triggeredRaster);
            this.EnsureStartTrigger(triggeredRaster);
            if (triggeredRaster.StopTrigger is null)
            {
              // A sample-count raster without a stored stop trigger gets a new unique sample-count
              // trigger.
              triggeredRaster.StopTrigger = ((SampleCountTriggers)MeasurementSignalList.Instance.SampleCountTriggers).AddUniqueSampleCountTrigger();
            }
          }

          break;
        }

        case RasterTypes.PolledDuration:
          if (capabilities == RasterCapabilities.None)
          {
            raster = this.Rasters.AddRaster(rasterName, this, type, samplingPeriod);
          }
          else
          {
            raster = this.Rasters.AddTriggeredRaster(rasterName, this, type, samplingPeriod);
            var triggeredRaster = (TriggeredRaster)raster;
            // Same order as for sample rasters: stored settings first, then a start trigger, then
            // a unique duration stop trigger if none was loaded.
            MeasurementSignalList.Instance.Serializer.DeserializeTriggeredRaster(this.Name, triggeredRaster);


            this.EnsureStartTrigger(triggeredRaster);
            if (triggeredRaster.StopTrigger is null)
            {
              triggeredRaster.StopTrigger = ((DurationTriggers)MeasurementSignalList.Instance.DurationTriggers).AddUniqueDurationTrigger(raster);
            }
          }

          break;
      }

      // Stored raster settings are applied last, after triggers, for every type.
      MeasurementSignalList.Instance.Serializer.DeserializeRaster(this.Name, raster);

      return raster;
    }

    public virtual void Remove()
    {
      // Raster removal is bracketed by the signal list's scope calls; the data loggers are then
      // removed from the signal manager before the platform leaves its parent.
      MeasurementSignalList.BeginVoScope();
      this.RemoveAllRasters();
      MeasurementSignalList.EndVoScope();

      MeasurementSignalList.Instance.SignalManager.RemoveDataLoggers(this);

      this.Parent.Remove(this);
    }

    /// <summary>
    /// Removes all rasters.
    /// </summary>
    protected virtual void RemoveAllRasters()
    {
      // Triggers are removed before the rasters are cleared, so rasters holding them are still
      // reachable.
      this.RemoveTriggers();
      this.Rasters.Clear();
    }

    /// <summary>
    /// Sets the raster capabilities.
    /// </summary>
    /// <param name="capabilities">If <see langword="true"/>, advanced triggering is supported, otherwise not.</param>
    /// <returns><see langword="true"/> if property was applied, otherwise <see langword="false"/>.</returns>
    public virtual bool SetRasterCapabilities(RasterCapabilities capabilities)
    {
      // The new capabilities are stored and PropertyChanged is raised only when the check passes;
      // otherwise the old value stays.
      var passed = this.CheckAdvancedTriggers(capabilities);
      if (passed)
      {
        this.rasterCapabilities = capabilities;
        this.RaisePropertyChanged(nameof(this.RasterCapabilities));
      }

      return passed;
    }

    /// <summary>
    /// If the dynamic raster does not have a start trigger yet, a new start trigger
    /// will be created.
    /// </summary>
    /// <param name="triggeredRaster">The triggered raster.</param>
    private void EnsureStartTrigger(TriggeredRaster triggeredRaster)
    {
      // A start trigger from stored settings is kept; otherwise a domain trigger is used when the
      // feature is available, else a unique platform trigger.
      if (triggeredRaster.StartTrigger is null)
      {
        if (MeasurementSignalList.Instance.DomainAdapter.IsPlatformTriggerFeatureAvailable)
        {
          var domainTriggers = MeasurementSignalList.Instance.DomainAdapter.DomainPlatformTriggers;

          // Add unique start trigger
          domainTriggers.Add(null);
          // Takes the last entry of the domain triggers as the one just added.
          triggeredRaster.StartTrigger = domainTriggers.Last();
        }
        else
        {
          triggeredRaster.StartTrigger = this.triggers.AddUniquePlatformTrigger();
        }
      }
    }

    /// <summary>
    /// Set the raster mode of all triggered rasters to continuous mode.
    /// </summary>
    public void SetContinuous()
    {
      foreach (ITriggeredRasterInternal rast in this.Rasters.OfType<ITriggeredRasterInternal>())
      {
        rast.EnableContinuousMode();
      }
    }

    /// <summary>
    /// Set the raster mode of all triggered rasters to triggered mode.
    /// </summary>
    public void SetTriggered()
    {
      foreach (ITriggeredRasterInternal rast in this.Rasters.OfType<ITriggeredRasterInternal>())
      {
        rast.EnableTriggeredMode();
      }
    }

    /// <summary>
    /// Checks if the specified <see cref="RasterCapabilities"/> are adequate for the current raster configuration.
    /// </summary>
    protected bool CheckAdvancedTriggers(RasterCapabilities capabilitiesToCheck)
    {
      // Switching to Advanced always passes; for other values, triggers with non-simple conditions
      // must be resolved first.
      bool passed = true;

      var capsNew = (capabilitiesToCheck == RasterCapabilities.Advanced);
      if (!capsNew)
      {
        // Triggers with a non-empty condition that does not use the simple form need advanced
        // capabilities.
        var platformTriggersWithAAC = this.AvailableTriggers
          .Where(tr => !string.IsNullOrEmpty(tr.Condition) && !tr.UsesSimpleCondition)
          .ToArray();

        if (platformTriggersWithAAC.Any())
        {
          var msg = new AdvancedTriggerConditionsFound(this.DisplayName);
          var resultMsg = MessageHandlerAccess.MessageHandler.SubmitMessage(msg);
          // Each affected trigger is attached as a child message under the summary so the user
          // sees every conflict in one dialog.
          foreach (IPlatformTrigger tr in platformTriggersWithAAC)
          {
            var infoMsg = new TriggerUsesAdvancedConditions(tr.Name, tr.Condition);
            MessageHandlerAccess.MessageHandler.SubmitMessage(infoMsg, resultMsg, null);
          }

          // On OK the conflicting conditions are cleared and those triggers disabled; any other
          // answer fails the check and leaves the triggers unchanged.
          if (MessageHandlerAccess.MessageHandler.DisplayMessages(resultMsg, resultMsg, Resources.stringDisplayModuleName) == DialogResultCode.OK)
          {
            foreach (IPlatformTrigger tr in platformTriggersWithAAC)
            {
              tr.Condition = string.Empty;
              tr.Enabled = false;
            }
          }
          else
          {
            passed = false;
          }
        }
      }

      return passed;
    }

    /// <summary>
    /// Gets a flag whether the rasters are all in continuous mode.
    /// </summary>
    /// <value>True if the raster mode is Continuous, Triggered otherwise.</value>
    [Browsable(false)]
    public bool IsContinuous
    {
      get
      {
        // A platform with no triggered rasters reports false, not continuous.
        var triggeredRasters = this.Rasters.OfType<ITriggeredRasterInternal>();
        if (triggeredRasters.Any())
        {
          return triggeredRasters.All(r => r.IsContinuous);
        }
        else
        {
          return false;
        }
      }
    }

    #endregion

    #region DataLogger handling

    /// <summary>
    /// Creates a DataLogger with a rasterservice of injectable raster
    /// </summary>
    /// <returns>The new data logger.</returns>
    public virtual IDataLogger AddDataLogger()
    {
      // A new GUID string serves as the logger's name.
      return this.AddDataLogger(Guid.NewGuid().ToString());
    }

    public IDataLogger AddDataLogger(string name)
    {
      (var rasterService, var additionalRasterProvider) = this.RasterService.WithReplacedAdditionalRasterProvider();

      var dataLogger = new DataLogger(this, name, rasterService, additionalRasterProvider);
      dataLogger.GenerateDisplayName();
      dataLogger.AddRasters();
      this.DataLoggers.Add(dataLogger);

      // Listeners are notified only after the logger is fully set up and in the collection.
      SendRasterServiceCreatedEvent(name, rasterService);

      return dataLogger;
    }

    /// <summary>
    /// Builds a placeholder logger from a platform configuration ID whose first 36 characters are
    /// the unique identifier and whose remainder is the display name, for example a GUID followed
    /// by "Logger A". An ID of 36 characters or fewer creates nothing and sets the field to null.
    /// </summary>
    private IDataLogger AddUnknownDataLogger(string id)
    {
      DataLogger unknownDataLogger = null;

      if (id.Length > 36)
      {
        string uniqueId = id.Substring(0, 36);
        string displayName = id.Substring(36);

        (var rasterService, var additionalRasterProvider) = this.RasterService.WithReplacedAdditionalRasterProvider();

        unknownDataLogger = new DataLogger(this, string.Empty, rasterService, additionalRasterProvider);
        // If the name from the ID is unavailable, a generated unused name in the form "<name>
        // (#i)" is used instead.
        unknownDataLogger.DisplayName = unknownDataLogger.CheckDisplayName(displayName) ? displayName : unknownDataLogger.GenerateUnusedName(i => $"{displayName} (#{i})");
        unknownDataLogger.UniqueIdentifier = uniqueId;
        unknownDataLogger.IsUnknown = true;

        // Marks the logger as loaded on the platform with this ID and not in the RTA.
        unknownDataLogger.UpdateLoadedState(true, id, false, string.Empty);
        // Placed first in the list, ahead of the regular loggers.
        this.DataLoggers.Insert(0, unknownDataLogger);
      }

      this.unknownDataLogger = unknownDataLogger;
      return unknownDataLogger;
    }

    private void RemoveUnknownDataLogger()
    {
      if (this.unknownDataLogger is not null)
      {
        // Goes through RemoveDataLogger so the signal manager and event listeners are updated too.
        this.RemoveDataLogger(this.unknownDataLogger);
        this.unknownDataLogger = null;
      }
    }

    internal void RemoveDataLogger(DataLogger dataLogger)
    {
      // The logger is removed from the signal manager, then from the collection, and only then is
      // the removal event sent.
      MeasurementSignalList.Instance.SignalManager.RemoveDataLogger(dataLogger);
      this.DataLoggers.Remove(dataLogger);
      SendRasterServiceRemovedEvent(dataLogger.Name);
    }

    /// <summary>
    /// Like the data logging methods that follow, this forwards to the platform object and returns
    /// false, null or empty when that object does not implement IDataLoggingConfiguration.
    /// </summary>
    public bool CheckRta()
    {
      bool res = false;
      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        res = dataloggingPlatformObject.CheckRta();
      }

      return res;
    }

    public bool CheckIfDataLoggingIsSupported(out bool systemTypeSupportsDataLogging, out bool systemIsReady, out bool systemSupportsDataLogging)
    {
      // All out values stay false when the platform object cannot do data logging, which makes the
      // start handler skip all syncing.
      bool res = false;
      systemTypeSupportsDataLogging = false;
      systemIsReady = false;
      systemSupportsDataLogging = false;

      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        res = dataloggingPlatformObject.CheckIfDataLoggingIsSupported(out systemTypeSupportsDataLogging, out systemIsReady, out systemSupportsDataLogging);
      }

      return res;
    }

    public IDataLoggerTemplateConfiguration ConfigureDataLogger(IDataLogger dataLogger)
    {
      IDataLoggerTemplateConfiguration res = null;
      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        res = dataloggingPlatformObject.ConfigureDataLogger(dataLogger);
      }

      return res;
    }

    public bool PrepareToActivateDataLogger(string templateFileName)
    {
      bool res = false;
      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        res = dataloggingPlatformObject.PrepareToActivateDataLogger(templateFileName);
      }

      return res;
    }

    public bool FinalizeDataLoggerActivation(string configurationID, bool onPlatform = false)
    {
      bool res = false;
      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        res = dataloggingPlatformObject.FinalizeDataLoggerActivation(configurationID, onPlatform);
      }

      return res;
    }

    public bool DownloadDataLoggerConfigurationFromRta(string configurationID)
    {
      bool res = false;
      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        res = dataloggingPlatformObject.DownloadDataLoggerConfigurationFromRta(configurationID);
      }

      return res;
    }

    public (bool, string) GetConfigurationIDinRTA()
    {
      bool res = false;
      string configurationIdInRta = string.Empty;
      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        (res, configurationIdInRta) = dataloggingPlatformObject.GetConfigurationIDinRTA();
      }

      return (res, configurationIdInRta);
    }

    public (bool, string) GetConfigurationIDonPlatform()
    {
      bool res = false;
      string configurationIdonPlatform = string.Empty;
      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        (res, configurationIdonPlatform) = dataloggingPlatformObject.GetConfigurationIDonPlatform();
      }

      return (res, configurationIdonPlatform);
    }

    public bool StartAllDataLoggers()
    {
      var dataloggingPlatformObject = this.platformObject as IDataLoggingConfiguration;
      bool res = false;

      if (dataloggingPlatformObject is not null)
      {
        res = dataloggingPlatformObject.StartAllDataLoggers();
      }

      return res;
    }

    public bool StopAllDataLoggers()
    {
      var dataloggingPlatformObject = this.platformObject as IDataLoggingConfiguration;
      bool res = false;

      if (dataloggingPlatformObject is not null)
      {
        res = dataloggingPlatformObject.StopAllDataLoggers();
      }

      return res;
    }

    /// <summary>
    /// Both flags default to true; the start handler passes inRTA true and onPlatform false to keep
    /// the platform copy.
    /// </summary>
    public bool DeactivateDataLogger(bool inRTA = true, bool onPlatform = true)
    {
      bool res = false;
      if (this.platformObject is IDataLoggingConfiguration dataloggingPlatformObject)
      {
        res = dataloggingPlatformObject.DeactivateDataLogger(inRTA, onPlatform);
      }

      return res;
    }

    private static void SendRasterServiceCreatedEvent(string dataLoggerName, IRasterService rasterService)
    {
      var rasterServiceCreated = new RasterServiceCreatedEvent(dataLoggerName, rasterService);
      // The event sender is resolved through the service provider each time; GetRequiredService
      // throws if no sender is registered.
      ServiceAccess.GetService<IServiceProvider>().GetRequiredService<torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events.IApplicationEventSender>().Send(rasterServiceCreated);
    }

    private static void SendRasterServiceRemovedEvent(string dataLoggerName)
    {
      var rasterRemoved = new RasterServiceRemovedEvent(dataLoggerName);
      // Sent both from Dispose and from RemoveDataLogger, keyed by the logger name that was used
      // when the service was created.
      ServiceAccess.GetService<IServiceProvider>().GetRequiredService<torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events.IApplicationEventSender>().Send(rasterRemoved);
    }

    #endregion
  }
}
