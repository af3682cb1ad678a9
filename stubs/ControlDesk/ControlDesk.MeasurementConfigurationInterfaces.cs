// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementConfigurationInterfaces.

namespace torneTec.ControlDesk.MeasurementConfigurationInterfaces
{
    public interface IAutomationSignalInternal { }
}
