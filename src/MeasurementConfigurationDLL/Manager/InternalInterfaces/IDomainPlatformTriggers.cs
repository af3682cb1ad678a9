/*
 * An enumerable collection of platform triggers with a count, lookup by an object key and a name
 * check. Add takes an optional name that defaults to null.
 */
using System.Collections.Generic;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface IDomainPlatformTriggers : IEnumerable<IDomainPlatformTrigger>
    {
        int Count { get; }
        IDomainPlatformTrigger Item(object item);
        bool Contains(string name);

        void Add(string name = null);
    }
}
