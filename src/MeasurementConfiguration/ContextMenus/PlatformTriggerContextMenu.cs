/*
 * Adds a Remove button for a platform trigger. The button is enabled only while
 * ProductModeHelper.IsFullModeActive() returns true, and that check is made once when the menu is
 * built.
 */
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class PlatformTriggerContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, PlatformTrigger trigger)
        {
            ExtensibleContextMenus::IExtensibleMenuButton removeItem = items.AddButton();
            removeItem.Caption = Properties.Resources.stringRemove;
            removeItem.IsEnabled = ProductModeHelper.IsFullModeActive();
            removeItem.Execute = (_, _) => trigger.Remove();
            removeItem.HelpId = "MeasurementConfiguration.PlatformTrigger.Remove";


        }
    }
}
