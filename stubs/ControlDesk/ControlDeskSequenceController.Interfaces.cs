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

    public interface ICSCContextAddVariableDescription : ICSCContext
    {
        string PlatformId { get; }
    }

    public interface ICSCContextActivateVariableDescription : ICSCContext
    {
        string PlatformId { get; }
    }

    public interface ICSCContextReloadVariableDescription : ICSCContext
    {
        string PlatformId { get; }
    }

    public interface ICSCContextPublishVariableDescription : ICSCContext
    {
        string PlatformId { get; }

        ControlDesk.VariablesManagementInterfaces.Model.IVariableDescription NewVariableDescription { get; }

        IRasterService RasterService { get; }

        IAddRemoveRaster AdditionalRasterProvider { get; }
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

    public interface ICSCSequenceEventsAddVariableDescription
    {
        event CSCStepHandler PrepareRasters;
    }

    public interface ICSCSequenceEventsActivateVariableDescription
    {
        event CSCStepHandler PrepareRasters;
    }

    public interface ICSCSequenceEventsReloadVariableDescription
    {
        event CSCStepHandler PrepareRasters;
    }

    public interface ICSCSequenceEventsPublishVariableDescription
    {
        event CSCStepHandler CreateRasters;
    }
}
