// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.LegacyVarDescInterfaces.
// src/ imports this namespace but uses none of its types; the internal marker only makes the namespace exist.

namespace torneTec.LegacyVarDescInterfaces
{
    internal static class NamespaceMarker { }
}
