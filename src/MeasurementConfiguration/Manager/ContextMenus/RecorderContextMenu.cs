/*
 * Fills a recorder's context menu with three buttons in a fixed order: remove, import signals and
 * export. Each button calls the matching method on the given recorder and carries a help id. Only
 * the remove button sets an enabled state here; import and export leave it as AddButton gave it.
 */
using torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.Recording;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus;

internal static class RecorderContextMenu
{
    public static void Create(IExtensibleMenuItems items, Recorder recorder)
    {
        var removeRecorderButton = items.AddButton();
        removeRecorderButton.Caption = Resources.stringRemoveRecorder;
        // Removal is blocked while the recorder is in the Read state, and also outside full or
        // bus-navigator standalone mode. Both conditions must hold for the button to be usable.
        removeRecorderButton.IsEnabled = recorder.State != torneTec.Common.MeasurementConfiguration.RecorderState.Read
                                         && ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
        removeRecorderButton.Execute = (_, _) => recorder.Remove();
        removeRecorderButton.HelpId = "MeasurementConfiguration.Recorder.Remove";

        var importSignalsButton = items.AddButton();
        importSignalsButton.Caption = Resources.stringImportSignals;
        importSignalsButton.Execute = (_, _) => recorder.ImportSignals();
        importSignalsButton.HelpId = "MeasurementConfiguration.Recorder.ImportSignals";

        var exportRecorderButton = items.AddButton();
        exportRecorderButton.Caption = Resources.stringExportRecorder;
        exportRecorderButton.Execute = (_, _) => recorder.Export();
        exportRecorderButton.HelpId = "MeasurementConfiguration.Recorder.Export";
    }
}
