/*
 * Builds a platform's context menu. The two measure-all buttons appear only when at least one
 * raster can be triggered. A submenu is always added and lists hardware polling rasters not yet on
 * the platform. The menu ends with a button that opens the displayed-rasters dialog and a
 * checkable toggle for the filtered raster view. The checked states and the submenu contents are
 * snapshots taken when the menu is built.
 */
using Rasters = torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Control;
using System.Linq;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class PlatformContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, Platform platform)
        {
            if (platform.Rasters.OfType<Common.MeasurementConfiguration.ITriggeredRaster>().Any()) // at least one raster can be triggered
            {
                ExtensibleContextMenus::IExtensibleMenuButton measureAllContinuouslyItem = items.AddButton();
                measureAllContinuouslyItem.Caption = Properties.Resources.stringMeasureAllContinuously;
                measureAllContinuouslyItem.IsCheckable = true;
                // Only the continuous item is checkable, and its check mark mirrors IsContinuous.
                // The triggered item below shows no check state.
                measureAllContinuouslyItem.IsChecked = platform.IsContinuous;
                measureAllContinuouslyItem.Execute = (_, _) => platform.SetContinuous();
                measureAllContinuouslyItem.HelpId = "MeasurementConfiguration.Platform.MeasureAllContinuously";
                ExtensibleContextMenus::IExtensibleMenuButton measureAllTriggeredItem = items.AddButton();
                measureAllTriggeredItem.Caption = Properties.Resources.stringMeasureAllTriggered;
                measureAllTriggeredItem.Execute = (_, _) => platform.SetTriggered();
                measureAllTriggeredItem.HelpId = "MeasurementConfiguration.Platform.MeasureAllTriggered";
            }
            // The submenu is added even when no raster remains, in which case it is empty.
            ExtensibleContextMenus::IExtensibleMenuItems addHardwarePollingRasterItem = items.AddSubmenu(Properties.Resources.stringAddHwPolling);
	            // Except drops every polling raster already in platform.Rasters, using the
	            // rasters' default equality, and also removes duplicates. The remaining rasters
	            // are sorted by ascending SamplingPeriod. Example: polling rasters A (10), B (1)
	            // and C (5), with C already on the platform, give the list B, A.
	            foreach (Common.MeasurementConfiguration.IRaster raster
		            in platform.HardwarePollingRasters.AsEnumerable<Common.MeasurementConfiguration.IRaster>()
			        .ToArray()
			        .Except
			        (
				        platform.Rasters.ToArray<Common.MeasurementConfiguration.IRaster>()
			        ).ToArray<Common.MeasurementConfiguration.IRaster>()
			        .OrderBy(r => r.SamplingPeriod)
	            )
	            {
		            ExtensibleContextMenus::IExtensibleMenuButton addItem = addHardwarePollingRasterItem.AddButton();
		            addItem.Caption = raster.Name;
                    addItem.IsEnabled = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
		            // The raster is inserted by the clicked button's caption, which is set above
		            // to raster.Name. Changing the caption therefore changes what is inserted.
		            addItem.Execute = (b, _) => platform.InsertHardwarePollingRaster(b.Caption);
		            addItem.HelpId = "MeasurementConfiguration.Platform.AddHardwarePollingRaster";
	            }
            ExtensibleContextMenus::IExtensibleMenuButton selectDisplayedRastersItem = items.AddButton();
            selectDisplayedRastersItem.Caption = Properties.Resources.stringSelectDisplayedRasters;
            selectDisplayedRastersItem.Execute = (_, _) =>
            {
                // ShowDialog is modal, so the click handler returns only after the dialog closes.
                new SelectDisplayedRasters(platform).ShowDialog();
            };
            selectDisplayedRastersItem.HelpId = "MeasurementConfiguration.Platform.SelectDisplayedRasters";
            ExtensibleContextMenus::IExtensibleMenuButton filteredRasterView = items.AddButton();
            filteredRasterView.Caption = Properties.Resources.stringFilteredRasterView;
            filteredRasterView.IsCheckable = true;
            filteredRasterView.IsChecked = platform.FilteredRastersView;
            // Each click flips the current value. The check mark shown was read when the menu was
            // built.
            filteredRasterView.Execute = (_, _) => platform.FilteredRastersView = !platform.FilteredRastersView;
            filteredRasterView.HelpId = "MeasurementConfiguration.Platform.FilteredRasterView";
        }
    }
}
