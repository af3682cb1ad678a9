/*
 * Builds the context menu for the recorder collection: a create button and an import button that
 * pass the work to the owner's CreateRecorder and ImportRecorder.
 */
using torneTec.Common.ExtensibleContextMenus;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.Recording;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager.ContextMenus;

internal static class RecordersContextMenu
{
    public static void Create(IExtensibleMenuItems items, Recorders owner)
    {
        // The mode check runs once, when the menu is built, so a later mode change does not update
        // a button that already exists.
        var productMode = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
        var createRecorderButton = items.AddButton();
        createRecorderButton.Caption = Resources.stringRecorderCreate;
        createRecorderButton.IsEnabled = productMode && ProjectExperiment.Instance.IsExperimentLoaded;
        createRecorderButton.Execute = (_, _) => owner.CreateRecorder();
        createRecorderButton.HelpId = "MeasurementConfiguration.Recorder.Create";

        var importRecorderButton = items.AddButton();
        importRecorderButton.Caption = Resources.stringRecorderImport;
        // Import needs only a loaded experiment, unlike create, which also needs the product mode
        // checked above.
        importRecorderButton.IsEnabled = ProjectExperiment.Instance.IsExperimentLoaded;
        importRecorderButton.Execute = (_, _) => owner.ImportRecorder();
        importRecorderButton.HelpId = "MeasurementConfiguration.Recorder.Import";
    }
}
