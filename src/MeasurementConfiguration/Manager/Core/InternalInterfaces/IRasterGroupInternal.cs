/*
 * Extends a public raster group with the internal raster members and adding rasters.
 */
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface IRasterGroupInternal : IRasterGroup, IRasterInternal
    {
        void Add(IRaster raster);
    }
}
