/*
 * Adds one button that adds a duration trigger through AddUniqueDurationTrigger.
 */
using Triggers = torneTec.Common.MeasurementConfiguration.Triggers;
using ExtensibleContextMenus = torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus
{
    internal static class DurationTriggersContextMenu
    {
        public static void Create(ExtensibleContextMenus::IExtensibleMenuItems items, DurationTriggers triggers)
        {
            ExtensibleContextMenus::IExtensibleMenuButton addButton = items.AddButton();
            addButton.Caption = Properties.Resources.stringAddDurationTrigger;
            addButton.Description = Properties.Resources.stringAddDurationTriggerTooltip;
            // Both conditions must hold: an experiment must be loaded and full mode must be
            // active. Both are read once, at menu creation.
            addButton.IsEnabled = ProjectExperiment.Instance.IsExperimentLoaded && ProductModeHelper.IsFullModeActive();
            addButton.Execute = (_, _) => triggers.AddUniqueDurationTrigger();
            addButton.HelpId = "MeasurementConfiguration.DurationTrigger.Add";


        }
    }
}
