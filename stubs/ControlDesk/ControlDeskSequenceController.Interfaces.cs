// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDeskSequenceController.Interfaces.

namespace torneTec.ControlDeskSequenceController.Interfaces
{
    public interface ISequenceController { }
    public interface ICSCClientIdentity { }
    public interface ICSCContext { }
    public interface ICSCSequenceEventsCloseExperiment { }
    public interface ICSCContextLoadExperiment { }
    public interface ICSCContextWithdrawVariableDescription { }
    public interface ICSCErrorInfo { }
    public interface ICSCSequence { }
    public interface ICSCSequenceEventsLoadExperiment { }
    public interface ICSCSequenceEventsStartGlobalMeasurement { }
    public interface ICSCSequenceEventsStopGlobalMeasurement { }
    public interface ICSCSequenceEventsWithdrawVariableDescription { }
}
