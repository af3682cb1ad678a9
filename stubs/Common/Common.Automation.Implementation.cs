// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Automation.Implementation.

namespace torneTec.Common.Automation.Implementation
{
    public interface IInternalObjectProvider
    {
        object InternalObject { get; }
    }

    public interface IAutomationObjectProvider
    {
        object AutomationObject { get; }
    }
}
