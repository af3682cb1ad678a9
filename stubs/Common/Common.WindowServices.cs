// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.WindowServices.

namespace torneTec.Common.WindowServices
{
    public interface IOwnerWindowProvider { }
}
