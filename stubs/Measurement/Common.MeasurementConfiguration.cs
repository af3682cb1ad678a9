// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.MeasurementConfiguration.
// Declarations only, taken from the classes in src/ that implement these interfaces and from their callers.
// Small behaviour: Pair (value equality, src/ uses it as a dictionary key), PathUtility (invalid characters of the
// file system), ExacticksAccess (stopwatch per name, result to Trace), ExceptionLogger (writes to Trace),
// MouseUtilities (mouse position relative to a visual), RasterGroupComparer (orders raster groups by name).

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using torneTec.Common.DataTypes;

namespace torneTec.Common.MeasurementConfiguration
{
    public delegate void TriggerOccurredEventHandler(double timestamp);
    public delegate void SignalAddedEventHandler(ISignal signal, bool temporary);
    public delegate void SignalRemovingEventHandler(ISignal sender);
    public delegate void PrepareRemoveSignalsEventHandler(ISignal[] signals);
    public delegate void SignalReplacingEventHandler(ISignal sender, ISignal newSignal);
    public delegate void RecorderStartedEventHandler(IRecorder recorder, double startTime);
    public delegate void RecorderStoppedEventHandler(IRecorder recorder, double stopTime, string path);
    public delegate void ConnectionModificationEventHandler(ConnectionModificationType type);
    public delegate void ConfigurationFinishedEventHandler(IPlatform platform);

    public interface IRaster
    {
        string Name { get; }
        string ShortName { get; }
        IPlatform Platform { get; }
        RasterTypes Type { get; }
        double SamplingPeriod { get; }
        double MinimumSamplingPeriod { get; }
        ISignals Signals { get; }
    }

    public interface IRasterGroup : IRaster
    {
        IRasters Rasters { get; }
    }

    public interface IRasters : IEnumerable<IRaster>
    {
        int Count { get; }
        IRaster this[int index] { get; }
        bool Contains(string name);
        void Clear();
    }

    public interface IPlatform
    {
        string Name { get; }
        string DisplayName { get; }
        IRasters Rasters { get; }
        IEnumerable<IRaster> DisplayedRasters { get; }
        bool FilteredRastersView { get; set; }
        RasterCapabilities RasterCapabilities { get; }
        IPlatformTriggers AvailableTriggers { get; }
    }

    public interface IPlatforms : IEnumerable<IPlatform>
    {
        IPlatform Item(object item);
    }

    public interface ITriggeredRaster : IRaster
    {
        ITrigger StartTrigger { get; set; }
        ITrigger StopTrigger { get; set; }
        CaptureState CaptureState { get; }
        bool CaptureActive { get; }
        bool AutoRepeatEnabled { get; set; }
        bool MultiCaptureHistoryEnabled { get; set; }
        AutoRepeatBehaviorType AutoRepeatBehavior { get; set; }
        bool IsRemoteTriggered { get; }
        void StartCapture();
        void StopCapture();
    }

    public interface IAdditionalRaster
    {
        IRaster OriginalRaster { get; }
        void Remove();
    }

    public interface IRasterDownsampling
    {
        int DownsamplingFactor { get; set; }
    }

    public interface ISignal
    {
        ISignalOrigin Origin { get; }
        IRaster Raster { get; }
        ISignalUsage Usage { get; }
        ISignalEventsClient[] Clients { get; }
        object SignalBuffer { get; }
        void Remove();
    }

    public interface ISignals : IEnumerable<ISignal>
    {
        int Count { get; }
    }

    public interface ISignalOrigin
    {
        string DisplayName { get; }
        bool Active { get; set; }
        bool IsCalculated { get; }
        bool IsConnected { get; }
        bool IsValid { get; }
        IPlatform Platform { get; }
        ISignals Signals { get; }
        VariableCharacteristic Characteristic { get; }
    }

    public interface ISignalModification
    {
        void SwitchRaster(string rasterName);
        void Replace(ISignal newSignal);
        void Remove();
    }

