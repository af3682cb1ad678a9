/*
 * An enumerable collection of defines. It offers a count, access by integer index, adding by
 * symbol and URI, lookup by either value, and UnifyAliasName, which returns a string for an alias
 * name.
 */
using System.Collections.Generic;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    public interface IDomainPlatformTriggerDefines : IEnumerable<IDomainPlatformTriggerDefine>
    {
        int Count { get; }
        IDomainPlatformTriggerDefine Item(int index);
        void Add(string symbolName, string uri);
        IDomainPlatformTriggerDefine FindBySymbol(string symbolName);
        IDomainPlatformTriggerDefine FindByUri(string uri);
        string UnifyAliasName(string aliasName);
    }
}
