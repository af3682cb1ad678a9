/*
 * Extends a triggered raster with switching between continuous and triggered mode, removal,
 * capture restart, a data logger flag and adding additional rasters by name.
 */
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface ITriggeredRasterInternal : ITriggeredRaster, IRaster, IRasterInternal
    {
        bool IsContinuous { get; }
        void EnableContinuousMode();
        void EnableTriggeredMode();
        void Remove();
        void AutoRestartCapture();

        bool IsDataLoggerRaster { get; }

        IAdditionalRaster AddAdditionalRaster(string name);
    }
}
