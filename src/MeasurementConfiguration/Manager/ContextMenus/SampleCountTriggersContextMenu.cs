/*
 * Adds one button to the sample count triggers node that calls AddUniqueSampleCountTrigger on the
 * collection. It carries a tooltip description and, like the single-trigger remove button, is
 * enabled only in full mode.
 */
using torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus;

internal static class SampleCountTriggersContextMenu
{
    public static void Create(IExtensibleMenuItems items, SampleCountTriggers triggers)
    {
        var addButton = items.AddButton();
        addButton.Caption = Resources.stringAddSampleCountTrigger;
        addButton.Description = Resources.stringAddSampleCountTriggerTooltip;
        addButton.IsEnabled = ProductModeHelper.IsFullModeActive();
        addButton.Execute = (_, _) => triggers.AddUniqueSampleCountTrigger();
        addButton.HelpId = "MeasurementConfiguration.SampleCountTrigger.Add";
    }
}
