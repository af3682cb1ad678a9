// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.DataLogging.
// Declarations only: IDataLogger is implemented by the component's data loggers, IDataLoggingConfiguration by the platforms.

using System.Collections.Generic;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.ControlDesk.DataLogging
{
    public interface IDataLogger
    {
        string Name { get; }

        bool IsUnknown { get; }

        IEnumerable<ISignalOrigin> Origins { get; }
    }

    public interface IDataLoggingConfiguration
    {
        bool CheckRta();

        bool CheckIfDataLoggingIsSupported(out bool systemTypeSupportsDataLogging, out bool systemIsReady, out bool systemSupportsDataLogging);

        IDataLoggerTemplateConfiguration ConfigureDataLogger(IDataLogger dataLogger);

        bool PrepareToActivateDataLogger(string templateFileName);

        bool FinalizeDataLoggerActivation(string configurationID, bool onPlatform = false);

        bool DownloadDataLoggerConfigurationFromRta(string configurationID);

        (bool, string) GetConfigurationIDinRTA();

        (bool, string) GetConfigurationIDonPlatform();

        bool StartAllDataLoggers();

        bool StopAllDataLoggers();

        bool DeactivateDataLogger(bool inRTA = true, bool onPlatform = true);
    }
}
