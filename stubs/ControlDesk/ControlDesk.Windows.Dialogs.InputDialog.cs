// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Windows.Dialogs.InputDialog.

namespace torneTec.ControlDesk.Windows.Dialogs.InputDialog
{
    public class InputDialogView { }
    public class InputDialogViewModel { }
    public interface IInputValidationProvider { }
}
