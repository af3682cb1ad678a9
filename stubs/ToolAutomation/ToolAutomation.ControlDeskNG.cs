// Stand-in for the host's automation type library: namespace torneTec.ToolAutomation.ControlDeskNG.
// Declarations only: the interfaces the component's automation classes implement, with the members they implement or call.

namespace torneTec.ToolAutomation.ControlDeskNG
{
    using System.Collections;

    public interface IXaDataEventBuffer { }

    public interface IXaDataEventBuffers { }

    public interface IXaDataLogger
    {
        string GUID { get; }
        bool IsActive { get; }
        bool IsKnown { get; }
        string Name { get; set; }
        IXaDataLoggerRasters Rasters { get; }
        IXaDataLoggerSignals Signals { get; }
        void Activate();
        void Deactivate();
        void Remove();
        void Start();
        void Stop();
    }

    public interface IXaDataLoggerAdditionalRaster
    {
        IXaDataLoggerRaster OriginalRaster { get; }
        void Remove();
    }

    public interface IXaDataLoggerPlatform
    {
        IXaDataLoggers DataLoggers { get; }
        string Name { get; }
    }

    public interface IXaDataLoggerPlatforms
    {
        int Count { get; }
        bool Contains(object Platform);
        IEnumerator GetEnumerator();
        IXaDataLoggerPlatform Item(object Platform);
    }

    public interface IXaDataLoggerRaster
    {
        bool AutoRepeatEnabled { get; set; }
        int Downsampling { get; set; }
        bool IsDefault { get; }
        string Name { get; }
        double SamplingPeriod { get; }
        object StartTrigger { get; set; }
        object StopTrigger { get; set; }
        IXaDataLoggerAdditionalRaster AddAdditionalRaster(string Name);
        bool IsVariableSupported(object Variable);
        void SetAsDefault();
    }

    public interface IXaDataLoggerRasters
    {
        int Count { get; }
        object DefaultRaster { get; }
        bool Contains(object Raster);
        IEnumerator GetEnumerator();
        object Item(object Raster);
    }

    public interface IXaDataLoggerSignal
    {
        bool Active { get; set; }
        object Definition { get; }
        IXaVariableIdentifier Identifier { get; }
        string PlatformName { get; }
        string RasterName { get; set; }
        string VariableName { get; }
        void Remove();
    }

    public interface IXaDataLoggerSignals
    {
        int Count { get; }
        IXaDataLoggerSignal Add(object SignalDefinition);
        bool Contains(object SignalDefinition);
        IEnumerator GetEnumerator();
        IXaDataLoggerSignal Item(object Index);
        void RemoveAll();
    }

    public interface IXaDataLoggers
    {
        int Count { get; }
        IXaDataLogger Add(string Name);
        bool Contains(object DataLogger);
        IEnumerator GetEnumerator();
        IXaDataLogger Item(object DataLogger);
    }

    public interface IXaMainRecorder
    {
        bool Active { get; set; }
        bool AddToExperimentEnabled { get; set; }
        bool AutomaticExportRecordingEnabled { get; set; }
        bool AutomaticNamingEnabled { get; set; }
        int AutomaticNamingMinimumDigits { get; set; }
        int AutomaticNamingStartIndex { get; set; }
        bool AutomaticSaveDialogEnabled { get; set; }
        bool AutomaticSignalConfigurationEnabled { get; set; }
        string BaseFileName { get; set; }
        IXaDataEventBuffers Buffers { get; }
        string Description { get; set; }
        double ElapsedTime { get; }
        string ExportFullPath { get; set; }
        string[] LastExportedFiles { get; }
        string[] LastRecordedFiles { get; }
        bool MeasurementTimestampsEnabled { get; set; }
        string Name { get; set; }
        bool OpenInMeasurementDataPoolEnabled { get; set; }
        IXaRecordingSignals Signals { get; }
        bool StartAudioSignalEnabled { get; set; }
        IXaStartCondition StartCondition { get; }
        RecordingState State { get; }
        bool StopAudioSignalEnabled { get; set; }
        IXaStopCondition StopCondition { get; }
        bool WriteToFileEnabled { get; set; }
        int CreateClientID();
        void Export(string FullPath, bool OverwriteExisting);
        void ImportSignals(string FullPath);
        void InvokeTrigger();
        void ReleaseClientID(int ClientID);
        void Remove();
        void Start(bool WithTrigger, bool OverwriteExisting);
        void Stop();
    }

