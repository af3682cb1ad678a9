/*
 * Dialog for choosing which rasters of a container are displayed, and in what order. It copies the
 * container's displayed rasters and the remaining rasters into two working lists. Show and hide
 * move the selected rasters between these lists, and up and down reorder the displayed list.
 * Nothing reaches the container until OK refills its displayed collection in place. Whether a
 * command is available depends on which list box last got focus, and showing is capped by a
 * project-wide maximum.
 */
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace torneTec.MeasurementConfiguration.Control
{
    public partial class SelectDisplayedRasters : Window
    {
        private readonly int maxRasters;
        /// <summary>
        /// Both list boxes can hold a selection at once, so the commands use the list box that last
        /// got focus to decide which list the user is working in.
        /// </summary>
        private ListBox latestSelectedListBox;
        private string filter = string.Empty;

        public static int[] WindowPosition { get { return WindowPos; } }
        public int MaximumNumberOfDisplayedRasters { get { return maxRasters; } }

        public DelegateCommand ShowCommand { get; private set; }
        public DelegateCommand HideCommand { get; private set; }
        public DelegateCommand UpCommand { get; private set; }
        public DelegateCommand DownCommand { get; private set; }
        public DelegateCommand OkCommand { get; private set; }
        public ObservableCollection<IRaster> AvailableRasters { get; private set; }
        public ObservableCollection<IRaster> DisplayedRasters { get; private set; }
        public IRasterContainer RasterContainer { get; private set; }

        /// <summary>
        /// The static array is handed out as is through WindowPosition, so an element changed by a
        /// caller is seen by every instance.
        /// </summary>
        private static readonly int[] WindowPos = new int[] { 200, 200, 500, 400 };

        public string Filter
        {
            get => filter;
            set
            {
                filter = value;
                // Refresh makes the view run FilterFunc again over every available raster, so the
                // list follows the new text at once.
                CollectionViewSource.GetDefaultView(ListBoxAvailable.ItemsSource).Refresh();
            }
        }
        public SelectDisplayedRasters(IRasterContainer rasterContainer)
        {
            this.SetFrameAsOwner();
            DataContext = this;
            RasterContainer = rasterContainer;

            // For showing a default background. In case the software is running on a remote client our background is black.
            Background = new SolidColorBrush(SystemColors.ControlColor);

            DisplayedRasters = new ObservableCollection<IRaster>(RasterContainer.DisplayedRasters);
            // Except removes rasters that are already displayed and also drops duplicates; for
            // rasters A, B, C with B displayed, the available list is A, C.
            AvailableRasters = new ObservableCollection<IRaster>(RasterContainer.Rasters.AsEnumerable().Except(DisplayedRasters));

            ShowCommand = new DelegateCommand(ShowExecute, ShowCanExecute);
            HideCommand = new DelegateCommand(HideExecute, HideCanExecute);
            UpCommand = new DelegateCommand(UpExecute, UpCanExecute);
            DownCommand = new DelegateCommand(DownExecute, DownCanExecute);
            OkCommand = new DelegateCommand(OkExecute);

            var projectProperties = (ServiceAccess.GetService<IMeasurementConfigurationProperties>());
            // The limit is read once, so a changed project setting only applies to dialogs opened
            // later.
            maxRasters = projectProperties.MaximumNumberOfDisplayedRasters;

            InitializeComponent();
            // This runs after InitializeComponent because ListBoxAvailable and its ItemsSource
            // exist only from then on.
            CollectionViewSource.GetDefaultView(ListBoxAvailable.ItemsSource).Filter = FilterFunc;
        }

        #region show

        private void ShowExecute()
        {
            // The selection is copied first because removing items from AvailableRasters changes
            // SelectedItems during the loop; shown rasters are appended at the end of the
            // displayed list.
            foreach (var item in ListBoxAvailable.SelectedItems.OfType<IRaster>().ToArray())
            {
                DisplayedRasters.Add(item);
                AvailableRasters.Remove(item);
            }
        }

        private bool ShowCanExecute()
        {
            var sourceIsAvailableListBox = ListBoxAvailable.Equals(latestSelectedListBox);
            var availableListBoxSelectionCount = ListBoxAvailable.SelectedItems.Count;
            var displayedRastersCount = DisplayedRasters.Count;

            // The whole selection must fit under the limit: with a maximum of 4 and 3 displayed,
            // selecting 2 gives 5 and is refused, while selecting 1 gives 4 and is allowed.
            return sourceIsAvailableListBox && availableListBoxSelectionCount > 0 && !(availableListBoxSelectionCount + displayedRastersCount > maxRasters);
        }
        #endregion

        #region hide

        private void HideExecute()
        {
            // The selection is copied for the same reason as in ShowExecute; hidden rasters go to
            // the end of the available list, not back to their earlier place.
            foreach (var item in ListBoxDisplayed.SelectedItems.OfType<IRaster>().ToArray())
            {
                AvailableRasters.Add(item);
                DisplayedRasters.Remove(item);
            }
        }

        private bool HideCanExecute()
        {
            var sourceIsDisplayedListBox = ListBoxDisplayed.Equals(latestSelectedListBox);
            var displayedListBoxSelectionCount = ListBoxDisplayed.SelectedItems.Count;
            return sourceIsDisplayedListBox && displayedListBoxSelectionCount > 0;
        }
        #endregion

        #region up
        private void UpExecute()
        {
            // SelectedIndex is the first selected item; the index > 0 check also skips -1, which
            // means nothing is selected.
            var index = ListBoxDisplayed.SelectedIndex;
            if (index > 0)
            {
                DisplayedRasters.Move(index, index - 1);
            }
        }

        private bool UpCanExecute()
        {
            var sourceIsDisplayedListBox = ListBoxDisplayed.Equals(latestSelectedListBox);
            var selectedIndex = ListBoxDisplayed.SelectedIndex;
            var displayedListBoxSelectionCount = ListBoxDisplayed.SelectedItems.Count;

            // Moving is allowed only for exactly one selected item that is not already first.
            return sourceIsDisplayedListBox && displayedListBoxSelectionCount == 1 && selectedIndex > 0;
        }
        #endregion

        #region down
        private void DownExecute()
        {
            var index = ListBoxDisplayed.SelectedIndex;
            if (index < DisplayedRasters.Count - 1)
            {
                DisplayedRasters.Move(index, index + 1);
            }
        }

        private bool DownCanExecute()
        {
            var sourceIsDisplayedListBox = ListBoxDisplayed.Equals(latestSelectedListBox);
            var selectedIndex = ListBoxDisplayed.SelectedIndex;
            var displayedListBoxSelectionCount = ListBoxDisplayed.SelectedItems.Count;

            // The selected item must not already be last: with 3 displayed rasters, index 2
            // disables the command.
            return sourceIsDisplayedListBox && displayedListBoxSelectionCount == 1 && selectedIndex < DisplayedRasters.Count - 1;
        }
        #endregion

        #region ok
        private void OkExecute()
        {
            // Only an ObservableCollection is written back. Otherwise the dialog closes without
            // DialogResult true and without marking the experiment modified.
            if (RasterContainer.DisplayedRasters is ObservableCollection<IRaster> rasters)
            {
                // only clear and refill the ObservableCollection to prevent losing binding to ui
                rasters.Clear();
                foreach (var item in DisplayedRasters)
                {
                    rasters.Add(item);
                }
                DialogResult = true;
                // The experiment is flagged as modified only when the displayed list was actually
                // rewritten.
                ProjectExperiment.Instance.SetExperimentModified();
            }
            Close();
        }
        #endregion

        #region filter

        private bool FilterFunc(object item)
        {
            var raster = item as IRaster;
            // The match is a case-insensitive substring test, so "ab" matches "XAB1". An empty
            // filter keeps every raster, and items that are not IRaster are hidden.
            return raster == null ? false : raster.ShortName.ToLowerInvariant().Contains(Filter.ToLowerInvariant());
        }

        #endregion

        private void OnListBoxGotFocus(object sender, RoutedEventArgs e)
        {
            // A sender that is not a ListBox leaves null here, which disables all four list
            // commands.
            latestSelectedListBox = sender as ListBox;
        }
    }
}
