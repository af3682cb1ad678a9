/*
 * Holds the acquisition-level measurement settings and state: the platform collection, the
 * measurement buffer recorder, and two further sets of recorder storage settings, each wrapped by
 * an automation object. The constructor builds these objects, resets them to defaults, and
 * subscribes to sequence-controller events, so that global measurement start, its rollback,
 * measurement stop and experiment close drive the measuring flag and cleanup. StartMeasuring and
 * StopMeasuring only run the matching global sequence. The IsMeasuring flag changes later, when
 * that sequence fires its finalize event into SetMeasurementState. Property setters check ranges,
 * mark the experiment modified and raise change notifications. Dispose releases the buffer
 * recorder and detaches the four sequence handlers.
 */
using torneTec.Common.Automation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.MeasurementConfigurationInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDeskSequenceController;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.Diagnostics;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.Automation;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Manager.Recording;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Manager;

/// <summary>
/// One instance serves as data model, property-grid object, drop target and automation provider for
/// the acquisition node.
/// </summary>
internal class Acquisition : PropertyChangedBase, ICSCClientIdentity, IAcquisitionInternal, IAcquisition, IToolAutomationObjectsProvider, IPropertyProvider, IDragSupport, IDropSupport, IContextMenuCreator, IDisposable
{
    /// <summary>
    /// Owned collection exposed through Platforms and shared by both platform automation wrappers
    /// built in the constructor.
    /// </summary>
    private readonly Platforms platforms;

    private readonly PlatformsAutomation platformsAutomation;

    private readonly DataLoggerPlatformsAutomation dataLoggerPlatformsAutomation;

    private readonly SignalsAutomation signalsAutomation;

    private readonly SaveMeasurementBufferStorageInformationAutomation saveMeasurementBufferAutomation;

    private readonly SaveDisplayedDataStorageInformationAutomation saveDisplayedDataAutomation;

    private readonly SaveFlightRecorderDataStorageInformationAutomation saveFlightRecorderDataAutomation;

    /// <summary>
    /// Standalone settings objects owned here, unlike the buffer settings, which live on
    /// bufferRecorder.StorageInformation. ResetSettings overwrites every field of both.
    /// </summary>
    private readonly RecorderStorageInformationExtended saveDisplayedDataSettings;

    private readonly RecorderStorageInformation saveFlightRecorderDataSettings;

    private readonly ICSCSequenceEventsStartGlobalMeasurement seqStartGlobalMeasurement;

    private readonly ICSCSequenceEventsStopGlobalMeasurement seqStopGlobalMeasurement;

    private readonly ICSCSequenceEventsCloseExperiment seqCloseExperiment;

    /// <summary>
    /// Starts at the same 10 s that ResetSettings writes back.
    /// </summary>
    private double bufferOverflowWarningTime = 10.0;

    /// <summary>
    /// Computed once in OnDragEnter and returned unchanged by OnDragOver and OnDragLeave for the
    /// rest of the drag.
    /// </summary>
    private DragDropEffects effect;

    private bool bufferOverflowWarningEnabled;

    /// <summary>
    /// Created in the constructor and set to null in Dispose, so BufferRecorder and
    /// BufferRecorderSettings return nothing usable after disposal.
    /// </summary>
    private Recorder bufferRecorder;

    /// <summary>
    /// Written only by SetMeasurementState, which runs from the sequence finalize and rollback
    /// events.
    /// </summary>
    private bool isMeasuring;

    string ICSCClientIdentity.Name => "MeasurementConfiguration";

    /// <summary>
    /// Raised at the end of every SetMeasurementState call, even when the flag keeps its previous
    /// value.
    /// </summary>
    internal event EventHandler IsMeasuringChanged;