    public interface ISignalUsage
    {
        bool IsRecorded { get; }
        bool IsVisualized { get; }
    }

    public interface ISignalEvents
    {
        event SignalRemovingEventHandler SignalRemoving;
        event SignalReplacingEventHandler SignalReplacing;
    }

    public interface ISignalEventsClient
    {
        SignalClientType Type { get; }
        string DisplayName { get; }
        bool Temporary { get; }
    }

    public interface ITrigger
    {
        string Name { get; set; }
        bool Enabled { get; set; }
    }

    public interface ITriggers
    {
        int Count { get; }
        ITrigger Item(int item);
    }

    public interface ITriggerEvents
    {
        event TriggerOccurredEventHandler TriggerOccurred;
    }

    public interface ITriggerEventsClient
    {
        string DisplayName { get; }
        void TriggerRemoving(ITrigger trigger);
    }

    public interface ITriggerEventsClientInformation
    {
        ITriggerEventsClient[] Clients { get; }
    }

    public interface IPlatformTrigger : ITrigger
    {
        string Condition { get; set; }
        bool UsesSimpleCondition { get; }
        IPlatform Platform { get; }
        IRaster Raster { get; set; }
        IPlatformTriggerVariableMappings VariableMappings { get; }
    }

    public interface IPlatformTriggers : IEnumerable<IPlatformTrigger>
    {
        int Count { get; }
        IPlatformTrigger Item(int item);
        bool Contains(string name);
    }

    public interface IPlatformTriggerVariableMapping
    {
        string SymbolName { get; set; }
        string UniqueName { get; set; }
        void Remove();
    }

    public interface IPlatformTriggerVariableMappings : IEnumerable<IPlatformTriggerVariableMapping>
    {
        int Count { get; }
        string PlatformName { get; set; }
        IPlatformTriggerVariableMapping Add(string symbolName, string uniqueName, string platformId);
        IPlatformTriggerVariableMapping FindBySymbol(string symbolName);
        IPlatformTriggerVariableMapping Item(int index);
    }

    public interface IDurationTrigger : ITrigger
    {
        IRaster Raster { get; set; }
    }

    public interface IDurationTriggers : IEnumerable<IDurationTrigger> { }

    public interface ISampleCountTrigger : ITrigger
    {
        IRaster Raster { get; set; }
    }

    public interface ISampleCountTriggers : IEnumerable<ISampleCountTrigger> { }

    public interface IHostTrigger : ITrigger { }

    public interface IHostTriggers : IEnumerable<IHostTrigger> { }

    public interface IHostTriggerAliases { }

    public interface IAcquisition
    {
        IPlatforms Platforms { get; }
        bool IsMeasuring { get; }
        int SortedColumn { get; set; }
        bool SortAscending { get; set; }
        double MeasurementBufferSize { get; set; }
        bool BufferOverflowWarningEnabled { get; set; }
        double BufferOverflowWarningTime { get; set; }
        IRecorder BufferRecorder { get; }
        IRecorderStorageInformation SaveDisplayedDataSettings { get; }
        IRecorderStorageInformation SaveFlightRecorderDataSettings { get; }
        event ConfigurationFinishedEventHandler ConfigurationFinished;
    }