    public interface IXaMainRecorderEvents
    {
        event IXaMainRecorderEvents_ResultReady_EventHandler ResultReady;
        event IXaMainRecorderEvents_BufferOverflow_EventHandler BufferOverflow;
    }

    public interface IXaMeasurementAdditionalTriggeredRaster
    {
        torneTec.Common.MeasurementConfiguration.AutoRepeatBehaviorType AutoRepeatBehavior { get; set; }
        bool AutoRepeatEnabled { get; set; }
        torneTec.Common.MeasurementConfiguration.CaptureState CaptureState { get; }
        int Downsampling { get; set; }
        bool IsDefault { get; }
        double MinimumSamplingPeriod { get; set; }
        bool MultiCaptureHistoryEnabled { get; set; }
        string Name { get; }
        IXaMeasurementTriggeredRaster OriginalRaster { get; }
        double SamplingPeriod { get; }
        object StartTrigger { get; set; }
        object StopTrigger { get; set; }
        MeasurementRasterType Type { get; }
        IXaMeasurementAdditionalTriggeredRaster AddAdditionalRaster(string Name);
        bool IsVariableSupported(object Variable);
        void Remove();
        void SetAsDefault();
        void StartCapture();
        void StopCapture();
    }

    public interface IXaMeasurementDurationTrigger
    {
        double Duration { get; set; }
        bool Enabled { get; set; }
        string Name { get; set; }
        void Remove();
    }

    public interface IXaMeasurementDurationTriggers
    {
        int Count { get; }
        IXaMeasurementDurationTrigger Add(string Name);
        bool Contains(object DurationTrigger);
        IEnumerator GetEnumerator();
        IXaMeasurementDurationTrigger Item(object DurationTrigger);
    }

    public interface IXaMeasurementHardwarePollingRaster
    {
        bool Enabled { get; set; }
        bool IsDefault { get; }
        double MinimumSamplingPeriod { get; set; }
        string Name { get; }
        double SamplingPeriod { get; }
        MeasurementRasterType Type { get; }
        bool IsVariableSupported(object Variable);
        void SetAsDefault();
    }

    public interface IXaMeasurementHardwarePollingRasters
    {
        int Count { get; }
        bool Contains(object Raster);
        IEnumerator GetEnumerator();
        IXaMeasurementHardwarePollingRaster Item(object Raster);
    }

    public interface IXaMeasurementPlatform
    {
        IXaMeasurementHardwarePollingRasters HardwarePollingRasters { get; }
        string Name { get; }
        IXaMeasurementTriggers PlatformTriggers { get; }
        IXaMeasurementRasters Rasters { get; }
        bool UsePlatformDefaultRasterForParametersEnabled { get; set; }
    }

    public interface IXaMeasurementPlatformTrigger
    {
        string Condition { get; set; }
        object Defines { get; }
        double Delay { get; set; }
        bool IsValid { get; }
        string Name { get; set; }
        double Timeout { get; set; }
        bool UseTimeout { get; set; }
        void Remove();
    }

    public interface IXaMeasurementPlatformTriggerDefine
    {
        string SymbolName { get; set; }
        string UniformResourceIdentifier { get; set; }
        void Remove();
    }

    public interface IXaMeasurementPlatformTriggerDefines
    {
        int Count { get; }
        IXaMeasurementPlatformTriggerDefine Add(string SymbolName, string Uri);
        bool Contains(object Define);
        IEnumerator GetEnumerator();
        IXaMeasurementPlatformTriggerDefine Item(object Index);
    }

    public interface IXaMeasurementPlatformTriggers
    {
        int Count { get; }
        IXaMeasurementPlatformTrigger Add(string Name);
        bool Contains(object Trigger);
        IEnumerator GetEnumerator();
        IXaMeasurementPlatformTrigger Item(object Trigger);
    }

    public interface IXaMeasurementPlatforms
    {
        int Count { get; }
        bool Contains(object Platform);
        IEnumerator GetEnumerator();
        IXaMeasurementPlatform Item(object Platform);
    }

    public interface IXaMeasurementRaster
    {
        bool IsDefault { get; }
        double MinimumSamplingPeriod { get; set; }
        string Name { get; }
        double SamplingPeriod { get; }
        MeasurementRasterType Type { get; }
        bool IsVariableSupported(object Variable);
        void SetAsDefault();
    }

