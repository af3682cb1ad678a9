// Stand-in for the host's automation type library: namespace torneTec.ToolAutomation.ControlDeskNG.Internal.

namespace torneTec.ToolAutomation.ControlDeskNG.Internal
{
    public interface IXaMeasurementRasterInternal { }
    public interface IXaMeasurementVariableMappingsBaseInternal { }
    public interface IXaStorageInformationBaseInternal { }
    public interface IXaDataLoggerInternal { }
    public interface IXaDataLoggerPlatformInternal { }
    public interface IXaDataLoggerRastersInternal { }
    public interface IXaDataLoggerSignalInternal { }
    public interface IXaDataLoggerSignalsInternal { }
    public interface IXaDataLoggersInternal { }
    public interface IXaMeasurementTriggeredRasterInternal { }
    public interface IXaStartConditionInternal { }
    public interface IXaVariableBaseInternal { }
    public interface IXaDataLoggerPlatformsInternal { }
    public interface IXaDataLoggerRasterInternal { }
    public interface IXaMainRecorderInternal { }
    public interface IXaMeasurementAdditionalTriggeredRasterInternal { }
    public interface IXaMeasurementDurationTriggerInternal { }
    public interface IXaMeasurementDurationTriggersInternal { }
    public interface IXaMeasurementHardwarePollingRasterInternal { }
    public interface IXaMeasurementHardwarePollingRastersInternal { }
    public interface IXaMeasurementPlatformInternal { }
    public interface IXaMeasurementPlatformsInternal { }
    public interface IXaMeasurementRastersInternal { }
    public interface IXaMeasurementSampleCountTriggerInternal { }
    public interface IXaMeasurementSampleCountTriggersInternal { }
    public interface IXaMeasurementTriggerInternal { }
    public interface IXaMeasurementTriggersInternal { }
    public interface IXaMeasurementVariableMappingInternal { }
    public interface IXaMeasurementVariableMappingMPInternal { }
    public interface IXaMeasurementVariableMappingsInternal { }
    public interface IXaMeasurementVariableMappingsMPInternal { }
    public interface IXaRecordersInternal { }
    public interface IXaRecordingSignalsInternal { }
    public interface IXaSaveDisplayedDataStorageInformationInternal { }
    public interface IXaSaveFlightRecorderDataStorageInformationInternal { }
    public interface IXaSaveMeasurementBufferStorageInformationInternal { }
    public interface IXaStopConditionInternal { }
}
