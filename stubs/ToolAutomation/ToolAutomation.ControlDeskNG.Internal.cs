// Stand-in for the host's automation type library: namespace torneTec.ToolAutomation.ControlDeskNG.Internal.
// Declarations only: the internal interfaces the automation classes forward to, with the members they implement or call.

namespace torneTec.ToolAutomation.ControlDeskNG.Internal
{
    using System.Collections;

    public interface IXaDataLoggerInternal
    {
        bool IsActive { get; }
        bool IsKnown { get; }
        string Name { get; set; }
        void Activate();
        void Deactivate();
        IXaDataLoggerRastersInternal Rasters { get; }
        void Remove();
        void Start();
        void Stop();
        IXaDataLoggerSignalsInternal Signals { get; }
        string GUID { get; }
    }

    public interface IXaDataLoggerPlatformInternal
    {
        string Name { get; }
        IXaDataLoggersInternal DataLoggers { get; }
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
        IXaDataLoggerAdditionalRaster AddAdditionalRaster(string name);
        bool AutoRepeatEnabled { get; set; }
        int Downsampling { get; set; }
        bool IsDefault { get; }
        bool IsVariableSupported(object variableIdentifier);
        string Name { get; }
        double SamplingPeriod { get; }
        void SetAsDefault();
        object StartTrigger { get; set; }
        object StopTrigger { get; set; }
    }

    public interface IXaDataLoggerRastersInternal
    {
        bool Contains(object raster);
        int Count { get; }
        IEnumerator GetEnumerator();
        object Item(object raster);
        object DefaultRaster { get; }
    }

    public interface IXaDataLoggerSignalInternal
    {
        object Definition { get; }
        string PlatformName { get; }
        string RasterName { get; set; }
        string VariableName { get; }
        IXaVariableIdentifier Identifier { get; }
        bool Active { get; set; }
        void Remove();
    }

    public interface IXaDataLoggerSignalsInternal
    {
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaDataLoggerSignalInternal Add(object signalDefinition);
        IXaDataLoggerSignalInternal Item(object signal);
        bool Contains(object signalDefinition);
        void RemoveAll();
    }

    public interface IXaDataLoggersInternal
    {
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaDataLoggerInternal Item(object dataLogger);
        bool Contains(object dataLogger);
        IXaDataLoggerInternal Add(string name);
    }

    public interface IXaMainRecorderInternal : IXaStorageInformationBaseInternal
    {
        bool AutomaticSignalConfigurationEnabled { get; set; }
        double ElapsedTime { get; }
        void InvokeTrigger();
        string[] LastRecordedFiles { get; }
        string[] LastExportedFiles { get; }
        string Name { get; set; }
        void Remove();
        IXaRecordingSignals Signals { get; }
        IXaDataEventBuffers Buffers { get; }
        bool WriteToFileEnabled { get; set; }
        bool MeasurementTimestampsEnabled { get; set; }
        void Start(bool withTrigger, bool overwriteExisting);
        bool StartAudioSignalEnabled { get; set; }
        IXaStartCondition StartCondition { get; }
        RecordingState State { get; }
        void Stop();
        bool StopAudioSignalEnabled { get; set; }
        IXaStopCondition StopCondition { get; }
        bool Active { get; set; }
        int CreateClientID();
        void ReleaseClientID(int clientId);
        void Export(string fullPath, bool overwriteExisting);
        void ImportSignals(string fullPath);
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
        bool Contains(object durationTrigger);
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaMeasurementDurationTrigger Item(object durationTrigger);
        IXaMeasurementDurationTrigger Add(string name);
    }

    public interface IXaMeasurementHardwarePollingRasterInternal
    {
        bool Enabled { get; set; }
    }

    public interface IXaMeasurementHardwarePollingRastersInternal
    {
        bool Contains(object raster);
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaMeasurementHardwarePollingRaster Item(object raster);
    }

