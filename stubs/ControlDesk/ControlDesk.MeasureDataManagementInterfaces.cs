// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasureDataManagementInterfaces.

namespace torneTec.ControlDesk.MeasureDataManagementInterfaces
{
    public interface IDataLoggerService { }
}