    public interface IXaMeasurementRasters
    {
        int Count { get; }
        object DefaultRaster { get; }
        bool Contains(object Raster);
        IEnumerator GetEnumerator();
        object Item(object Raster);
    }

    public interface IXaMeasurementSampleCountTrigger
    {
        bool Enabled { get; set; }
        string Name { get; set; }
        int SampleCount { get; set; }
        void Remove();
    }

    public interface IXaMeasurementSampleCountTriggers
    {
        int Count { get; }
        IXaMeasurementSampleCountTrigger Add(string Name);
        bool Contains(object SampleCountTrigger);
        IEnumerator GetEnumerator();
        IXaMeasurementSampleCountTrigger Item(object SampleCountTrigger);
    }

    public interface IXaMeasurementSignal
    {
        bool Active { get; set; }
        BandwidthCheckState BandwidthState { get; }
        object Definition { get; }
        IXaVariableIdentifier Identifier { get; }
        bool IsConnected { get; }
        string PlatformName { get; }
        string RasterName { get; set; }
        bool RecordingEnabled { get; }
        string VariableName { get; }
        void Remove();
    }

    public interface IXaMeasurementSignalInternal
    {
        bool Active { get; set; }
        BandwidthCheckState BandwidthState { get; }
        object Definition { get; }
        IXaVariableIdentifier Identifier { get; }
        bool IsConnected { get; }
        string PlatformName { get; }
        string RasterName { get; set; }
        bool RecordingEnabled { get; }
        string VariableName { get; }
        void Remove();
    }

    public interface IXaMeasurementSignals
    {
        int Count { get; }
        IXaMeasurementSignal Add(object SignalDefinition);
        int AddMultiple(object SignalDefinitions, bool ExceptionOnWarning);
        BandwidthCheckState CheckBandwidth();
        bool Contains(object SignalDefinition);
        IEnumerator GetEnumerator();
        IXaMeasurementSignal Item(object Index);
        void RemoveAll();
    }

    public interface IXaMeasurementTrigger
    {
        string Condition { get; set; }
        double Delay { get; set; }
        bool Enabled { get; set; }
        string Name { get; set; }
        double Timeout { get; set; }
        bool UseTimeout { get; set; }
        object VariableMappings { get; }
        void Remove();
    }

    public interface IXaMeasurementTriggeredRaster
    {
        torneTec.Common.MeasurementConfiguration.AutoRepeatBehaviorType AutoRepeatBehavior { get; set; }
        bool AutoRepeatEnabled { get; set; }
        torneTec.Common.MeasurementConfiguration.CaptureState CaptureState { get; }
        int Downsampling { get; set; }
        bool IsDefault { get; }
        double MinimumSamplingPeriod { get; set; }
        bool MultiCaptureHistoryEnabled { get; set; }
        string Name { get; }
        double SamplingPeriod { get; }
        object StartTrigger { get; set; }
        object StopTrigger { get; set; }
        MeasurementRasterType Type { get; }
        IXaMeasurementAdditionalTriggeredRaster AddAdditionalRaster(string Name);
        bool IsVariableSupported(object Variable);
        void SetAsDefault();
        void StartCapture();
        void StopCapture();
    }

    public interface IXaMeasurementTriggers
    {
        int Count { get; }
        IXaMeasurementTrigger Add(string Name);
        bool Contains(object Trigger);
        IEnumerator GetEnumerator();
        IXaMeasurementTrigger Item(object Trigger);
    }

    public interface IXaMeasurementVariableMapping
    {
        string Name { get; }
        string VariableName { get; }
        void Remove();
    }

    public interface IXaMeasurementVariableMappingMP
    {
        string Name { get; }
        string PlatformName { get; }
        string VariableName { get; }
        void Remove();
    }

    public interface IXaMeasurementVariableMappings
    {
        int Count { get; }
        IXaMeasurementVariableMapping Add(string Name, string VariableName);
        bool Contains(string Name);
        IEnumerator GetEnumerator();
        IXaMeasurementVariableMapping Item(object Index);
        void RemoveAll();
    }

