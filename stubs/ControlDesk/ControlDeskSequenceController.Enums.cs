// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDeskSequenceController.Enums.

namespace torneTec.ControlDeskSequenceController.Enums
{
    public enum SequenceTypes { }
}