    public interface IRecorder
    {
        string Name { get; set; }
        bool IsActive { get; set; }
        bool IsTemporary { get; set; }
        bool AutomaticSignalConfigurationEnabled { get; set; }
        bool WriteToFileEnabled { get; set; }
        bool StartAudioSignalEnabled { get; set; }
        bool StopAudioSignalEnabled { get; set; }
        bool MeasurementTimestampsEnabled { get; set; }
        string[] FilesToBeOverwritten { get; }
        string DisplayName { get; }
        int SectionTreeStorageId { get; set; }
        bool CanBeStarted { get; }
        bool CanBeStopped { get; }
        bool CanStartTriggerBeInvoked { get; }
        ISignals Signals { get; }
        object AutomationObject { get; }
        IRecorderService RecorderService { get; }
        IRecorderStartCondition StartCondition { get; }
        IRecorderStopCondition StopCondition { get; }
        IRecorderStorageInformation StorageInformation { get; }
        void AddSignal(ISignal signal);
        void RemoveSignal(ISignal signal);
        void RemoveAllSignals();
        bool GetOriginRecorded(ISignalOrigin origin);
        void SetOriginRecorded(ISignalOrigin origin, bool recorded);
        bool StartNow(bool overwrite = false);
        bool StartTriggered(bool overwrite = false);
        bool StopNow(bool overwrite = false);
        bool InvokeStartTrigger();
        void FireResultReady(int clientId, object buffer);
        void FireBufferOverflow(int clientId, object buffer);
        void SendEventSourceDeleting();
        void SendEventSourceClosing();
        void SendNameChanged();
    }

    public interface IRecorders : IEnumerable<IRecorder>
    {
        IRecorder CreateRecorder();
    }

    public interface IRecordersEvents
    {
        event RecorderStartedEventHandler RecorderStarted;
        event RecorderStoppedEventHandler RecorderStopped;
    }

    public interface IRecordersEventsInvoker : IRecordersEvents
    {
        void RaiseRecorderStarted(IRecorder recorder, double startTime);

        void RaiseRecorderStopped(IRecorder recorder, double stopTime, string path);
    }

    public interface IRecorderStateReceiver
    {
        RecorderState State { get; set; }
        double ElapsedTime { get; set; }
    }

    public interface IRecorderStartCondition
    {
        bool Enabled { get; set; }
        int RecordingCycleCount { get; set; }
        string SelectedTriggerRule { get; set; }
        double TriggerDelay { get; set; }
    }

    public interface IRecorderStopCondition
    {
        RecorderStopType Type { get; set; }
        string SelectedTriggerRule { get; set; }
        double TimeLimit { get; set; }
        double TriggerDelay { get; set; }
        bool RecordingStopWarningEnabled { get; set; }
        double RecordingStopWarningTime { get; set; }
    }

    public interface IRecorderStorageInformation
    {
        string FileNamePrefix { get; set; }
        string FileNamePreview { get; }
        string Description { get; set; }
        string RecordingFileType { get; set; }
        string RecordingFileExtension { get; }
        bool AutomaticNamingEnabled { get; set; }
        int AutomaticNamingMinimunDigits { get; set; }
        int AutomaticNamingStartIndex { get; set; }
        bool AutomaticSaveDialogEnabled { get; set; }
        bool AddToExperimentEnabled { get; set; }
        bool OpenInMeasurementDataPoolEnabled { get; set; }
        bool AutomaticExportEnabled { get; set; }
        string AutomaticExportFileNamePrefix { get; set; }
        string AutomaticExportFileNamePreview { get; }
        string AutomaticExportFileType { get; set; }
        string AutomaticExportFolder { get; set; }
    }

    public interface IRecorderStorageInformationExtended : IRecorderStorageInformation
    {
        bool MeasurementTimestampsEnabled { get; set; }
    }

    public interface IRecorderService
    {
        string[] LastRecordedFiles { get; }
        string[] LastExportedFiles { get; }
        int CreateClientID();
        void ReleaseClientID(int clientId);
        int Initialize();
        int Destroy();
        int StartNow(bool overwrite);
        int StartTriggered(bool overwrite);
        int StopNow(bool overwrite);
        int InvokeStartTrigger();
        void RasterAdded(IRaster raster);
        void RasterRemoved(IRaster raster);
    }

