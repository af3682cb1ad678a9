// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Types.Utilities.
// ServiceAccess: a process-wide registry of services by type.
using System;
using System.Collections.Generic;

namespace torneTec.Common.Types.Utilities
{
    public static class ServiceAccess
    {
        private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void RegisterService<T>(T service)
        {
            lock (services)
            {
                services[typeof(T)] = service;
            }
        }

        public static void UnregisterService<T>()
        {
            lock (services)
            {
                services.Remove(typeof(T));
            }
        }

        /// <summary>Returns the registered service, or null when none is registered for T.</summary>
        public static T GetService<T>()
        {
            lock (services)
            {
                return services.TryGetValue(typeof(T), out object service) ? (T)service : default(T);
            }
        }

        /// <summary>The service registered under an interface with the GUID, or null.</summary>
        internal static object GetService(Guid interfaceId)
        {
            lock (services)
            {
                foreach (KeyValuePair<Type, object> pair in services)
                {
                    if (interfaceId != Guid.Empty && pair.Key.GUID == interfaceId)
                    {
                        return pair.Value;
                    }
                }

                return null;
            }
        }
    }
}
