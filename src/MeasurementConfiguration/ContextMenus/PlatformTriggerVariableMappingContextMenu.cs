/*
 * Adds Remove and Select in variable browser buttons for a platform trigger variable mapping.
 * Remove has no enabled condition.
 */
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class PlatformTriggerVariableMappingContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, PlatformTriggerVariableMapping variableMapping)
        {
            ExtensibleContextMenus::IExtensibleMenuButton removeItem = items.AddButton();
            removeItem.Caption = Properties.Resources.stringRemove;
            removeItem.Execute = (b, c) => variableMapping.Remove();
            removeItem.HelpId = "MeasurementConfiguration.PlatformTrigger.VariableMapping.Remove";

            ExtensibleContextMenus::IExtensibleMenuButton selectItem = items.AddButton();
            selectItem.Caption = Properties.Resources.stringSelectInVsc;
            // Enabled only when the parent reports exactly one selected item. With several items
            // selected, the button stays disabled.
            selectItem.IsEnabled = variableMapping.Parent.IsSingleItemSelected;
            selectItem.Execute = (b, c) => variableMapping.SelectInVariableBrowser();
            selectItem.HelpId = "MeasurementConfiguration.PlatformTrigger.VariableMapping.SelectInVsc";
        }
    }
}