    public Acquisition()
    {
        platforms = new Platforms();
        platformsAutomation = new PlatformsAutomation(platforms);
        dataLoggerPlatformsAutomation = new DataLoggerPlatformsAutomation(platforms);
        signalsAutomation = new SignalsAutomation(this);
        // Must exist before the next line, which casts its StorageInformation to the extended
        // interface for the automation wrapper. ResetSettings also reads it through
        // BufferRecorder.
        bufferRecorder = new BufferRecorder(this, 0uL);
        saveMeasurementBufferAutomation = new SaveMeasurementBufferStorageInformationAutomation((IRecorderStorageInformationExtended)bufferRecorder.StorageInformation);
        saveDisplayedDataSettings = new RecorderStorageInformationExtended();
        saveDisplayedDataAutomation = new SaveDisplayedDataStorageInformationAutomation(saveDisplayedDataSettings);
        saveFlightRecorderDataSettings = new RecorderStorageInformation();
        saveFlightRecorderDataAutomation = new SaveFlightRecorderDataStorageInformationAutomation(saveFlightRecorderDataSettings);
        // Runs after all three settings objects exist, because it writes into each of them. Its
        // property setters also call SetExperimentModified.
        ResetSettings();
        isMeasuring = false;
        // Each sequence is fetched once and kept in a field, so Dispose can detach exactly the
        // handlers attached here.
        ISequenceController service = ServiceAccess.GetService<ISequenceController>();
        seqCloseExperiment = service.GetSequence(SequenceTypes.CloseExperiment) as ICSCSequenceEventsCloseExperiment;
        seqCloseExperiment.CloseExperiment += OnCloseExperiment;
        seqStartGlobalMeasurement = service.GetSequence(SequenceTypes.StartGlobalMeasurement) as ICSCSequenceEventsStartGlobalMeasurement;
        // A successful start finalize sets the flag to true. The rollback of that step sets it
        // back to false, so an aborted start does not leave IsMeasuring set.
        seqStartGlobalMeasurement.FinalizeGlobalMeasurementStart += SetStartMeasurement;
        seqStartGlobalMeasurement.FinalizeGlobalMeasurementStart_rollback += SetStopMeasurement;
        seqStopGlobalMeasurement = service.GetSequence(SequenceTypes.StopGlobalMeasurement) as ICSCSequenceEventsStopGlobalMeasurement;
        seqStopGlobalMeasurement.FinalizeGlobalMeasurementStop += SetStopMeasurement;
    }

    /// <summary>
    /// On experiment close, clears the host, duration and sample-count triggers and the recorders
    /// held by the shared MeasurementSignalList. It then resets settings through
    /// MeasurementSignalList.Instance.Acquisition rather than through this instance.
    /// </summary>
    private void OnCloseExperiment(ICSCContext ctx)
    {
        ((HostTriggers)MeasurementSignalList.Instance.HostTriggers).Clear();
        ((DurationTriggers)MeasurementSignalList.Instance.DurationTriggers).Clear();
        ((SampleCountTriggers)MeasurementSignalList.Instance.SampleCountTriggers).Clear();
        MeasurementSignalList.Instance.Recorders.Clear();
        MeasurementSignalList.Instance.Acquisition.ResetSettings();
    }

    /// <summary>
    /// Posts and displays a starting message before running the StartGlobalMeasurement sequence.
    /// Returns null when there is no controller or sequence. An unsuccessful result also raises the
    /// shared measurement-start-failed event. The measuring flag is not set here.
    /// </summary>
    public ICSCErrorInfo StartMeasuring()
    {
        IMessage message = MessageHandlerAccess.MessageHandler.SubmitMessage(new StartingMeasurement());
        MessageHandlerAccess.MessageHandler.DisplayMessages(message, null, Resources.stringDisplayModuleName);
        ICSCSequence sequence = ServiceAccess.GetService<ISequenceController>()?.GetSequence(SequenceTypes.StartGlobalMeasurement);
        ICSCErrorInfo iCSCErrorInfo = sequence?.Run(sequence.CreateInitialContext());
        // A null result means the sequence did not run, so no failure event is raised in that
        // case.
        if (iCSCErrorInfo != null && !iCSCErrorInfo.Success)
        {
            MeasurementSignalList.Instance.EventsInvoker?.InvokeMeasurementStartingFailed();
        }
        return iCSCErrorInfo;
    }

