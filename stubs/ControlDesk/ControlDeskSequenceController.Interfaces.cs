// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDeskSequenceController.Interfaces.
// Declarations only; the host runs the sequences.

using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDeskSequenceController.Callbacks;
using torneTec.ControlDeskSequenceController.Enums;

namespace torneTec.ControlDeskSequenceController.Interfaces
{
    public interface ISequenceController
    {
        ICSCSequence GetSequence(SequenceTypes sequenceType);
    }

    public interface ICSCClientIdentity
    {
        string Name { get; }
    }

    public interface ICSCContext { }

    public interface ICSCContextLoadExperiment : ICSCContext
    {
        bool IsCreating { get; }

        IRasterService CalculatedVariablesRasterService { get; set; }
    }

    public interface ICSCContextWithdrawVariableDescription : ICSCContext
    {
        string PlatformId { get; }

        ISubVariableDescription OldVariableDescription { get; }
    }

    public interface ICSCErrorInfo
    {
        bool Success { get; }
    }

    public interface ICSCSequence
    {
        ICSCContext CreateInitialContext();

        ICSCErrorInfo Run(ICSCContext context);
    }

    public interface ICSCSequenceEventsCloseExperiment
    {
        event CSCStepHandler CloseExperimentPreparation;
        event CSCStepHandler PrepareCloseCalculatedVariableDescription;
        event CSCStepHandler CloseExperiment;
        event CSCStepHandler PostCloseExperiment;
    }

    public interface ICSCSequenceEventsLoadExperiment
    {
        event CSCStepHandler LoadExperimentPreparation;
        event CSCStepHandler AddCalculatedVariableDescriptionRasterService;
        event CSCStepHandler LoadExperiment;
        event CSCStepHandler DeserializeMeasuredCalculatedVariables;
        event CSCStepHandler PostLoadExperiment;
    }

    public interface ICSCSequenceEventsStartGlobalMeasurement
    {
        event CSCStepHandler FinalizeGlobalMeasurementStart;
        event CSCStepHandler FinalizeGlobalMeasurementStart_rollback;
    }

    public interface ICSCSequenceEventsStopGlobalMeasurement
    {
        event CSCStepHandler FinalizeGlobalMeasurementStop;
    }

    public interface ICSCSequenceEventsWithdrawVariableDescription
    {
        event CSCStepHandler DeleteRasters;
    }
}
