/*
 * Observable list of data-logger platforms that notifies listeners when items are added or
 * removed.
 */
using System.Collections.ObjectModel;

namespace torneTec.MeasurementConfiguration.Manager.DataLogging
{
    internal class DataLoggerPlatforms : ObservableCollection<IDataLoggerPlatform>
    {
    }
}
