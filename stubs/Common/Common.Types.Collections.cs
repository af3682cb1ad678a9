// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Types.Collections.

namespace torneTec.Common.Types.Collections
{
    public class MonitoredCollection<T> { }
}
