/*
 * Builds two buttons for a trigger define: Remove, which is always enabled, and Select in browser.
 */
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class DomainPlatformTriggerDefineContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, DomainPlatformTriggerDefine define)
        {
            ExtensibleContextMenus::IExtensibleMenuButton removeItem = items.AddButton();
            removeItem.Caption = Properties.Resources.stringRemove;
            removeItem.Execute = (_, _) => define.Remove();
            removeItem.HelpId = "MeasurementConfiguration.PlatformTrigger.VariableMapping.Remove";

            ExtensibleContextMenus::IExtensibleMenuButton selectItem = items.AddButton();
            selectItem.Caption = Properties.Resources.stringSelectInBrowser;
            // Select in browser is enabled only when the parent reports exactly one selected item.
            selectItem.IsEnabled = define.Parent.IsSingleItemSelected;
            selectItem.Execute = (_, _) => define.SelectInBrowser();
            // Both help ids reuse the platform trigger variable mapping entries.
            selectItem.HelpId = "MeasurementConfiguration.PlatformTrigger.VariableMapping.SelectInVsc";
        }
    }
}
