// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.HelpAccess.

namespace torneTec.Common.HelpAccess
{
    public enum HelpCommands
    {
        Topic,
    }
}
