namespace torneTec.MeasurementConfiguration.Control
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Common;
    using Common.MeasurementConfiguration;
    using Helpers;

    /// <summary>
    /// View class for a recorder.
    /// </summary>
    public partial class RecorderControl : UserControl
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RecorderControl"/> class.
        /// </summary>
        public RecorderControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Handles the Click event of the ButtonStartNow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonStartNowClick(object sender, RoutedEventArgs e)
        {
            // When the DataContext is not an IRecorder, the click does nothing.
            IRecorder recorder = this.DataContext as IRecorder;
            if (recorder != null)
            {
                recorder.StartNow(false);
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtnonStartTriggered control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonStartTriggeredClick(object sender, RoutedEventArgs e)
        {
            IRecorder recorder = this.DataContext as IRecorder;
            if (recorder != null)
            {
                recorder.StartTriggered(false);
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtonnInvokeStartTrigger control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonInvokeStartTriggerClick(object sender, RoutedEventArgs e)
        {
            IRecorder recorder = this.DataContext as IRecorder;
            if (recorder != null)
            {
                recorder.InvokeStartTrigger();
            }
        }

        /// <summary>
        /// Handles the Click event of the ButtonStopNow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnButtonStopNowClick(object sender, RoutedEventArgs e)
        {
            IRecorder recorder = this.DataContext as IRecorder;
            if (recorder != null)
            {
                recorder.StopNow(false);
            }
        }

        /// <summary>
        /// Checks whether the mouse pointer enters a drag target while a drag action is in progress.
        /// Is used to drop measurement signals from the variables management in the recorder.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="args">Event data.</param>
        private void OnDragEnter(object sender, DragEventArgs args)
        {
            // Without IDropSupport, the effects are left unchanged and the event stays unhandled,
            // so enclosing elements can still process the drag.
            IDropSupport dropSupport = this.DataContext as IDropSupport;
            if (dropSupport != null)
            {
                // The cast relies on the returned effect values matching those of
                // System.Windows.DragDropEffects.
                args.Effects = (System.Windows.DragDropEffects)dropSupport.OnDragEnter(sender, args);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Checks allowed drag drop effects while the mouse pointer moves over a drop target.
        /// Is used to drop measurement signals from the variables management in the recorder.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="args">Event data.</param>
        private void OnDragOver(object sender, DragEventArgs args)
        {
            IDropSupport dropSupport = this.DataContext as IDropSupport;
            if (dropSupport != null)
            {
                args.Effects = (System.Windows.DragDropEffects)dropSupport.OnDragOver(sender, args);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Handles Drop event for drag and drop of measurement signals from the variables management in the recorder.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="args">Event data.</param>
        private void OnDrop(object sender, DragEventArgs args)
        {
            IDropSupport dropSupport = this.DataContext as IDropSupport;
            if (dropSupport != null)
            {
                dropSupport.OnDrop(sender, args);
                args.Handled = true;
            }
        }

        /// <summary>
        /// On the recorder mouse double click select the recorder.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            // Selection goes through the enclosing ConfigurationControl. A DataContext that is not
            // an IRecorder is passed on as null.
            ConfigurationControl configurationControl = WPFHelper.FindAncestor<ConfigurationControl>(this);
            configurationControl.SelectRecorder(this.DataContext as IRecorder);
        }
        #endregion
    }
}
