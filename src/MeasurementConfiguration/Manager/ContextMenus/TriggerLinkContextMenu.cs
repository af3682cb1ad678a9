/*
 * Builds a switch-trigger submenu with one button per available trigger, captioned with the
 * trigger's name. Choosing a button passes that trigger to the callback, which leaves the actual
 * switch to the caller.
 */
using System;
using System.Collections.Generic;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus;

internal static class TriggerLinkContextMenu
{
    public static void Create(IExtensibleMenuItems items, IEnumerable<ITrigger> availableTriggers, Action<ITrigger> callBack)
    {
        var switchSubMenu = items.AddSubmenu(Resources.stringSwitchTrigger);

        // The submenu is added before this loop, so an empty sequence still leaves the submenu in
        // place with no entries.
        foreach (var trigger in availableTriggers)
        {
            var button = switchSubMenu.AddButton();
            button.Caption = trigger.Name;
            button.Execute = (_, _) => callBack(trigger);
            button.HelpId = "MeasurementConfiguration.TriggerLink.SwitchTrigger";
        }
    }
}
