// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDeskSequenceController.Callbacks
// (the delegate of the sequence steps the component subscribes to).

using torneTec.ControlDeskSequenceController.Interfaces;

namespace torneTec.ControlDeskSequenceController.Callbacks
{
    public delegate void CSCStepHandler(ICSCContext context);
}
