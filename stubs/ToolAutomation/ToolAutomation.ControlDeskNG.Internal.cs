// Stand-in for the host's automation type library: namespace torneTec.ToolAutomation.ControlDeskNG.Internal.
// Declarations only: the internal interfaces the automation classes forward to, with the members they implement or call.

namespace torneTec.ToolAutomation.ControlDeskNG.Internal
{
    using System.Collections;

    public interface IXaDataLoggerInternal
    {
        string GUID { get; }
        bool IsActive { get; }
        bool IsKnown { get; }
        string Name { get; set; }
        IXaDataLoggerRastersInternal Rasters { get; }
        IXaDataLoggerSignalsInternal Signals { get; }
        void Activate();
        void Deactivate();
        void Remove();
        void Start();
        void Stop();
    }

    public interface IXaDataLoggerPlatformInternal
    {
        IXaDataLoggersInternal DataLoggers { get; }
        string Name { get; }
    }

    public interface IXaDataLoggerPlatformsInternal
    {
        int Count { get; }
        bool Contains(object platform);
        IEnumerator GetEnumerator();
        IXaDataLoggerPlatformInternal Item(object platform);
    }

    public interface IXaDataLoggerRasterInternal
    {
        bool AutoRepeatEnabled { get; set; }
        int Downsampling { get; set; }
        bool IsDefault { get; }
        string Name { get; }
        double SamplingPeriod { get; }
        object StartTrigger { get; set; }
        object StopTrigger { get; set; }
        IXaDataLoggerAdditionalRaster AddAdditionalRaster(string name);
        bool IsVariableSupported(object variableIdentifier);
        void SetAsDefault();
    }

    public interface IXaDataLoggerRastersInternal
    {
        int Count { get; }
        object DefaultRaster { get; }
        bool Contains(object raster);
        IEnumerator GetEnumerator();
        object Item(object raster);
    }

    public interface IXaDataLoggerSignalInternal
    {
        bool Active { get; set; }
        object Definition { get; }
        IXaVariableIdentifier Identifier { get; }
        string PlatformName { get; }
        string RasterName { get; set; }
        string VariableName { get; }
        void Remove();
    }

    public interface IXaDataLoggerSignalsInternal
    {
        int Count { get; }
        IXaDataLoggerSignalInternal Add(object signalDefinition);
        bool Contains(object signalDefinition);
        IEnumerator GetEnumerator();
        IXaDataLoggerSignalInternal Item(object signal);
        void RemoveAll();
    }

    public interface IXaDataLoggersInternal
    {
        int Count { get; }
        IXaDataLoggerInternal Add(string name);
        bool Contains(object dataLogger);
        IEnumerator GetEnumerator();
        IXaDataLoggerInternal Item(object dataLogger);
    }

    public interface IXaMainRecorderInternal : IXaStorageInformationBaseInternal
    {
        bool Active { get; set; }
        bool AutomaticSignalConfigurationEnabled { get; set; }
        IXaDataEventBuffers Buffers { get; }
        double ElapsedTime { get; }
        string[] LastExportedFiles { get; }
        string[] LastRecordedFiles { get; }
        bool MeasurementTimestampsEnabled { get; set; }
        string Name { get; set; }
        IXaRecordingSignals Signals { get; }
        bool StartAudioSignalEnabled { get; set; }
        IXaStartCondition StartCondition { get; }
        RecordingState State { get; }
        bool StopAudioSignalEnabled { get; set; }
        IXaStopCondition StopCondition { get; }
        bool WriteToFileEnabled { get; set; }
        int CreateClientID();
        void Export(string fullPath, bool overwriteExisting);
        void ImportSignals(string fullPath);
        void InvokeTrigger();
        void ReleaseClientID(int clientId);
        void Remove();
        void Start(bool withTrigger, bool overwriteExisting);
        void Stop();
    }

    public interface IXaMeasurementAdditionalTriggeredRasterInternal
    {
        IXaMeasurementTriggeredRaster OriginalRaster { get; }
        void Remove();
    }

    public interface IXaMeasurementDurationTriggerInternal
    {
        double Duration { get; set; }
        bool Enabled { get; set; }
        string Name { get; set; }
        void Remove();
    }

    public interface IXaMeasurementDurationTriggersInternal
    {
        int Count { get; }
        IXaMeasurementDurationTrigger Add(string name);
        bool Contains(object durationTrigger);
        IEnumerator GetEnumerator();
        IXaMeasurementDurationTrigger Item(object durationTrigger);
    }

    public interface IXaMeasurementHardwarePollingRasterInternal
    {
        bool Enabled { get; set; }
    }

    public interface IXaMeasurementHardwarePollingRastersInternal
    {
        int Count { get; }
        bool Contains(object raster);
        IEnumerator GetEnumerator();
        IXaMeasurementHardwarePollingRaster Item(object raster);
    }

    public interface IXaMeasurementPlatformInternal
    {
        IXaMeasurementHardwarePollingRasters HardwarePollingRasters { get; }
        string Name { get; }
        IXaMeasurementTriggers PlatformTriggers { get; }
        IXaMeasurementRasters Rasters { get; }
        bool UsePlatformDefaultRasterForParametersEnabled { get; set; }
    }