    public interface IMeasureDataManagementAccess
    {
        object RootAutomationInterface { get; }
        IEnumerable<string> AvailableTriggerRules { get; }
        string LastCreatedFileForSaveDisplayedData { get; }
        string LastCreatedFileForSaveFlightRecorderData { get; }
        IRecorderService CreateRecorderService(IRecorder recorder);
        void DeactivateTriggerRule(string ruleName);
        string EditHostTriggerRule(string ruleName);
        object GetDataEventBuffersForAutomation(object recorder);
        object GetTriggerRuleForAutomation(string ruleName);
        IRasterProvider GetRasterProviderRecorded(string fileName, string platformName, string variableName);
        void InvokeAllRecorderStartTriggers();
        void StartAllRecordersNow(bool overwrite);
        void StartAllRecordersTriggered(bool overwrite);
        void StopAllRecordersNow(bool overwrite);
    }

    public interface IMeasureDataManagementEventsInvoker
    {
        void InvokeMeasurementStartingFailed();
        void InvokeMeasurementRecorderCreated(object recorder);
        void InvokeMeasurementRecorderRemoving(object recorder);
        void InvokeMeasurementSignalAdded(ISignal signal);
        void InvokeMeasurementSignalRemoving(ISignal signal);
    }

    public interface IDropSupport
    {
        DragDropEffects OnDragEnter(object sender, object args);
        DragDropEffects OnDragOver(object sender, object args);
        DragDropEffects OnDragLeave(object sender, object args);
        void OnDrop(object sender, object args);
    }

    public interface IDragSupport
    {
        object DataObject { get; }
    }

    public interface IPropertyProvider
    {
        object PropertyObject { get; }
    }

    public interface IToolTipProvider
    {
        string ToolTip { get; }
    }

    public interface IContextMenuProvider
    {
        System.Windows.Forms.ContextMenuStrip ContextMenu { get; }
    }

    public interface IIconProvider
    {
        Icon Icon { get; }
    }

    public interface IIconHolder
    {
        void AddIcon(Bitmap icon);
    }

    public interface IMeasurementDataObject
    {
        ITriggers Triggers { get; }
    }

    /// <summary>Looked up by its interface id (COM IID), which the attribute gives on every runtime.</summary>
    [System.Runtime.InteropServices.Guid("DE9BE72D-5C7A-57BB-898A-72014585FC43")]
    public interface IMeasurementDragDropServices
    {
        IMeasurementDataObject GetMeasurementDataObject(object clipboardObject);
    }

    public interface IMeasurementConfigurationAccess
    {
        IAcquisition Acquisition { get; }
        IRecorders Recorders { get; }
    }

    public interface IMeasurementConfigurationMC3Access
    {
        void ConfigureRecorder(IRecorder recorder, string streamFilePath, long formatId);
    }

    public interface IMeasurementConfigurationInit
    {
        IAcquisition Acquisition { set; }
        IDurationTriggers DurationTriggers { set; }
        ISampleCountTriggers SampleCountTriggers { set; }
        IHostTriggers HostTriggers { set; }
        IRecorders Recorders { set; }
        void Locate(object item, bool showProperties);
    }

    public interface IMeasurementConfigurationProperties
    {
        bool AutoRestartMeasuring { get; set; }
        bool AskBeforeRestartMeasuring { get; set; }
        int MaximumNumberOfDisplayedRasters { get; set; }
    }

    public interface IVariableVisualizationOptionsChangedEvents
    {
        bool AutoremoveUnusedSignals { get; set; }
        bool AskBeforeRemoveUnusedSignal { get; set; }
    }

    public interface IConnectionModificationNotifier { }

    public interface IConnectionModificationNotifierEvents
    {
        event ConnectionModificationEventHandler ConnectionModificationStarted;
        event ConnectionModificationEventHandler ConnectionModificationEnded;
    }

    public interface IEventSourceInformation
    {
        string Name { get; }
        int[] UniqueKey { get; }
        IEventSourceInformation Parent { get; }
        IEventSourceInformations Children { get; }
        IEventSourceInformation GetSourceInfoByID(int id);
    }

