// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Types.Utilities.

namespace torneTec.Common.Types.Utilities
{
    public static class ServiceAccess { }
}
