// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.VariableDescriptionCaching.
// src/ imports this namespace but uses none of its types; the internal marker only makes the namespace exist.

namespace torneTec.Common.VariableFramework.VariableDescriptionCaching
{
    internal static class NamespaceMarker { }
}
