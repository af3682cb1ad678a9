/*
 * Adds raster-specific buttons. Hardware polling rasters get Remove. Rasters that are neither
 * realtime nor on a calculated-variables platform get Set as default. For example, a hardware
 * polling raster on an ordinary platform gets both buttons, while a realtime raster gets none.
 */
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;
using Common = torneTec.Common;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class RasterContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, IRasterInternal raster)
        {
            if (raster.Type == Common.DataTypes.RasterTypes.HardwarePolling)
            {
                ExtensibleContextMenus::IExtensibleMenuButton removeItem = items.AddButton();
                removeItem.Caption = Properties.Resources.stringRemove;
                removeItem.Description = Properties.Resources.stringRemoveHardwarePollingRasterTooltip;
                // The check for full or standalone bus navigator mode runs once, at menu creation.
                removeItem.IsEnabled = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
                removeItem.Execute = (_, _) => raster.RemoveHardwarePollingRaster();
                removeItem.HelpId = "MeasurementConfiguration.Raster.RemoveHardwarePollingRaster";
            }
            // The two conditions filter independently, so the Remove button above does not affect
            // this one.
            if (raster.Type != Common.DataTypes.RasterTypes.Realtime && !(raster.Platform is Common.MeasurementConfiguration.ICalculatedVariablesPlatform))
            {
                ExtensibleContextMenus::IExtensibleMenuButton setAsDefaultItem = items.AddButton();
                setAsDefaultItem.Caption = Properties.Resources.stringRasterMakeDefault;
                setAsDefaultItem.IsEnabled = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
                setAsDefaultItem.Execute = (_, _) =>
                {
                    // If the raster's platform is not a Platform, the click does nothing.
                    if (raster.Platform is Platform platform)
                    {
                        platform.DefaultRaster = raster;
                    }
                };
                setAsDefaultItem.HelpId = "MeasurementConfiguration.Raster.SetAsDefault";
            }
        }
    }
}
