/*
 * Adds a Remove button for a host trigger. No enabled condition is set, unlike the other trigger
 * Remove menus.
 */
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class HostTriggerContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, HostTrigger trigger)
        {
            ExtensibleContextMenus::IExtensibleMenuButton removeItem = items.AddButton();
            removeItem.Caption = Properties.Resources.stringRemove;
            removeItem.Execute = (_, _) => trigger.Remove();
            removeItem.HelpId = "MeasurementConfiguration.HostTrigger.Remove";


        }
    }
}
