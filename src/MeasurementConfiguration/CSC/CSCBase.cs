using Csc = torneTec.ControlDeskSequenceController;

namespace torneTec.MeasurementConfiguration.Manager.CSC
{
    /// <summary>
    /// Base of the handlers of the sequence controller's sequences: they take part in the
    /// sequences as the measurement configuration.
    /// </summary>
    internal abstract class CSCBase : Csc::Interfaces.ICSCClientIdentity
    {
        public string Name => "MeasurementConfiguration";
    }
}
