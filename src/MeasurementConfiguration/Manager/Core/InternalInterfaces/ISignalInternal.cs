/*
 * Extends a public signal with its internal origin, enable and remove operations, a check for
 * clients and the identifier of the signal.
 */
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface ISignalInternal : ISignal
    {
        ISignalOriginInternal Origin { get; }
        void EnableSignal(bool enabled);
        void Remove();
        bool HasClients { get; }
        SignalIdentifier SignalIdentifier { get; }
    }
}
