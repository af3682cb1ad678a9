// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Configuration.

namespace torneTec.Common.Configuration
{
    public interface IReadSettings { }
    public interface IWriteSettings { }
}
