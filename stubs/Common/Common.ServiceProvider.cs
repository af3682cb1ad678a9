// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.ServiceProvider.
// The host's service provider, looked up by interface GUID: it hands out the services registered
// with ServiceAccess under an interface with that GUID.
using System;
using torneTec.Common.Types.Utilities;

namespace torneTec.Common.ServiceProvider
{
    public interface ISpServiceProvider
    {
        object GetService(Guid serviceId);
    }

    public class ServiceProvider
    {
        /// <summary>The service registered for the interface with the GUID, or null.</summary>
        public object GetService(Guid serviceId)
        {
            return ServiceAccess.GetService(serviceId);
        }
    }

    public class ServiceProviderClass : ServiceProvider, ISpServiceProvider
    {
    }
}
