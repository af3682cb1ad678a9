// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.VariableDescriptionModel.Identifier.
// Declaration only.

namespace torneTec.Common.VariableFramework.VariableDescriptionModel.Identifier
{
    public class VariableDescriptionContainerVariableIdentifier { }
}
