// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.ManagedResources.

namespace torneTec.Common.ManagedResources
{
    public enum Resource { }
}
