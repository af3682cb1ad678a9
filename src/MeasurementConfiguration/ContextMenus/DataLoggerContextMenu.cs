/*
 * Fills a data logger's context menu with five buttons, in this order: Activate, Deactivate,
 * Remove, Start and Stop. Each button's enabled state is computed once, from the logger's state at
 * the moment the menu is built, and is not refreshed afterwards. Each button sits in its own
 * braced block so the local name `item` can be reused.
 */
using DataLogging = torneTec.MeasurementConfiguration.Manager.DataLogging;
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class DataLoggerContextMenu
    {
        /// <summary>
        /// IsActivated splits Activate and Deactivate, so at most one of them is enabled at a time.
        /// Remove needs a known logger that is not activated. Start and Stop both depend only on
        /// IsLoaded, so while the logger is loaded both are enabled together.
        /// </summary>
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, DataLogging::DataLogger dataLogger)
        {
            {
                ExtensibleContextMenus::IExtensibleMenuButton item = items.AddButton();
                item.Caption = Properties.Resources.stringDataLoggerActivate;
                item.Description = Properties.Resources.stringDataLoggerActivateTooltip;
                item.Execute = (_, _) => dataLogger.Activate(true);
                // Example: with CanActivate true and IsActivated false, Activate is enabled and
                // Deactivate is disabled.
                item.IsEnabled = dataLogger.CanActivate && !dataLogger.IsActivated;
                item.HelpId = "MeasurementConfiguration.DataLogger.Activate";
            }
            {
                ExtensibleContextMenus::IExtensibleMenuButton item = items.AddButton();
                item.Caption = Properties.Resources.stringDataLoggerDeactivate;
                item.Description = Properties.Resources.stringDataLoggerDeactivateTooltip;
                item.Execute = (_, _) => dataLogger.Deactivate(true, true);
                item.IsEnabled = dataLogger.CanDeactivate && dataLogger.IsActivated;
                item.HelpId = "MeasurementConfiguration.DataLogger.Deactivate";
            }
            {
                ExtensibleContextMenus::IExtensibleMenuButton item = items.AddButton();
                item.Caption = Properties.Resources.stringRemove;
                item.Execute = (_, _) => dataLogger.Remove();
                // An activated logger has to be deactivated before it can be removed.
                item.IsEnabled = !dataLogger.IsUnknown && !dataLogger.IsActivated;
                item.HelpId = "MeasurementConfiguration.DataLogger.Remove";
            }
            {
                ExtensibleContextMenus::IExtensibleMenuButton item = items.AddButton();
                item.Caption = Properties.Resources.stringDataLoggerStart;
                item.Description = Properties.Resources.stringDataLoggerStartTooltip;
                item.Execute = (_, _) => dataLogger.Start();
                // Stop below uses the same condition, so its enabled state always matches this
                // one.
                item.IsEnabled = dataLogger.IsLoaded;
                item.HelpId = "MeasurementConfiguration.DataLogger.Start";
            }
            {
                ExtensibleContextMenus::IExtensibleMenuButton item = items.AddButton();
                item.Caption = Properties.Resources.stringDataLoggerStop;
                item.Description = Properties.Resources.stringDataLoggerStopTooltip;
                item.Execute = (_, _) => dataLogger.Stop();
                item.IsEnabled = dataLogger.IsLoaded;
                item.HelpId = "MeasurementConfiguration.DataLogger.Stop";
            }
        }
    }
}
