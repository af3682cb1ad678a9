// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.VariableDescriptionModel.Identifier.
// The identifier of a variable within its variable description container: the container part and the names
// from the variable's group down to the variable.

using System.Collections.Generic;

namespace torneTec.Common.VariableFramework.VariableDescriptionModel.Identifier
{
    public class VariableDescriptionContainerVariableIdentifier
    {
        public VariableDescriptionContainerVariableIdentifier(string containerPartName, IReadOnlyList<string> names)
        {
            ContainerPartName = containerPartName;
            Names = names;
        }

        public string ContainerPartName { get; }

        public IReadOnlyList<string> Names { get; }
    }
}
