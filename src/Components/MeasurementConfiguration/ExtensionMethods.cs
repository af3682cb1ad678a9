/*
 * Converts an internal raster into a transfer object, identifying it by raster name and platform
 * name. It maps the platform's raster capability onto a triggering capability.
 */
using System;
using torneTec.ControlDesk.Rasters.Interfaces.Dtos;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager
{
  internal static class ExtensionMethods
  {
    internal static RasterDto ToDto(this IRasterInternal raster)
    {
      var rasterIdDto = new RasterIdDto(raster.Name, raster.Platform.Name);
      RasterTriggeringCapability triggeringCapability;

      switch (raster.Platform.RasterCapabilities)
      {
        case RasterCapabilities.CalibrationRaster:
          triggeringCapability = RasterTriggeringCapability.Calibration;
          break;
        case RasterCapabilities.StimulatedRaster:
          triggeringCapability = RasterTriggeringCapability.Stimulation;
          break;
        case RasterCapabilities.None:
          triggeringCapability = RasterTriggeringCapability.None;
          break;
        default:
          // Any capability value other than the three handled ones throws, so no DTO is built.
          throw new ArgumentException();
      }
      return new RasterDto(rasterIdDto, raster.Type, triggeringCapability);
    }
  }
}