    public interface IEventSourceInformations { }

    public interface IEventSourceInformationDynamic
    {
        void OnAncestorChanged();
        void OnParentDeleting();
        void SetCallbacks(IEventSourceCallbacks eventSourceCallbacks);
    }

    public interface IEventSourceCallbacks
    {
        void EventSourceDeleting();
        void EventSourceClosing();
        void NameChanged();
    }

    public interface IRasterClient
    {
        void SetRaster(IRaster raster);
    }

    public interface IGroup : VariableFramework.VariableDescriptionModel.IVariableDescriptionEntity
    {
        string Name { get; }
        IReadOnlyDictionary<string, VariableFramework.VariableDescriptionModel.IVariable> Variables { get; }
    }

    public interface IScalarVariable : VariableFramework.VariableDescriptionModel.IVariable
    {
        ControlDesk.VariablesManagementInterfaces.VariableKind Kind { get; }
    }

    public interface IArrayVariable : VariableFramework.VariableDescriptionModel.IVariable
    {
        ControlDesk.VariablesManagementInterfaces.VariableKind Kind { get; }
        IArrayTypeInformation TypeInfo { get; }
    }

    public interface IArrayTypeInformation
    {
        object ElementTypeInfo { get; }
    }

    public interface IResizableTypeInformation
    {
        ResizeMode ResizeMode { get; }
    }

    public interface ILookupVariable : VariableFramework.VariableDescriptionModel.IVariable
    {
        IEnumerable<IAxis> Axes { get; }
        IResizableTypeInformation TypeInfo { get; }
    }

    public interface IAxis : VariableFramework.VariableDescriptionModel.IVariable
    {
        VariableFramework.VariableDescriptionModel.IVariable InputQuantity { get; }
    }

    public interface ICalibratableAxis : IAxis
    {
        bool IsShared { get; }
        int? AxisPointCount { get; }
        IResizableTypeInformation TypeInfo { get; }
    }

    public interface IScalarTypeInformation { }
    public interface IStringVariable { }
    public interface IStructVariable { }

    public interface ICalculatedVariableInput
    {
        string Uri { get; }
    }

    public interface IVariableReference
    {
        VariableFramework.VariableDescriptionModel.IVariable ReferencedVariable { get; }
    }

    public interface ILegacySignalIdentifier
    {
        ControlDesk.VariablesManagementInterfaces.Identifier.SignalIdentifier Identifer { get; }
    }

    public interface ISignalBuffer2
    {
        ISignal Signal { get; set; }
    }

    public interface IProgressContext
    {
        string Title { get; set; }
        double Minimum { get; set; }
        double Maximum { get; set; }
        double Value { get; set; }
        string ValueText { get; set; }
    }

    public interface IProgressWindow
    {
        IProgressContext GetContext();
        void SafeShow();
        void SafeClose();
    }

    public interface IProgressWindowFactory
    {
        IProgressWindow CreateProgressWindow(StartBehavior startBehavior);
    }

    public interface IToolWindowSite
    {
        string Caption { get; set; }
        string HelpID { get; set; }
        void Activate();
    }

    public interface IToolWindow { }

    public interface IRibbonState
    {
        void Update();
    }

    public interface IHelpManager
    {
        void DisplayHelp(string helpFile, int helpId, Common.HelpAccess.HelpCommands command, int data);
    }

    public interface IEnvironmentAccessor
    {
        string ApplicationSettingsPath { get; }
    }

    public interface IDSComponentSupport
    {
        void AddComponent(string name, object component);
    }

    public interface ICalculatedVariablesPlatform { }
    public interface IAdditionalRasterGroup : VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup { }
    public interface IRasterProvider { }
    public interface IRasterProviderAccess { }

