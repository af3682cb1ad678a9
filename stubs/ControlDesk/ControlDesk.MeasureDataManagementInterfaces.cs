// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasureDataManagementInterfaces.

using torneTec.Common.MeasurementConfiguration;

namespace torneTec.ControlDesk.MeasureDataManagementInterfaces
{
    public interface IDataLoggerService
    {
        /// <summary>Writes the template file of a data logger configuration; returns a negative value on failure.</summary>
        int CreateTemplateFile(IDataLoggerTemplateConfiguration dataLoggerConfiguration);
    }
}
