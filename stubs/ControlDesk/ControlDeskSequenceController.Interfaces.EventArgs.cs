// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDeskSequenceController.Interfaces.EventArgs.

namespace torneTec.ControlDeskSequenceController.Interfaces.EventArgs
{
    public interface ICSCSequenceEventsStartLocalOnlineCalibration { }
    public interface ICSCSequenceEventsStopLocalOnlineCalibration { }
}
