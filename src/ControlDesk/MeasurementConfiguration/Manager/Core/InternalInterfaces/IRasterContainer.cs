/*
 * Declares what an owner of rasters exposes: names, platform and raster service, regular and
 * hardware-polling raster collections, a settable default raster, view and parameter options, and
 * a configuration-enabled flag.
 */
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using System.Collections.Generic;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    public interface IRasterContainer
    {
        string Name { get; }
        string DisplayName { get; }
        IPlatform Platform { get; }

        IRasterService RasterService { get; }

        IRasters Rasters { get; }
        IRasters HardwarePollingRasters { get; }
        IRaster DefaultRaster { get; set; }

        IEnumerable<IRaster> DisplayedRasters { get; }
        bool FilteredRastersView { get; }
        bool UseDefaultRasterForParameters { get; }
        bool UseVO { get; }

        /// <summary>
        /// Builds the additional raster from its name and the triggered raster it is based on.
        /// </summary>
        IAdditionalRaster AddAdditionalRasterInternal(string rasterName, ITriggeredRaster baseRaster);

        bool ConfigurationEnabled { get; }

        void SetModified();
    }
}