    public interface IXaMeasurementVariableMappingsMP
    {
        int Count { get; }
        IXaMeasurementVariableMappingMP Add(string Name, string PlatformName, string VariableName);
        bool Contains(string Name);
        IEnumerator GetEnumerator();
        IXaMeasurementVariableMappingMP Item(object Index);
        void RemoveAll();
    }

    public interface IXaRecorders
    {
        int Count { get; }
        IXaMainRecorder Add(string Name);
        bool Contains(string Name);
        IEnumerator GetEnumerator();
        IXaMainRecorder Import(string FullPath, string NewName);
        IXaMainRecorder Item(object Index);
    }

    public interface IXaRecordingSignals
    {
        int Count { get; }
        bool Contains(object SignalDefinition);
        IEnumerator GetEnumerator();
        bool GetRecordedEnabled(object Index);
        void Insert(IXaMeasurementSignal Signal);
        IXaMeasurementSignal Item(object Index);
        void Remove(object Index);
        void RemoveAll();
        void SetRecordedEnabled(object Index, bool Enabled);
    }

    public interface IXaSaveDisplayedDataStorageInformation
    {
        bool AddToExperimentEnabled { get; set; }
        bool AutomaticExportRecordingEnabled { get; set; }
        bool AutomaticNamingEnabled { get; set; }
        int AutomaticNamingMinimumDigits { get; set; }
        int AutomaticNamingStartIndex { get; set; }
        bool AutomaticSaveDialogEnabled { get; set; }
        string BaseFileName { get; set; }
        string Description { get; set; }
        string ExportFullPath { get; set; }
        string LastCreatedFile { get; }
        bool MeasurementTimestampsEnabled { get; set; }
        bool OpenInMeasurementDataPoolEnabled { get; set; }
    }

    public interface IXaSaveFlightRecorderDataStorageInformation
    {
        bool AddToExperimentEnabled { get; set; }
        bool AutomaticExportRecordingEnabled { get; set; }
        bool AutomaticNamingEnabled { get; set; }
        int AutomaticNamingMinimumDigits { get; set; }
        int AutomaticNamingStartIndex { get; set; }
        bool AutomaticSaveDialogEnabled { get; set; }
        string BaseFileName { get; set; }
        string Description { get; set; }
        string ExportFullPath { get; set; }
        string LastCreatedFile { get; }
        bool OpenInMeasurementDataPoolEnabled { get; set; }
    }

    public interface IXaSaveMeasurementBufferStorageInformation
    {
        bool AddToExperimentEnabled { get; set; }
        bool AutomaticExportRecordingEnabled { get; set; }
        bool AutomaticNamingEnabled { get; set; }
        int AutomaticNamingMinimumDigits { get; set; }
        int AutomaticNamingStartIndex { get; set; }
        bool AutomaticSaveDialogEnabled { get; set; }
        string BaseFileName { get; set; }
        string Description { get; set; }
        string ExportFullPath { get; set; }
        string LastCreatedFile { get; }
        bool MeasurementTimestampsEnabled { get; set; }
        bool OpenInMeasurementDataPoolEnabled { get; set; }
    }

    public interface IXaStartCondition
    {
        bool Enabled { get; set; }
        int RecordingCycles { get; set; }
        IXaTriggerRule Trigger { get; set; }
        double TriggerDelay { get; set; }
    }

    public interface IXaStopCondition
    {
        bool Enabled { get; set; }
        double TimeLimit { get; set; }
        IXaTriggerRule Trigger { get; set; }
        double TriggerDelay { get; set; }
        StopConditionType Type { get; set; }
    }

    public interface IXaTriggerRule
    {
        string Name { get; }
    }

    public interface IXaVariableIdentifier
    {
        string Path { get; }
        string PlatformName { get; }
        string SPPath { get; }
        string UniqueName { get; }
    }

    public delegate void IXaMainRecorderEvents_ResultReady_EventHandler(int clientId, IXaDataEventBuffer buffer, IXaMainRecorder recorder);

    public delegate void IXaMainRecorderEvents_BufferOverflow_EventHandler(int clientId, IXaDataEventBuffer buffer, IXaMainRecorder recorder);

    public enum BandwidthCheckState { }

    public enum MeasurementRasterType { }

    public enum RecordingState
    {
        rsIdle,
        rsConfigured,
        rsRecordingData,
    }

    public enum StopConditionType
    {
        StopCondition,
        SpecifiedTrigger,
    }
}