    public interface IMeasurementConfigurationEvents
    {
        event SignalAddedEventHandler SignalAdded;
        event SignalRemovingEventHandler SignalRemoving;
        event PrepareRemoveSignalsEventHandler PrepareRemoveSignals;
    }

    public interface IMeasurementConfigurationEventsCOM { }
    public interface IMeasurementConfigurationControlServices { }
    public interface IMeasurementConfigurationManagerServices { }
    public interface IMeasurementConfigurationServices { }

    public interface IMeasurementFileTypeInformation
    {
        string ExportFilter { get; }
        string StreamingFilter { get; }
        string GetDescriptionForExtension(string extension);
    }

    public interface IMeasurementSignalAccess { }
    public interface IMessageDataTag { }
    public interface IDataLoggerTemplateConfiguration { }
    public interface IKeyboardContext { }
    public interface ILegacySignalAccess { }
    /// <summary>The events of a triggered raster, as its COM event source interface offers them to the raster's master.</summary>
    public interface IRasterComEvents
    {
        void ManualStartRequested();
        void ManualStopRequested();
        void BeginRestartCapture();
        void CommitRestartCapture();
    }

    public interface ISignalAccess { }
    public interface ISignalBufferProvider { }
    public interface ISignalComEvents { }
    /// <summary>The automation objects that the host's automation root hands to scripts.</summary>
    public interface IToolAutomationObjectsProvider
    {
        object AutomationSignals { get; }
        object AutomationPlatforms { get; }
        object AutomationDataLoggingPlatforms { get; }
        object AutomationSaveMeasurementBufferSettings { get; }
        object AutomationSaveDisplayedDataSettings { get; }
        object AutomationSaveFlightRecorderDataSettings { get; }
    }
    public interface ITriggerComEvents { }
    public interface ITriggerInvoker { }

    public class Pair<T1, T2>
    {
        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }

        public T1 First { get; }

        public T2 Second { get; }

        public override bool Equals(object obj)
        {
            return obj is Pair<T1, T2> other
                && EqualityComparer<T1>.Default.Equals(First, other.First)
                && EqualityComparer<T2>.Default.Equals(Second, other.Second);
        }

