// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Windows.Dialogs.InputDialog.
// A small working dialog: a caption, a description, a text box for the value; OK only while the value is valid.

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace torneTec.ControlDesk.Windows.Dialogs.InputDialog
{
    public interface IInputValidationProvider
    {
        /// <summary>Returns the error text for an invalid value, or null if the value is valid.</summary>
        string Validate(string value);
    }

    public class InputDialogViewModel : INotifyPropertyChanged
    {
        private readonly IInputValidationProvider validationProvider;
        private string value;

        public InputDialogViewModel(string caption, string description, string value, IInputValidationProvider validationProvider)
        {
            Caption = caption;
            Description = description;
            this.validationProvider = validationProvider;
            Value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Caption { get; }

        public string Description { get; }

        public string Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                ErrorText = validationProvider?.Validate(value);
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ErrorText)));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsValid)));
            }
        }

        public string ErrorText { get; private set; }

        public bool IsValid => ErrorText == null;
    }

    public class InputDialogView : Window
    {
        public InputDialogView(InputDialogViewModel viewModel)
        {
            DataContext = viewModel;
            Title = viewModel.Caption;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var valueBox = new TextBox { MinWidth = 300, Margin = new Thickness(0, 4, 0, 4) };
            valueBox.SetBinding(TextBox.TextProperty, new Binding(nameof(InputDialogViewModel.Value)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var errorText = new TextBlock();
            errorText.SetBinding(TextBlock.TextProperty, new Binding(nameof(InputDialogViewModel.ErrorText)));
            var okButton = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(0, 0, 8, 0) };
            okButton.SetBinding(IsEnabledProperty, new Binding(nameof(InputDialogViewModel.IsValid)));
            okButton.Click += (sender, e) => DialogResult = true;
            var cancelButton = new Button { Content = "Cancel", IsCancel = true, MinWidth = 75 };

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(okButton);
            buttons.Children.Add(cancelButton);
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = viewModel.Description });
            panel.Children.Add(valueBox);
            panel.Children.Add(errorText);
            panel.Children.Add(buttons);
            Content = panel;
            Loaded += (sender, e) => valueBox.Focus();
        }
    }
}