    public interface IXaMeasurementPlatformInternal
    {
        string Name { get; }
        IXaMeasurementHardwarePollingRasters HardwarePollingRasters { get; }
        IXaMeasurementTriggers PlatformTriggers { get; }
        IXaMeasurementRasters Rasters { get; }
        bool UsePlatformDefaultRasterForParametersEnabled { get; set; }
    }

    public interface IXaMeasurementPlatformsInternal
    {
        bool Contains(object platform);
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaMeasurementPlatform Item(object platform);
    }

    public interface IXaMeasurementRasterInternal
    {
        string Name { get; }
        MeasurementRasterType Type { get; }
        double SamplingPeriod { get; }
        bool IsDefault { get; }
        void SetAsDefault();
        bool IsVariableSupported(object variableIdentifier);
        double MinimumSamplingPeriod { get; set; }
    }

    public interface IXaMeasurementRastersInternal
    {
        bool Contains(object raster);
        int Count { get; }
        IEnumerator GetEnumerator();
        object Item(object raster);
        object DefaultRaster { get; }
    }

    public interface IXaMeasurementSampleCountTriggerInternal
    {
        int SampleCount { get; set; }
        bool Enabled { get; set; }
        string Name { get; set; }
        void Remove();
    }

    public interface IXaMeasurementSampleCountTriggersInternal
    {
        bool Contains(object sampleCountTrigger);
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaMeasurementSampleCountTrigger Item(object sampleCountTrigger);
        IXaMeasurementSampleCountTrigger Add(string name);
    }

    public interface IXaMeasurementTriggerInternal
    {
        string Condition { get; set; }
        double Delay { get; set; }
        bool Enabled { get; set; }
        string Name { get; set; }
        object VariableMappings { get; }
        double Timeout { get; set; }
        bool UseTimeout { get; set; }
        void Remove();
    }

    public interface IXaMeasurementTriggeredRasterInternal
    {
        torneTec.Common.MeasurementConfiguration.CaptureState CaptureState { get; }
        bool AutoRepeatEnabled { get; set; }
        torneTec.Common.MeasurementConfiguration.AutoRepeatBehaviorType AutoRepeatBehavior { get; set; }
        int Downsampling { get; set; }
        bool MultiCaptureHistoryEnabled { get; set; }
        object StartTrigger { get; set; }
        object StopTrigger { get; set; }
        void StartCapture();
        void StopCapture();
        IXaMeasurementAdditionalTriggeredRaster AddAdditionalRaster(string name);
    }

    public interface IXaMeasurementTriggersInternal
    {
        bool Contains(object trigger);
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaMeasurementTrigger Item(object trigger);
        IXaMeasurementTrigger Add(string name);
    }

    public interface IXaMeasurementVariableMappingInternal
    {
        string Name { get; }
        void Remove();
        string VariableName { get; }
    }

    public interface IXaMeasurementVariableMappingMPInternal
    {
        string PlatformName { get; }
    }

    public interface IXaMeasurementVariableMappingsBaseInternal
    {
        bool Contains(string name);
        int Count { get; }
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
        bool Contains(string recorderName);
        int Count { get; }
        IEnumerator GetEnumerator();
        IXaMainRecorder Item(object recorder);
        IXaMainRecorder Add(string recorderName);
        IXaMainRecorder Import(string fullPath, string newName);
    }

    public interface IXaRecordingSignalsInternal
    {
        bool Contains(object signalDefinition);
        int Count { get; }
        IEnumerator GetEnumerator();
        void Insert(IXaMeasurementSignal signalAutomation);
        IXaMeasurementSignal Item(object index);
        void Remove(object index);
        void RemoveAll();
        void SetRecordedEnabled(object index, bool enabled);
        bool GetRecordedEnabled(object index);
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
        bool OpenInMeasurementDataPoolEnabled { get; set; }
        string LastCreatedFile { get; }
    }

    public interface IXaVariableBaseInternal
    {
        IXaVariableIdentifier Identifier { get; }
    }
}
