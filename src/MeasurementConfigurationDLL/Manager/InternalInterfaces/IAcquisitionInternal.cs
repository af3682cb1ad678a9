using System.Runtime.InteropServices;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Internal interface for acquisition.
    /// </summary>
    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAcquisitionInternal : IAcquisition
    {
        /// <summary>
        /// Gets the data logging platforms of the acquisition as automation object.
        /// </summary>
        /// <value>Object of type DataLoggingPlatformsAutomation</value>
        object AutomationDataLoggingPlatforms { get; }
    }
}
