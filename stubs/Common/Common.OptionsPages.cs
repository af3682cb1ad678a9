// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.OptionsPages.

namespace torneTec.Common.OptionsPages
{
    public interface IOptionsPage { }
    public interface IOptionsPageRequest { }
    public class PageRequestedEventArgs { }
}
