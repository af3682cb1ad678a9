/*
 * Dialog that lists the raster configurations for one variable, filtered by short name and
 * optionally limited to selected rasters. The filter text and the used-only switch both refresh
 * the list's default view, so FilterFunc runs again for every entry.
 */
using torneTec.MeasurementConfiguration.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;
using Windows = System.Windows;

namespace torneTec.MeasurementConfiguration.Control
{
    internal partial class SelectUsedRasters : Windows.Window
    {
        private string filter = string.Empty;
        private readonly VariableInfo vi;
        private bool onlyShowUsedRasters;

        public static int[] WindowPosition { get { return WindowPos; } }
        /// <summary>
        /// As with the other dialogs, this static array is shared by every instance through
        /// WindowPosition.
        /// </summary>
        private static readonly int[] WindowPos = new int[] { 200, 200, 250, 300 };

        public ObservableCollection<VariableInfo.RasterConfiguration> RasterConfigurations { get; private set; }

        public string Filter
        {
            get => filter;
            set { filter = value; CollectionViewSource.GetDefaultView(ListBoxRasters.ItemsSource).Refresh(); }
        }

        public bool OnlyShowUsedRasters
        {
            get => onlyShowUsedRasters;
            set { onlyShowUsedRasters = value; CollectionViewSource.GetDefaultView(ListBoxRasters.ItemsSource).Refresh(); }
        }

        public string VariableName { get => vi.DisplayName; }

        public SelectUsedRasters(VariableInfo vi, IEnumerable<VariableInfo.RasterConfiguration> availableRasters)
        {
            this.SetFrameAsOwner();
            this.vi = vi;
            RasterConfigurations = new ObservableCollection<VariableInfo.RasterConfiguration>(availableRasters);

            DataContext = this;
            InitializeComponent();
            // The filter is set on the view of RasterConfigurations after InitializeComponent,
            // once the list box exists.
            CollectionViewSource.GetDefaultView(RasterConfigurations).Filter = FilterFunc;
        }

        private bool FilterFunc(object obj)
        {
            var bFilter = false;
            // Entries without a raster are always hidden.
            if (obj is VariableInfo.RasterConfiguration rc && rc.Raster != null)
            {
                bFilter = rc.Raster.ShortName.ToLowerInvariant().Contains(Filter.ToLowerInvariant());
                // The used-only check runs after the name match, so an entry must pass both tests
                // to stay visible.
                if (OnlyShowUsedRasters && !rc.RasterSelected)
                {
                    bFilter = false;
                }
            }
            return bFilter;
        }
    }
}
