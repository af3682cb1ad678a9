// Stand-in for the recording server's data-logger service (torneTec.ControlDesk.MeasureDataManagementInterfaces):
// the recorder service of a recorder writes a data logger's template file, an XML list of the platform, the data
// logger and the recorder's signals, into the experiment's DataLogging folder under the recorder's file name
// prefix, and reports it as its last recorded file.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.MeasureDataManagementInterfaces;
using torneTec.ProjectExperimentInternalLib5;

namespace torneTec.Host
{
    public partial class RecorderService : IDataLoggerService
    {
        public int CreateTemplateFile(IDataLoggerTemplateConfiguration dataLoggerConfiguration)
        {
            var template = dataLoggerConfiguration as DataLoggerTemplate;
            var configuration = recorder as IRecorder;
            IDSExperiment experiment = ServiceAccess.GetService<IDSProjectManager>()?.GetActiveProject()?.GetActiveExperiment();
            if (template == null || configuration == null || experiment == null)
            {
                return -1;
            }

            string file = Path.Combine(experiment.GetStoragePath("DataLogging", ".xml", 0), configuration.StorageInformation.FileNamePrefix + ".xml");
            new XElement(
                "dataLoggerTemplate",
                new XAttribute("platform", template.PlatformId),
                new XAttribute("dataLogger", template.DataLogger.Name),
                configuration.Signals.Select(signal => new XElement("signal", new XAttribute("raster", signal.Raster.Name), new XAttribute("variable", signal.Origin.DisplayName))))
                .Save(file);
            LastRecordedFiles = new[] { file };
            return 0;
        }
    }
}
