// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.ServiceProvider.

namespace torneTec.Common.ServiceProvider
{
    public class ServiceProvider { }
    public interface ISpServiceProvider { }
    public class ServiceProviderClass { }
}
