/*
 * A user control that holds the header and content elements for one trigger entry in TriggerView.
 * IsSelected is a dependency property so it can be bound and styled, while the header and content
 * are plain properties that raise PropertyChanged so the XAML picks up replaced elements.
 */
using System.Windows;
using System.Windows.Controls;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Interaction logic for TriggerViewElement.xaml
    /// </summary>
    public partial class TriggerViewElement : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with default metadata, so IsSelected starts as false.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(TriggerViewElement));

        private FrameworkElement header;
        private FrameworkElement content;

        #region public properties
        public bool IsSelected
        {
            get { return (bool) GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public FrameworkElement ElementHeader
        {
            get { return header; }
            // PropertyChanged is raised on every assignment, even when the same element is
            // assigned again.
            set
            {
                header = value;
                RaisePropertyChanged("ElementHeader");
            }
        }

        public FrameworkElement ElementContent
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
                RaisePropertyChanged("ElementContent");
            }
        }
        #endregion

        public TriggerViewElement()
        {
            InitializeComponent();
        }

        #region INotifyPropertyChanged implementation
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string paramName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(paramName));
        }
        #endregion
    }
}
