using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.DataLogging
{
    /// <summary>
    /// Interface which combines a data logger and a platform.
    /// This can either be the source or the destination, depending on the use case.
    /// </summary>
    public interface IDataLoggerPlatform
    {
        /// <summary>
        /// Gets the acquisition platform.
        /// </summary>
        IPlatform AcquisitionPlatform
        {
            // Only a getter is exposed, so the platform cannot be replaced through this interface.
            get;
        }
    }

}
