/*
 * Builds a triggered raster's context menu in groups: mode toggles, then start or stop depending
 * on capture state, then add and optional remove of additional rasters, then make-default. Each
 * group's separator index is taken from items.Count just before its first button is added. The
 * mode and add buttons follow the container's ConfigurationEnabled flag, while add, remove and
 * default also depend on product mode.
 */
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus;

internal static class TriggeredRasterContextMenu
{
    public static void Create(IExtensibleMenuItems items, ITriggeredRasterInternal raster)
    {
        // Read once, so the three mode buttons and the add button share the same enabled state for
        // this menu instance.
        bool rasterEnabled = raster.RasterContainer.ConfigurationEnabled;
        var continuousButton = items.AddButton();
        continuousButton.Caption = Resources.stringTriggeredRasterContinuous;
        continuousButton.Description = Resources.stringTriggeredRasterContinuousTooltip;
        continuousButton.IsCheckable = true;
        // Continuous is checkable and shows raster.IsContinuous, whereas the triggered button
        // below is not checkable, so only continuous mode ever shows a checkmark.
        continuousButton.IsChecked = raster.IsContinuous;
        continuousButton.IsEnabled = rasterEnabled;
        continuousButton.Execute = (_, _) => raster.EnableContinuousMode();
        continuousButton.HelpId = "MeasurementConfiguration.TriggeredRaster.MeasureContinuously";

        var triggeredButton = items.AddButton();
        triggeredButton.Caption = Resources.stringTriggeredRasterTriggered;
        triggeredButton.Description = Resources.stringTriggeredRasterTriggeredTooltip;
        triggeredButton.IsEnabled = rasterEnabled;
        triggeredButton.Execute = (_, _) => raster.EnableTriggeredMode();
        triggeredButton.HelpId = "MeasurementConfiguration.TriggeredRaster.MeasureTriggered";

        var autoRepeatButton = items.AddButton();
        autoRepeatButton.Caption = Resources.stringTriggeredRasterAutoRepeat;
        autoRepeatButton.Description = Resources.stringTriggeredRasterAutoRepeatTooltip;
        autoRepeatButton.IsCheckable = true;
        autoRepeatButton.IsChecked = raster.AutoRepeatEnabled;
        autoRepeatButton.IsEnabled = rasterEnabled;
        // Reads the current value at click time, so the click flips whatever state the raster has
        // then, not the value shown when the menu was built.
        autoRepeatButton.Execute = (_, _) => raster.AutoRepeatEnabled = !raster.AutoRepeatEnabled;
        autoRepeatButton.HelpId = "MeasurementConfiguration.TriggeredRaster.AutoRepeat";

        // Start appears only in Standby; in other states it is left out rather than shown
        // disabled.
        if (raster.CaptureState == CaptureState.Standby)
        {
            var startButton = items.AddButton();
            startButton.Caption = Resources.stringTriggeredRasterStart;
            startButton.Description = Resources.stringTriggeredRasterStartTooltip;
            startButton.Execute = (_, _) => raster.StartCapture();
            startButton.HelpId = "MeasurementConfiguration.TriggeredRaster.Start";
        }

        // Stop appears in either measuring state; a raster in any state other than these and
        // Standby gets neither start nor stop.
        if (raster.CaptureState is CaptureState.MeasuringOmitAcquisition or CaptureState.Measuring)
        {
            var stopButton = items.AddButton();
            stopButton.Caption = Resources.stringTriggeredRasterStop;
            stopButton.Description = Resources.stringTriggeredRasterStopTooltip;
            stopButton.Execute = (_, _) => raster.StopCapture();
            stopButton.HelpId = "MeasurementConfiguration.TriggeredRaster.Stop";
        }

        // Count before the add is the index the add button will take. For example, if the menu
        // started empty, three mode buttons plus start give Count 4, so SetSeparator(4, true)
        // marks the add button.
        int firstAddAdditionalRaster = items.Count;
        var addAdditionalButton = items.AddButton();
        addAdditionalButton.Caption = Resources.stringTriggeredRasterAddAdditional;
        addAdditionalButton.Description = Resources.stringTriggeredRasterAddAdditionalTooltip;
        addAdditionalButton.IsEnabled = ProductModeHelper.IsFullModeActive() && rasterEnabled;
        // An empty name is passed; how the new raster gets named is left to AddAdditionalRaster.
        addAdditionalButton.Execute = (_, _) => raster.AddAdditionalRaster(string.Empty);
        addAdditionalButton.HelpId = "MeasurementConfiguration.TriggeredRaster.AddAdditionalRaster";

        items.SetSeparator(firstAddAdditionalRaster, true);

        // Only rasters that also implement IAdditionalRaster get a remove button. No separator is
        // set before it, so it stays in the add button's group.
        if (raster is IAdditionalRaster additionalRaster)
        {
            var removeAdditionalButton = items.AddButton();
            removeAdditionalButton.Caption = Resources.stringTriggeredRasterRemoveAdditional;
            removeAdditionalButton.Description = Resources.stringTriggeredRasterRemoveAdditionalTooltip;
            removeAdditionalButton.IsEnabled = ProductModeHelper.IsFullModeActive();
            removeAdditionalButton.Execute = (_, _) => additionalRaster.Remove();
            removeAdditionalButton.HelpId = "MeasurementConfiguration.TriggeredRaster.RemoveAdditionalRaster";
        }

        int firstMakeDefault = items.Count;
        var defaultButton = items.AddButton();
        defaultButton.Caption = Resources.stringRasterMakeDefault;
        defaultButton.IsEnabled = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
        // The container is read again at click time and checked for null before this raster is
        // made its default.
        defaultButton.Execute = (_, _) =>
        {
            var container = raster.RasterContainer;
            if (container is not null)
            {
                container.DefaultRaster = raster;
            }
        };
        defaultButton.HelpId = "MeasurementConfiguration.TriggeredRaster.SetAsDefault";

        items.SetSeparator(firstMakeDefault, true);
    }
}
