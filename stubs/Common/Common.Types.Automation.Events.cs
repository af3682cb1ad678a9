// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Types.Automation.Events.

namespace torneTec.Common.Types.Automation.Events
{
    public class CLRAutomationEventInterfaceAttribute : System.Attribute
    {
        public CLRAutomationEventInterfaceAttribute(System.Type eventInterface)
        {
        }
    }
}
