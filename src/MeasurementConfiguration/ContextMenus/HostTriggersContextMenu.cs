/*
 * Adds one button that adds a host trigger. No enabled condition is set, so it does not depend on
 * product mode.
 */
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class HostTriggersContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, HostTriggers triggers)
        {
            ExtensibleContextMenus::IExtensibleMenuButton addButton = items.AddButton();
            addButton.Caption = Properties.Resources.stringAddHostTrigger;
            addButton.Description = Properties.Resources.stringAddHostTriggerTooltip;
            addButton.Execute = (_, _) => triggers.AddHostTrigger();
            addButton.HelpId = "MeasurementConfiguration.HostTrigger.Add";
        }
    }
}
