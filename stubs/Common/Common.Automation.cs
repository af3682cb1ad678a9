// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Automation.

namespace torneTec.Common.Automation
{
    public class AutomationFlag { }
    public class STAInvoker { }
}
