// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDeskSequenceController.Interfaces.EventArgs.
// Declarations only; the host runs the sequences.

using torneTec.ControlDeskSequenceController.Callbacks;

namespace torneTec.ControlDeskSequenceController.Interfaces.EventArgs
{
    public interface ICSCSequenceEventsStartLocalOnlineCalibration
    {
        event CSCStepHandler FinalizeLocalOnlineCalibrationStart;
    }

    public interface ICSCSequenceEventsStopLocalOnlineCalibration
    {
        event CSCStepHandler AnnounceLocalOnlineCalibrationStopped;
    }
}
