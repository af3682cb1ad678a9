// Stand-in for the host's sequence controller (torneTec.ControlDeskSequenceController): each sequence is a
// list of steps that the components subscribe to; Run calls the steps in their order with one context and
// stops at the first step that throws, which the returned error information reports; that step's rollback, where
// the sequence has one, undoes it.
using System;
using System.Collections.Generic;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;
using torneTec.ControlDeskSequenceController.Callbacks;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ControlDeskSequenceController.Interfaces.EventArgs;

namespace torneTec.Host
{
    public class SequenceController : ISequenceController
    {
        private readonly Dictionary<SequenceTypes, Sequence> sequences = new Dictionary<SequenceTypes, Sequence>();

        public ICSCSequence GetSequence(SequenceTypes sequenceType)
        {
            if (!sequences.TryGetValue(sequenceType, out Sequence sequence))
            {
                sequence = Create(sequenceType);
                sequences.Add(sequenceType, sequence);
            }

            return sequence;
        }

        private static Sequence Create(SequenceTypes sequenceType)
        {
            switch (sequenceType)
            {
                case SequenceTypes.LoadExperiment: return new LoadExperimentSequence();
                case SequenceTypes.CloseExperiment: return new CloseExperimentSequence();
                case SequenceTypes.StartGlobalMeasurement: return new StartGlobalMeasurementSequence();
                case SequenceTypes.StopGlobalMeasurement: return new StopGlobalMeasurementSequence();
                case SequenceTypes.WithdrawVariableDescription: return new WithdrawVariableDescriptionSequence();
                case SequenceTypes.PublishVariableDescription: return new PublishVariableDescriptionSequence();
                case SequenceTypes.StartLocalOnlineCalibration: return new StartLocalOnlineCalibrationSequence();
                case SequenceTypes.StopLocalOnlineCalibration: return new StopLocalOnlineCalibrationSequence();
                default: return new PlatformSequence(sequenceType);
            }
        }
    }

    public class ErrorInfo : ICSCErrorInfo
    {
        public bool Success => Error == null;

        public Exception Error { get; set; }
    }

    /// <summary>A sequence: its steps in the order in which Run calls them.</summary>
    public abstract class Sequence : ICSCSequence
    {
        protected abstract IEnumerable<Func<CSCStepHandler>> Steps { get; }

        /// <summary>The rollback of the step (by its index in Steps), raised when the step throws.</summary>
        protected virtual CSCStepHandler Rollback(int step) => null;

        public virtual ICSCContext CreateInitialContext() => new SequenceContext();

        public ICSCErrorInfo Run(ICSCContext context)
        {
            var result = new ErrorInfo();
            int index = 0;
            try
            {
                foreach (Func<CSCStepHandler> step in Steps)
                {
                    step()?.Invoke(context);
                    index++;
                }
            }
            catch (Exception e)
            {
                result.Error = e;
                Rollback(index)?.Invoke(context);
            }

            return result;
        }
    }

    public class SequenceContext : ICSCContext
    {
    }

    public class LoadExperimentContext : SequenceContext, ICSCContextLoadExperiment
    {
        public bool IsCreating { get; set; }

        public IRasterService CalculatedVariablesRasterService { get; set; }
    }

    public class PlatformContext : SequenceContext, ICSCContextAddVariableDescription, ICSCContextActivateVariableDescription, ICSCContextReloadVariableDescription
    {
        public string PlatformId { get; set; }
    }

    public class PublishVariableDescriptionContext : PlatformContext, ICSCContextPublishVariableDescription
    {
        public IVariableDescription NewVariableDescription { get; set; }

        public IRasterService RasterService { get; set; }

        public IAddRemoveRaster AdditionalRasterProvider { get; set; }
    }

    public class WithdrawVariableDescriptionContext : PlatformContext, ICSCContextWithdrawVariableDescription
    {
        public ISubVariableDescription OldVariableDescription { get; set; }
    }

