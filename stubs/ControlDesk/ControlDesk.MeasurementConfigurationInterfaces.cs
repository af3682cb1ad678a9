// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementConfigurationInterfaces.

using torneTec.Common.MeasurementConfiguration;

namespace torneTec.ControlDesk.MeasurementConfigurationInterfaces
{
    public interface IAutomationSignalInternal
    {
        ISignal SignalObject { get; }
    }
}