    /// <summary>
    /// Mirrors StartMeasuring for the stop sequence, but raises no failure event when the returned
    /// result reports failure.
    /// </summary>
    public ICSCErrorInfo StopMeasuring()
    {
        IMessage message = MessageHandlerAccess.MessageHandler.SubmitMessage(new StoppingMeasurement());
        MessageHandlerAccess.MessageHandler.DisplayMessages(message, null, Resources.stringDisplayModuleName);
        ICSCSequence sequence = ServiceAccess.GetService<ISequenceController>()?.GetSequence(SequenceTypes.StopGlobalMeasurement);
        if (sequence != null)
        {
            return sequence.Run(sequence.CreateInitialContext());
        }
        return null;
    }

    private void SetStartMeasurement(ICSCContext ctx)
    {
        SetMeasurementState(measuring: true);
    }

    private void SetStopMeasurement(ICSCContext ctx)
    {
        SetMeasurementState(measuring: false);
    }

    /// <summary>
    /// Common handler for start, rollback and stop events; the context argument of the callers is
    /// not used.
    /// </summary>
    private void SetMeasurementState(bool measuring)
    {
        // Only platforms whose raster capability is exactly PeriodicAndTriggered are checked for
        // ignored start triggers.
        static bool IsSimpleTriggered(IPlatform p)
        {
            return p.RasterCapabilities == RasterCapabilities.PeriodicAndTriggered;
        }
        // True only when a start trigger exists and is enabled while the stop trigger is missing
        // or disabled. Example: start enabled and stop disabled gives true; both enabled gives
        // false; no start trigger gives false.
        static bool OnlyStartTriggerEnabled(ITriggeredRaster raster)
        {
            if (raster.StartTrigger?.Enabled ?? false)
            {
                return !(raster.StopTrigger?.Enabled ?? false);
            }
            return false;
        }
        isMeasuring = measuring;
        // Change notification goes out before trigger occurrences are cleared and warnings posted.
        RaisePropertyChanged("IsMeasuring");
        // Reads the property just written, so this block runs only on start. Example: a
        // PeriodicAndTriggered platform with one raster whose start trigger alone is enabled
        // yields one StartTriggerIgnored message naming that raster and its platform.
        if (IsMeasuring)
        {
            ClearTriggerOccurrences();
            IQueryable<ITriggeredRaster> source = (from p in (from p in Platforms
                where IsSimpleTriggered(p)
                select p).SelectMany((IPlatform p) => p.Rasters.OfType<ITriggeredRaster>())
                where OnlyStartTriggerEnabled(p)
                select p).AsQueryable();
            foreach (ITriggeredRaster item in source)
            {
                IMessage message = MessageHandlerAccess.MessageHandler.SubmitMessage(new StartTriggerIgnored(item.Name, item.Platform.DisplayName));
                MessageHandlerAccess.MessageHandler.DisplayMessages(message, null, Resources.stringDisplayModuleName);
            }
        }
        // Runs on both start and stop, after any warning messages.
        ConnectionModificationNotifier.Instance.AskToRestart = false;
        IsMeasuringChanged?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Only items of the concrete Platform and Trigger types are touched, because of the OfType
    /// filters. Host triggers are not cleared here, unlike in OnCloseExperiment. Platforms are read
    /// through MeasurementSignalList.Instance.Acquisition.
    /// </summary>
    private void ClearTriggerOccurrences()
    {
        foreach (Platform item in MeasurementSignalList.Instance.Acquisition.Platforms.OfType<Platform>())
        {
            foreach (Trigger item2 in item.AvailableTriggers.OfType<Trigger>())
            {
                item2.ClearTriggerOccurrences();
            }
        }
        foreach (Trigger item3 in MeasurementSignalList.Instance.DurationTriggers.OfType<Trigger>())
        {
            item3.ClearTriggerOccurrences();
        }
        foreach (Trigger item4 in MeasurementSignalList.Instance.SampleCountTriggers.OfType<Trigger>())
        {
            item4.ClearTriggerOccurrences();
        }
    }

    /// <summary>
    /// Lets callers outside the class raise ConfigurationFinished for a platform; it does nothing
    /// when there are no subscribers.
    /// </summary>
    public void RaiseConfigurationFinished(IPlatform platform)
    {
        this.ConfigurationFinished?.Invoke(platform);
    }

    /// <summary>
    /// Restores defaults: a 60 s buffer and a disabled 10 s overflow warning. It also applies one
    /// shared pattern to the buffer, displayed-data and flight-recorder storage settings: add to
    /// experiment, not opened in the data pool, default recording and export types, automatic
    /// naming from index 1 with at least 3 digits, export and save dialog off, and empty
    /// description and folder. Only the file-name prefixes differ.
    /// </summary>
    public void ResetSettings()
    {
        // 60 lies inside the 10 to 100000000 range, so the setter stores it and marks the
        // experiment modified.
        MeasurementBufferSize = 60.0;
        BufferOverflowWarningEnabled = false;
        BufferOverflowWarningTime = 10.0;
        IRecorderStorageInformation storageInformation = BufferRecorder.StorageInformation;
        storageInformation.AddToExperimentEnabled = true;
        storageInformation.OpenInMeasurementDataPoolEnabled = false;
        storageInformation.RecordingFileType = RecorderStorageInformation.DefaultRecordingFileType;
        storageInformation.AutomaticNamingEnabled = true;
        storageInformation.AutomaticNamingStartIndex = 1;
        storageInformation.AutomaticNamingMinimunDigits = 3;
        storageInformation.FileNamePrefix = Resources.stringRecorderDefaultSMBFileName;
        storageInformation.AutomaticExportEnabled = false;
        storageInformation.AutomaticExportFolder = string.Empty;
        storageInformation.AutomaticExportFileNamePrefix = Resources.stringRecorderDefaultSMBExportFileName;
        storageInformation.AutomaticExportFileType = RecorderStorageInformation.DefaultExportFileType;
        storageInformation.AutomaticSaveDialogEnabled = false;
        storageInformation.Description = string.Empty;
        // Timestamp switch exists only on the extended settings type, so the flight-recorder
        // settings have no equivalent line.
        saveDisplayedDataSettings.MeasurementTimestampsEnabled = false;
        saveDisplayedDataSettings.AddToExperimentEnabled = true;
        saveDisplayedDataSettings.OpenInMeasurementDataPoolEnabled = false;
        saveDisplayedDataSettings.RecordingFileType = RecorderStorageInformation.DefaultRecordingFileType;
        saveDisplayedDataSettings.AutomaticNamingEnabled = true;
        saveDisplayedDataSettings.AutomaticNamingStartIndex = 1;
        saveDisplayedDataSettings.AutomaticNamingMinimunDigits = 3;
        saveDisplayedDataSettings.FileNamePrefix = Resources.stringRecorderDefaultSDDFileName;
        saveDisplayedDataSettings.AutomaticExportEnabled = false;
        saveDisplayedDataSettings.AutomaticExportFolder = string.Empty;
        saveDisplayedDataSettings.AutomaticExportFileNamePrefix = Resources.stringRecorderDefaultSDDExportFileName;
        saveDisplayedDataSettings.AutomaticExportFileType = RecorderStorageInformation.DefaultExportFileType;
        saveDisplayedDataSettings.AutomaticSaveDialogEnabled = false;
        saveDisplayedDataSettings.Description = string.Empty;
        saveFlightRecorderDataSettings.AddToExperimentEnabled = true;
        saveFlightRecorderDataSettings.OpenInMeasurementDataPoolEnabled = false;
        saveFlightRecorderDataSettings.RecordingFileType = RecorderStorageInformation.DefaultRecordingFileType;
        saveFlightRecorderDataSettings.AutomaticNamingEnabled = true;
        saveFlightRecorderDataSettings.AutomaticNamingStartIndex = 1;
        saveFlightRecorderDataSettings.AutomaticNamingMinimunDigits = 3;
        saveFlightRecorderDataSettings.FileNamePrefix = Resources.stringRecorderDefaultSFRDFileName;
        saveFlightRecorderDataSettings.AutomaticExportEnabled = false;
        saveFlightRecorderDataSettings.AutomaticExportFolder = string.Empty;
        saveFlightRecorderDataSettings.AutomaticExportFileNamePrefix = Resources.stringRecorderDefaultSFRDExportFileName;
        saveFlightRecorderDataSettings.AutomaticExportFileType = RecorderStorageInformation.DefaultExportFileType;
        saveFlightRecorderDataSettings.AutomaticSaveDialogEnabled = false;
        saveFlightRecorderDataSettings.Description = string.Empty;
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_SAVEMEASUREMENTBUFFERSTORAGE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_SAVEMEASUREMENTBUFFERSTORAGE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_ACQUISITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [SortOrder(3)]
    [HelpID(343932984)]
    public IRecorderStorageInformation BufferRecorderSettings => bufferRecorder.StorageInformation;

    [Browsable(false)]
    public IPlatforms Platforms => platforms;

    [Browsable(false)]
    public object AutomationSignals => signalsAutomation;

    [Browsable(false)]
    public object AutomationPlatforms => platformsAutomation;

    [Browsable(false)]
    public object AutomationDataLoggingPlatforms => dataLoggerPlatformsAutomation;

    [Browsable(false)]
    public bool PollingRasterEnabled { get; set; }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_MEASUREMENTBUFFERSIZE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_MEASUREMENTBUFFERSIZE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_ACQUISITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyInvokeBinding("IsMeasuring", false)]
    [Unit("s")]
    [HelpID(343932970)]
    [SortOrder(100)]
    [RangeCheck(10, 100000000)]
    public double MeasurementBufferSize
    {
        // There is no backing field: the value lives in VoCoordinator.Interface.TimeFrame and is
        // shared with any other user of that coordinator.
        get
        {
            return VoCoordinator.Interface.TimeFrame;
        }
        set
        {
            // Both bounds are inclusive, matching RangeCheck. An out-of-range value such as 5.0 is
            // dropped without notification in interactive use and throws ArgumentException only
            // under automation. 10.0 and 100000000.0 are both accepted.
            if (10.0 > value || 100000000.0 < value)
            {
                if (AutomationFlag.IsAutomated)
                {
                    throw new ArgumentException();
                }
            }
            else
            {
                VoCoordinator.Interface.TimeFrame = value;
                ProjectExperiment.Instance.SetExperimentModified();
                RaisePropertyChanged("MeasurementBufferSize");
            }
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_BUFFEROVERFLOWWARNINGENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_BUFFEROVERFLOWWARNINGENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_ACQUISITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyMaster("C47D324F-A831-48b0-A1DA-AA462617F6BE")]
    [HelpID(343932971)]
    [SortOrder(20)]
    public bool BufferOverflowWarningEnabled
    {
        get
        {
            return bufferOverflowWarningEnabled;
        }
        set
        {
            // No equality check is made, so every assignment marks the experiment modified and
            // raises the notification, even when the value is unchanged.
            bufferOverflowWarningEnabled = value;
            ProjectExperiment.Instance.SetExperimentModified();
            RaisePropertyChanged("BufferOverflowWarningEnabled");
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_BUFFEROVERFLOWWARNINGTIME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_BUFFEROVERFLOWWARNINGTIME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_ACQUISITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyBinding("C47D324F-A831-48b0-A1DA-AA462617F6BE", true)]
    [Unit("s")]
    [HelpID(343932972)]
    [SortOrder(10)]
    [RangeCheck(0.0, double.MaxValue)]
    public double BufferOverflowWarningTime
    {
        get
        {
            return bufferOverflowWarningTime;
        }
        set
        {
            // Zero is accepted. A negative value such as -1 leaves the field unchanged, and throws
            // ArgumentException only under automation.
            if (0.0 <= value)
            {
                bufferOverflowWarningTime = value;
                ProjectExperiment.Instance.SetExperimentModified();
                RaisePropertyChanged("BufferOverflowWarningTime");
            }
            else if (AutomationFlag.IsAutomated)
            {
                throw new ArgumentException();
            }
        }
    }

    [Browsable(false)]
    public bool IsMeasuring => isMeasuring;

    [Browsable(false)]
    public IRecorder BufferRecorder => bufferRecorder;

    [Browsable(false)]
    public object AutomationSaveMeasurementBufferSettings => saveMeasurementBufferAutomation;

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_SAVEDISPLAYEDDATASTORAGE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_SAVEDISPLAYEDDATASTORAGE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_ACQUISITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [SortOrder(2)]
    [HelpID(343932985)]
    public IRecorderStorageInformation SaveDisplayedDataSettings => saveDisplayedDataSettings;

    [Browsable(false)]
    public object AutomationSaveDisplayedDataSettings => saveDisplayedDataAutomation;

    /// <summary>
    /// The cast throws InvalidCastException for a signal that does not implement ISignalInternal.
    /// </summary>
    public object CreateAutomationSignal(ISignal signal)
    {
        return new SignalAutomation((ISignalInternal)signal);
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_SAVEFLIGHTRECORDERDATASTORAGE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_SAVEFLIGHTRECORDERDATASTORAGE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_ACQUISITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [SortOrder(1)]
    [HelpID(343932986)]
    public IRecorderStorageInformation SaveFlightRecorderDataSettings => saveFlightRecorderDataSettings;

    [Browsable(false)]
    public object AutomationSaveFlightRecorderDataSettings => saveFlightRecorderDataAutomation;

    [Browsable(false)]
    public int SortedColumn { get; set; }

    [Browsable(false)]
    public bool SortAscending { get; set; }

    public event ConfigurationFinishedEventHandler ConfigurationFinished;

    /// <summary>
    /// Marked virtual so that a derived type can hand the property grid a different object.
    /// </summary>
    [Browsable(false)]
    public virtual object PropertyObject => this;

    [Browsable(false)]
    public object DataObject => null;

    /// <summary>
    /// Returns Copy only when ProductModeHelper reports full or bus-navigator standalone mode and
    /// at least one dragged variable can be measured; otherwise it returns None. The result is
    /// cached in effect for the later drag callbacks.
    /// </summary>
    public DragDropEffects OnDragEnter(object sender, object args)
    {
        effect = DragDropEffects.None;
        if (ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive() && MeasurementSignalList.GetDraggedVariables(args).Select((SignalIdentifier si) => si.VariableIdentifier).Any(MeasurementSignalList.CanBeMeasured))
        {
            effect = DragDropEffects.Copy;
        }
        return effect;
    }

    public DragDropEffects OnDragOver(object sender, object args)
    {
        return effect;
    }

    public DragDropEffects OnDragLeave(object sender, object args)
    {
        return effect;
    }

    /// <summary>
    /// Forwards the drop payload to the shared signal list, passing empty strings for its two
    /// string arguments.
    /// </summary>
    public void OnDrop(object sender, object args)
    {
        MeasurementSignalList.Instance.InsertDraggedVariables(args, string.Empty, string.Empty);
    }

    /// <summary>
    /// Adds no menu items, so the acquisition node contributes nothing to its context menu.
    /// </summary>
    public void CreateContextMenu(torneTec.Common.ExtensibleContextMenus.IExtensibleMenuItems items)
    {
    }

    /// <summary>
    /// Disposes the buffer recorder, then detaches each of the four handlers attached in the
    /// constructor, so later sequence events no longer reach this instance.
    /// </summary>
    public void Dispose()
    {
        bufferRecorder.Dispose();
        bufferRecorder = null;
        seqStartGlobalMeasurement.FinalizeGlobalMeasurementStart -= SetStartMeasurement;
        seqStartGlobalMeasurement.FinalizeGlobalMeasurementStart_rollback -= SetStopMeasurement;
        seqStopGlobalMeasurement.FinalizeGlobalMeasurementStop -= SetStopMeasurement;
        seqCloseExperiment.CloseExperiment -= OnCloseExperiment;
    }
}
