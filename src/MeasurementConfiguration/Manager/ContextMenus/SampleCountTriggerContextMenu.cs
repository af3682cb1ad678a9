/*
 * Adds a single remove button to a sample count trigger's context menu. The button is usable only
 * in full mode and calls the trigger's Remove when chosen.
 */
using torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus;

internal static class SampleCountTriggerContextMenu
{
    public static void Create(IExtensibleMenuItems items, SampleCountTrigger trigger)
    {
        var removeButton = items.AddButton();
        removeButton.Caption = Resources.stringRemove;
        removeButton.IsEnabled = ProductModeHelper.IsFullModeActive();
        removeButton.Execute = (_, _) => trigger.Remove();
        removeButton.HelpId = "MeasurementConfiguration.SampleCountTrigger.Remove";
    }
}
