// Stand-in for the data logging of a platform device (a data logger on the device, configured through its
// real-time application). The description file says whether the platform supports data logging
// (<platform dataLogging="true">). The device keeps what the component hands it: the template file of the data
// logger being activated, the configuration id in the real-time application and on the platform, and whether
// logging runs.
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.DataLogging;

namespace torneTec.Host
{
    public partial class Device : IDataLoggingConfiguration
    {
        public bool SupportsDataLogging { get; }

        public string DataLoggerTemplateFile { get; private set; }

        public string ConfigurationIdInRta { get; private set; }

        public string ConfigurationIdOnPlatform { get; private set; }

        public bool IsLogging { get; private set; }

        public bool CheckRta() => SupportsDataLogging;

        public bool CheckIfDataLoggingIsSupported(out bool systemTypeSupportsDataLogging, out bool systemIsReady, out bool systemSupportsDataLogging)
        {
            systemTypeSupportsDataLogging = SupportsDataLogging;
            systemIsReady = true;
            systemSupportsDataLogging = systemTypeSupportsDataLogging && systemIsReady;
            return systemSupportsDataLogging;
        }

        public IDataLoggerTemplateConfiguration ConfigureDataLogger(IDataLogger dataLogger) =>
            SupportsDataLogging ? new DataLoggerTemplate(Id, dataLogger) : null;

        public bool PrepareToActivateDataLogger(string templateFileName)
        {
            DataLoggerTemplateFile = System.IO.File.Exists(templateFileName) ? templateFileName : null;
            return DataLoggerTemplateFile != null;
        }

        public bool FinalizeDataLoggerActivation(string configurationID, bool onPlatform = false)
        {
            if (DataLoggerTemplateFile == null)
            {
                return false;
            }

            ConfigurationIdInRta = configurationID;
            if (onPlatform)
            {
                ConfigurationIdOnPlatform = configurationID;
            }

            return true;
        }

        public bool DownloadDataLoggerConfigurationFromRta(string configurationID)
        {
            if (ConfigurationIdInRta != configurationID)
            {
                return false;
            }

            ConfigurationIdOnPlatform = configurationID;
            return true;
        }

        public (bool, string) GetConfigurationIDinRTA() => (ConfigurationIdInRta != null, ConfigurationIdInRta ?? string.Empty);

        public (bool, string) GetConfigurationIDonPlatform() => (ConfigurationIdOnPlatform != null, ConfigurationIdOnPlatform ?? string.Empty);

        public bool StartAllDataLoggers() => IsLogging = ConfigurationIdOnPlatform != null;

        public bool StopAllDataLoggers()
        {
            IsLogging = false;
            return ConfigurationIdOnPlatform != null;
        }

        public bool DeactivateDataLogger(bool inRTA = true, bool onPlatform = true)
        {
            if (inRTA)
            {
                ConfigurationIdInRta = null;
            }

            if (onPlatform)
            {
                ConfigurationIdOnPlatform = null;
                IsLogging = false;
            }

            return true;
        }
    }

    /// <summary>What the device asks the recording server to write into a data logger's template file.</summary>
    public class DataLoggerTemplate : IDataLoggerTemplateConfiguration
    {
        public DataLoggerTemplate(string platformId, IDataLogger dataLogger)
        {
            PlatformId = platformId;
            DataLogger = dataLogger;
        }

        public string PlatformId { get; }

        public IDataLogger DataLogger { get; }
    }
}
