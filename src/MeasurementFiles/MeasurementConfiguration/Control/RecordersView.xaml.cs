/*
 * Code-behind for the recorder list view. Init binds the view to the recorders of the given
 * configuration control. Each of the four buttons forwards to one bulk start, trigger or stop call
 * on the shared measurement data management access object.
 */
using torneTec.MeasurementConfiguration.Manager;
using System.Windows;
using System.Windows.Controls;

namespace torneTec.MeasurementConfiguration.Control
{
    public partial class RecordersView : UserControl
    {
        public RecordersView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Until Init is called, DataContext is unset and the XAML bindings have no source.
        /// </summary>
        public void Init(ConfigurationControl configurationControl)
        {
            DataContext = configurationControl.Recorders;
        }

        private void OnButtonStartAllNowClick(object sender, RoutedEventArgs e)
        {
            MeasurementSignalList.Instance.MeasureDataManagementAccess.StartAllRecordersNow(false);
        }

        private void OnButtonStartAllTriggeredClick(object sender, RoutedEventArgs e)
        {
            MeasurementSignalList.Instance.MeasureDataManagementAccess.StartAllRecordersTriggered(false);
        }

        private void OnButtonInvokeAllStartTriggersClick(object sender, RoutedEventArgs e)
        {
            MeasurementSignalList.Instance.MeasureDataManagementAccess.InvokeAllRecorderStartTriggers();
        }

        private void OnButtonStopAllNowClick(object sender, RoutedEventArgs e)
        {
            MeasurementSignalList.Instance.MeasureDataManagementAccess.StopAllRecordersNow(false);
        }
    }
}
