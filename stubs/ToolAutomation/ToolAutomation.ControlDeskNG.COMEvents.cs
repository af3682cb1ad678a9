// Stand-in for the host's automation type library: namespace torneTec.ToolAutomation.ControlDeskNG.COMEvents.

namespace torneTec.ToolAutomation.ControlDeskNG.COMEvents
{
    public interface IXaMainRecorderEvents { }
}
