// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableServicesInterfaces.
// Declarations only.

using torneTec.Common.BasicVarDesc;

namespace torneTec.Common.VariableServicesInterfaces
{
    public interface IVsVariableServicesManager
    {
        IVsVariablesManagement VariablesManagement { get; }
    }

    public interface IVsVariablesManagement
    {
        IVsVariableDescriptions GetVariableDescriptionsForPlatform(string platformName);
    }

    public interface IVsVariableDescriptions
    {
        int Count { get; }
        IVsVariableDescriptionWrapper Item(int index);
    }

    public interface IVsVariableDescriptionWrapper
    {
        IVDVariableDescription VariableDescription { get; }
    }
}
