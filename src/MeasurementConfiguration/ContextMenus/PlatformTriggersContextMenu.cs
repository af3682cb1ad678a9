/*
 * Adds one button that adds a platform trigger through AddUniquePlatformTrigger. The button is
 * enabled only when full mode is active at menu creation.
 */
using Triggers = torneTec.Common.MeasurementConfiguration.Triggers;
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class PlatformTriggersContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, PlatformTriggers triggers)
        {
            ExtensibleContextMenus::IExtensibleMenuButton addButton = items.AddButton();
            addButton.Caption = Properties.Resources.stringAddPlatformTrigger;
            addButton.Description = Properties.Resources.stringAddPlatformTriggerTooltip;
            addButton.IsEnabled = ProductModeHelper.IsFullModeActive();
            addButton.Execute = (_, _) => triggers.AddUniquePlatformTrigger();
            addButton.HelpId = "MeasurementConfiguration.PlatformTrigger.Add";
        }
    }
}
