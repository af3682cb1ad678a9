// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.MessageHandling.

namespace torneTec.Common.MessageHandling
{
    public delegate void SimpleEventHandler();
}