        public override int GetHashCode()
        {
            return ((First?.GetHashCode() ?? 0) * 397) ^ (Second?.GetHashCode() ?? 0);
        }
    }

    public static class PathUtility
    {
        public static char[] GetInvalidFileNameChars()
        {
            return Path.GetInvalidFileNameChars();
        }

        public static char[] GetInvalidPathChars()
        {
            return Path.GetInvalidPathChars();
        }
    }

    public static class ExacticksAccess
    {
        private static readonly Dictionary<string, Stopwatch> Timers = new Dictionary<string, Stopwatch>();

        public static void StartTimer(string name)
        {
            lock (Timers)
            {
                Timers[name] = Stopwatch.StartNew();
            }
        }

        public static void StopTimer(string name)
        {
            lock (Timers)
            {
                if (Timers.TryGetValue(name, out var watch))
                {
                    watch.Stop();
                    Trace.WriteLine($"{name}: {watch.ElapsedMilliseconds} ms");
                    Timers.Remove(name);
                }
            }
        }
    }

    public static class ExceptionLogger
    {
        public static ExceptionLogFactory UnexpectedExceptionLogFactory { get; } = new ExceptionLogFactory();
    }

    public class ExceptionLogFactory
    {
        public ExceptionLog CreateLogger()
        {
            return new ExceptionLog();
        }
    }

    public class ExceptionLog
    {
        public void Error(Exception exception)
        {
            Trace.WriteLine(exception);
        }
    }

    public static class MouseUtilities
    {
        public static System.Windows.Point GetCorrectPosition(System.Windows.Media.Visual relativeTo)
        {
            return System.Windows.Input.Mouse.GetPosition((System.Windows.IInputElement)relativeTo);
        }
    }

    public class RasterGroupComparer : IComparer<VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup>
    {
        public int Compare(VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup x, VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup y)
        {
            return string.Compare(x?.Name, y?.Name, StringComparison.CurrentCulture);
        }
    }

    public class ChangeTransportLayer : IDisposable
    {
        public ChangeTransportLayer(object sequenceController, object client)
        {
        }

        public void Dispose()
        {
        }
    }

    public enum RasterCapabilities
    {
        None,
        Unknown,
        Simple,
        Advanced,
        CalculatedVariables,
        CalibrationRaster,
        EventTriggered,
        ExpandedTrigger,
        NoTimeout,
        PeriodicAndTriggered,
        StimulatedRaster,
        Timeout,

        // Names of the simple and the advanced (auto-repeating) capture capability in other versions.
        Hardware = Simple,
        AutoRepeat = Advanced,
        HardwarePeriodicAndTriggerable = Advanced,
    }

    public enum SignalClientType
    {
        VariableAccess,
        VisualizationInput,
        CalculatedInput,
        CalculatedVariable,
        TriggerInput,
        Trigger,
        Recorder,
        Controller,
        MC3,
    }

    public enum AutoRepeatBehaviorType
    {
        RepeatPreTrigger,
        EndBeforeTrigger,
    }

    public enum CaptureState
    {
        Unknown,
        Undefined,
        NotActive,
        NotMeasuring,
        NotCapturing,
        Standby,
        Measuring,
        MeasuringOmitAcquisition,
        CaptureStarted,
        TriggerFired,
        Triggered,
        Running,
        Complete,
    }

    // The component's versions name one state of the recording server differently: names of one state share
    // one value (idle: Idle, Connected, Stopped, Inactive, Disabled; waiting for the start trigger: Configured, Ready).
    public enum RecorderState
    {
        Idle,
        Connected = Idle,
        Stopped = Idle,
        Inactive = Idle,
        Disabled = Idle,
        Configured,
        Ready = Configured,
        Acquiring,
        Read,
    }

    // Stop on the time limit or on the stop trigger rule; the automation names them StopOnStop and StopOnTrigger.
    public enum RecorderStopType
    {
        None,
        TimeLimit,
        TriggerRule,
        StopOnStop = TimeLimit,
        StopOnTrigger = TriggerRule,
    }

    [Flags]
    public enum DragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
    }

    public enum VariableCharacteristic
    {
        Scalar,
        Array,
        ValueInAxisContainer,
        Measurement,
        MeasurementArray,
        Parameter,
        Curve,
        Map,
        Cuboid,
        ValueBlock,
        AxisPoints,
        String,
        Calculated,
        Riapp,
        Real,
        Char,
        Uchar,
        Int,
        Uint,
        Short,
        Ushort,
        Long,
        Ulong,
        Longlong,
        Ulonglong,
        Complex,
        ComplexChar,
        ComplexUchar,
        ComplexShort,
        ComplexUshort,
    }

    public enum ConnectionModificationType
    {
        Dynamic,
        Platform,
    }

    public enum DialogResultCode
    {
        OK,
        Yes,
        No,
        Cancel,
    }

    /// <summary>Help ids of the property pages (the HelpID attribute takes an int).</summary>
    public static class HelpPageItem
    {
        public const int RasterDownsamplingFactor = 101;
        public const int RasterTriggeredAutoRepeatBehavior = 102;
        public const int RasterTriggeredAutoRepeatEnabled = 103;
        public const int RasterTriggeredCaptureState = 104;
        public const int RasterTriggeredMultiCaptureHistoryEnabled = 105;
        public const int RecorderMeasurementTimestampsEnabled = 106;
        public const int RecorderName = 107;
        public const int RecorderStorageInformation = 108;
    }

    public enum StreamMode
    {
        Read,
        Write,
    }

    public enum ResizeMode
    {
        None,
        COMSInterval,
    }

    public enum StartBehavior
    {
        Visible,
        Invisible,
    }
}
