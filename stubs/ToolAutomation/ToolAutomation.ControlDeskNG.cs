// Stand-in for the host's automation type library: namespace torneTec.ToolAutomation.ControlDeskNG.

namespace torneTec.ToolAutomation.ControlDeskNG
{
    public interface IXaVariableIdentifier { }
    public interface IXaMeasurementSignal { }
    public class MeasurementRasterType { }
    public interface IXaTriggerRule { }
    public class BandwidthCheckState { }
    public interface IXaDataEventBuffer { }
    public interface IXaDataLogger { }
    public interface IXaDataLoggerPlatform { }
    public interface IXaDataLoggerRasters { }
    public interface IXaDataLoggerSignal { }
    public interface IXaDataLoggerSignals { }
    public interface IXaDataLoggers { }
    public interface IXaMainRecorder { }
    public interface IXaMeasurementAdditionalTriggeredRaster { }
    public interface IXaMeasurementDurationTrigger { }
    public interface IXaMeasurementHardwarePollingRaster { }
    public interface IXaMeasurementHardwarePollingRasters { }
    public interface IXaMeasurementPlatform { }
    public interface IXaMeasurementPlatformTrigger { }
    public interface IXaMeasurementPlatformTriggerDefine { }
    public interface IXaMeasurementPlatformTriggers { }
    public interface IXaMeasurementRasters { }
    public interface IXaMeasurementSampleCountTrigger { }
    public interface IXaMeasurementTrigger { }
    public interface IXaMeasurementTriggeredRaster { }
    public interface IXaMeasurementTriggers { }
    public interface IXaMeasurementVariableMapping { }
    public interface IXaMeasurementVariableMappingMP { }
    public interface IXaRecordingSignals { }
    public interface IXaStartCondition { }
    public interface IXaStopCondition { }
    public interface IXaDataEventBuffers { }
    public interface IXaDataLoggerAdditionalRaster { }
    public interface IXaDataLoggerPlatforms { }
    public interface IXaDataLoggerRaster { }
    public interface IXaMainRecorderEvents { }
    public delegate void IXaMainRecorderEvents_BufferOverflow_EventHandler(object sender, System.EventArgs e);
    public delegate void IXaMainRecorderEvents_ResultReady_EventHandler(object sender, System.EventArgs e);
    public interface IXaMeasurementDurationTriggers { }
    public interface IXaMeasurementPlatformTriggerDefines { }
    public interface IXaMeasurementPlatforms { }
    public interface IXaMeasurementRaster { }
    public interface IXaMeasurementSampleCountTriggers { }
    public interface IXaMeasurementSignalInternal { }
    public interface IXaMeasurementSignals { }
    public interface IXaMeasurementVariableMappings { }
    public interface IXaMeasurementVariableMappingsMP { }
    public interface IXaRecorders { }
    public interface IXaSaveDisplayedDataStorageInformation { }
    public interface IXaSaveFlightRecorderDataStorageInformation { }
    public interface IXaSaveMeasurementBufferStorageInformation { }
    public enum StopConditionType { }
}
