/*
 * Extends a public raster with internal state: its signals, owning collection and group, a
 * default-raster flag, an optionally editable minimum sampling period and the owning container.
 */
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface IRasterInternal : IRaster
    {
        void AddSignal(ISignalInternal signal);
        int CollectionCount { get; set; }
        bool IsDefaultRaster { get; }
        Rasters Parent { get; }
        RasterGroup Group { get; set; }

        void RemoveHardwarePollingRaster();

        bool AllowEditingMinimumSamplingPeriod { get; }
        double MinimumSamplingPeriod { get; set; }

        IRasterContainer RasterContainer { get; }
    }
}
