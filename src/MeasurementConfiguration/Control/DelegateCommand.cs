namespace torneTec.MeasurementConfiguration.Control
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// Command that calls the given methods to execute and to query whether it can execute.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        private EventHandler canExecuteChanged;

        /// <summary>Raised by <see cref="RaiseCanExecuteChanged"/> and, as WPF's commands are, whenever WPF requeries its commands.</summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                this.canExecuteChanged += value;
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                this.canExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute();
        }

        public void Execute(object parameter)
        {
            if (this.CanExecute(parameter))
            {
                this.execute();
            }
        }

        public void RaiseCanExecuteChanged()
        {
            this.canExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
