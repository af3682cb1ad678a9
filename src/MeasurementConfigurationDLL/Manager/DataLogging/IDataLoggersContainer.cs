using System.Collections.ObjectModel;
using torneTec.ControlDesk.DataLogging;

namespace torneTec.MeasurementConfiguration.Manager.DataLogging
{
    /// <summary>
    /// Defines the common methods of all data loggers containers
    /// </summary>
    internal interface IDataLoggersContainer
    {
        /// <summary>
        /// Gets the data loggers in the current container.
        /// </summary>
        /// <value>The data loggers.</value>
        ObservableCollection<IDataLogger> DataLoggers
        {
            // Being observable, the collection notifies listeners when loggers are added or
            // removed.
            get;
        }

        /// <summary>
        /// Adding a data logger to a container.
        /// </summary>
        IDataLogger AddDataLogger();
    }
}
