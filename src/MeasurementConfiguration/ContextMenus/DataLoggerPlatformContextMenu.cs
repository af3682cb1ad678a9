/*
 * Adds one button to a data logger platform's menu that adds a data logger to the platform's
 * acquisition platform.
 */
using DataLogging = torneTec.MeasurementConfiguration.Manager.DataLogging;
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class DataLoggerPlatformContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, DataLogging::DataLoggerPlatform platform)
        {
            ExtensibleContextMenus::IExtensibleMenuButton item = items.AddButton();
            item.Caption = Properties.Resources.stringAddDataLogger;
            item.Description = Properties.Resources.stringAddDataLoggerTooltip;
            // No IsEnabled is set. If the acquisition platform is not an IDataLoggersContainer,
            // the null-conditional call makes the click do nothing.
            item.Execute = (_, _) => (platform.AcquisitionPlatform as DataLogging::IDataLoggersContainer)?.AddDataLogger();
            item.HelpId = "MeasurementConfiguration.DataLogger.Add";
        }
    }
}
