/*
 * Adds a Remove button for a duration trigger. The button is enabled only while
 * ProductModeHelper.IsFullModeActive() returns true, and that check is evaluated once when the
 * menu is built.
 */
using Triggers = torneTec.Common.MeasurementConfiguration.Triggers;
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class DurationTriggerContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, DurationTrigger trigger)
        {
            ExtensibleContextMenus::IExtensibleMenuButton removeItem = items.AddButton();
            removeItem.Caption = Properties.Resources.stringRemove;
            removeItem.IsEnabled = ProductModeHelper.IsFullModeActive();
            removeItem.Execute = (_, _) => trigger.Remove();
            removeItem.HelpId = "MeasurementConfiguration.DurationTrigger.Remove";


        }
    }
}
