// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDeskSequenceController.Enums.

namespace torneTec.ControlDeskSequenceController.Enums
{
    public enum SequenceTypes
    {
        CloseExperiment,
        LoadExperiment,
        StartGlobalMeasurement,
        StopGlobalMeasurement,
        StartLocalOnlineCalibration,
        StopLocalOnlineCalibration,
        WithdrawVariableDescription,
        AddVariableDescription,
        ActivateVariableDescription,
        PublishVariableDescription,
        ReloadVariableDescription,
    }
}
