/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace torneTec.MeasurementConfiguration.Control
{
    public partial class SelectedRasters : UserControl
    {
        public SelectedRasters()
        {
            InitializeComponent();
        }
    }
}