    public class LoadExperimentSequence : Sequence, ICSCSequenceEventsLoadExperiment
    {
        public event CSCStepHandler LoadExperimentPreparation;
        public event CSCStepHandler AddCalculatedVariableDescriptionRasterService;
        public event CSCStepHandler LoadExperiment;
        public event CSCStepHandler DeserializeMeasuredCalculatedVariables;
        public event CSCStepHandler PostLoadExperiment;

        /// <summary>The host's own step: the project manager reads the experiment's stored information.</summary>
        public event CSCStepHandler ReadExperimentInformation;

        public override ICSCContext CreateInitialContext() => new LoadExperimentContext();

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[]
        {
            () => LoadExperimentPreparation, () => ReadExperimentInformation, () => AddCalculatedVariableDescriptionRasterService,
            () => LoadExperiment, () => DeserializeMeasuredCalculatedVariables, () => PostLoadExperiment,
        };
    }

    public class CloseExperimentSequence : Sequence, ICSCSequenceEventsCloseExperiment
    {
        public event CSCStepHandler CloseExperimentPreparation;
        public event CSCStepHandler PrepareCloseCalculatedVariableDescription;
        public event CSCStepHandler CloseExperiment;
        public event CSCStepHandler PostCloseExperiment;

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[]
        {
            () => CloseExperimentPreparation, () => PrepareCloseCalculatedVariableDescription, () => CloseExperiment, () => PostCloseExperiment,
        };
    }

    public class StartGlobalMeasurementSequence : Sequence, ICSCSequenceEventsStartGlobalMeasurement
    {
        public event CSCStepHandler FinalizeGlobalMeasurementStart;
        public event CSCStepHandler FinalizeGlobalMeasurementStart_rollback;

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[] { () => FinalizeGlobalMeasurementStart };

        protected override CSCStepHandler Rollback(int step) => FinalizeGlobalMeasurementStart_rollback;
    }

    public class StopGlobalMeasurementSequence : Sequence, ICSCSequenceEventsStopGlobalMeasurement
    {
        public event CSCStepHandler FinalizeGlobalMeasurementStop;

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[] { () => FinalizeGlobalMeasurementStop };
    }

    public class WithdrawVariableDescriptionSequence : Sequence, ICSCSequenceEventsWithdrawVariableDescription
    {
        public event CSCStepHandler DeleteRasters;

        public override ICSCContext CreateInitialContext() => new WithdrawVariableDescriptionContext();

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[] { () => DeleteRasters };
    }

    public class PublishVariableDescriptionSequence : Sequence, ICSCSequenceEventsPublishVariableDescription
    {
        public event CSCStepHandler CreateRasters;

        public override ICSCContext CreateInitialContext() => new PublishVariableDescriptionContext();

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[] { () => CreateRasters };
    }

    /// <summary>Add, activate and reload of a platform's variable description.</summary>
    public class PlatformSequence : Sequence, ICSCSequenceEventsAddVariableDescription, ICSCSequenceEventsActivateVariableDescription, ICSCSequenceEventsReloadVariableDescription
    {
        public PlatformSequence(SequenceTypes type)
        {
            Type = type;
        }

        public SequenceTypes Type { get; }

        public event CSCStepHandler PrepareRasters;

        public override ICSCContext CreateInitialContext() => new PlatformContext();

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[] { () => PrepareRasters };
    }

    public class StartLocalOnlineCalibrationSequence : Sequence, ICSCSequenceEventsStartLocalOnlineCalibration
    {
        public event CSCStepHandler FinalizeLocalOnlineCalibrationStart;

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[] { () => FinalizeLocalOnlineCalibrationStart };
    }

    public class StopLocalOnlineCalibrationSequence : Sequence, ICSCSequenceEventsStopLocalOnlineCalibration
    {
        public event CSCStepHandler AnnounceLocalOnlineCalibrationStopped;

        protected override IEnumerable<Func<CSCStepHandler>> Steps => new Func<CSCStepHandler>[] { () => AnnounceLocalOnlineCalibrationStopped };
    }
}