    public interface IXaMeasurementPlatformsInternal
    {
        int Count { get; }
        bool Contains(object platform);
        IEnumerator GetEnumerator();
        IXaMeasurementPlatform Item(object platform);
    }

    public interface IXaMeasurementRasterInternal
    {
        bool IsDefault { get; }
        double MinimumSamplingPeriod { get; set; }
        string Name { get; }
        double SamplingPeriod { get; }
        MeasurementRasterType Type { get; }
        bool IsVariableSupported(object variableIdentifier);
        void SetAsDefault();
    }

    public interface IXaMeasurementRastersInternal
    {
        int Count { get; }
        object DefaultRaster { get; }
        bool Contains(object raster);
        IEnumerator GetEnumerator();
        object Item(object raster);
    }

    public interface IXaMeasurementSampleCountTriggerInternal
    {
        bool Enabled { get; set; }
        string Name { get; set; }
        int SampleCount { get; set; }
        void Remove();
    }

    public interface IXaMeasurementSampleCountTriggersInternal
    {
        int Count { get; }
        IXaMeasurementSampleCountTrigger Add(string name);
        bool Contains(object sampleCountTrigger);
        IEnumerator GetEnumerator();
        IXaMeasurementSampleCountTrigger Item(object sampleCountTrigger);
    }

    public interface IXaMeasurementTriggerInternal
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

    public interface IXaMeasurementTriggeredRasterInternal
    {
        torneTec.Common.MeasurementConfiguration.AutoRepeatBehaviorType AutoRepeatBehavior { get; set; }
        bool AutoRepeatEnabled { get; set; }
        torneTec.Common.MeasurementConfiguration.CaptureState CaptureState { get; }
        int Downsampling { get; set; }
        bool MultiCaptureHistoryEnabled { get; set; }
        object StartTrigger { get; set; }
        object StopTrigger { get; set; }
        IXaMeasurementAdditionalTriggeredRaster AddAdditionalRaster(string name);
        void StartCapture();
        void StopCapture();
    }

    public interface IXaMeasurementTriggersInternal
    {
        int Count { get; }
        IXaMeasurementTrigger Add(string name);
        bool Contains(object trigger);
        IEnumerator GetEnumerator();
        IXaMeasurementTrigger Item(object trigger);
    }

    public interface IXaMeasurementVariableMappingInternal
    {
        string Name { get; }
        string VariableName { get; }
        void Remove();
    }

    public interface IXaMeasurementVariableMappingMPInternal
    {
        string PlatformName { get; }
    }

    public interface IXaMeasurementVariableMappingsBaseInternal
    {
        int Count { get; }
        bool Contains(string name);
        IEnumerator GetEnumerator();
        void RemoveAll();
    }

    public interface IXaMeasurementVariableMappingsInternal
    {
        IXaMeasurementVariableMapping Add(string name, string variableName);
        IXaMeasurementVariableMapping Item(object index);
    }

    public interface IXaMeasurementVariableMappingsMPInternal
    {
        IXaMeasurementVariableMappingMP Add(string name, string platformName, string variableName);
        IXaMeasurementVariableMappingMP Item(object index);
    }

    public interface IXaRecordersInternal
    {
        int Count { get; }
        IXaMainRecorder Add(string recorderName);
        bool Contains(string recorderName);
        IEnumerator GetEnumerator();
        IXaMainRecorder Import(string fullPath, string newName);
        IXaMainRecorder Item(object recorder);
    }

    public interface IXaRecordingSignalsInternal
    {
        int Count { get; }
        bool Contains(object signalDefinition);
        IEnumerator GetEnumerator();
        bool GetRecordedEnabled(object index);
        void Insert(IXaMeasurementSignal signalAutomation);
        IXaMeasurementSignal Item(object index);
        void Remove(object index);
        void RemoveAll();
        void SetRecordedEnabled(object index, bool enabled);
    }

    public interface IXaSaveDisplayedDataStorageInformationInternal
    {
        bool MeasurementTimestampsEnabled { get; set; }
    }

    public interface IXaSaveFlightRecorderDataStorageInformationInternal { }

    public interface IXaSaveMeasurementBufferStorageInformationInternal
    {
        bool MeasurementTimestampsEnabled { get; set; }
    }

    public interface IXaStartConditionInternal
    {
        bool Enabled { get; set; }
        int RecordingCycles { get; set; }
        IXaTriggerRule Trigger { get; set; }
        double TriggerDelay { get; set; }
    }

    public interface IXaStopConditionInternal
    {
        bool Enabled { get; set; }
        double TimeLimit { get; set; }
        IXaTriggerRule Trigger { get; set; }
        double TriggerDelay { get; set; }
        StopConditionType Type { get; set; }
    }

    public interface IXaStorageInformationBaseInternal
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

    public interface IXaVariableBaseInternal
    {
        IXaVariableIdentifier Identifier { get; }
    }
}
