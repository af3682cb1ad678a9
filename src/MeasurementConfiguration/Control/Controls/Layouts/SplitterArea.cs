/*
 * Lays out two content areas on either side of a 3-pixel GridSplitter, stacked as rows or side by
 * side as columns, and remembers the layout across sessions through the settings service. The
 * constructor reads the stored orientation and relative splitter ratios, converts them into star
 * lengths, and builds the grid definitions for the current direction. When the orientation is
 * toggled by double-clicking the splitter or pressing Enter on it, the ratio that was dragged in
 * the old orientation is captured first and the grid is then rebuilt. Whenever the first content
 * element changes size, both ratios are recomputed from the actual sizes and written back to the
 * settings.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using torneTec.Common.Configuration;
using torneTec.Common.Types.Utilities;
using Grid = System.Windows.Controls.Grid;
using GridSplitter = System.Windows.Controls.GridSplitter;

namespace torneTec.MeasurementConfiguration.Control
{
    internal class SplitterArea : Grid
    {
        public SplitterArea()
        {
            splitter.HorizontalAlignment = HorizontalAlignment.Stretch;
            splitter.VerticalAlignment = VerticalAlignment.Stretch;
            // Double-clicking the splitter switches between the row and column layouts; Enter does
            // the same through OnKeyDown.
            splitter.MouseDoubleClick += (s, e) =>
            {
                ToggleDirection();
            };
            splitter.KeyDown += OnKeyDown;

            // Children are added once here and never removed; Arrange only moves them between rows
            // and columns.
            Children.Add(firstGrid);
            Children.Add(splitter);
            Children.Add(secondGrid);

            // While the splitter has keyboard focus, it is drawn with a red background, so the
            // user can see that Enter will toggle it.
            var setter = new Setter();
            setter.Property = BackgroundProperty;
            setter.Value = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Red);
            var trigger = new Trigger();
            trigger.Property = IsFocusedProperty;
            trigger.Value = true;
            trigger.Setters.Add(setter);
            var style = new Style();
            style.Triggers.Add(trigger);
            splitter.Style = style;

            // InitDefaults must run before Arrange, because Arrange reads the star lengths and the
            // direction that InitDefaults sets.
            InitDefaults();
            Arrange();
        }


        private void InitDefaults()
        {
            var service = ServiceAccess.GetService<IReadSettings>();
            // If nothing is stored, the layout defaults to rows with each ratio at 0.5. A stored
            // ratio r becomes r* and (1 - r)* star lengths; for example, 0.3 gives the first pane
            // 30% and the second 70% of the space left after the 3-pixel splitter track.
            direction = (GridResizeDirection)service.ReadInt32("MeasurementConfiguration", "MainSplitterOrientation", (int)GridResizeDirection.Rows);
            RelativeRowSplitterPos = service.ReadFloat64("MeasurementConfiguration", "RelativeRowSplitterPos", .5d);
            RelativeColSplitterPos = service.ReadFloat64("MeasurementConfiguration", "RelativeColSplitterPos", .5d);
            starRowsTop = new GridLength(RelativeRowSplitterPos, GridUnitType.Star);
            starRowsBottom = new GridLength(1 - RelativeRowSplitterPos, GridUnitType.Star);
            starColumnsLeft = new GridLength(RelativeColSplitterPos, GridUnitType.Star);
            starColumnsRight = new GridLength(1 - RelativeColSplitterPos, GridUnitType.Star);
        }


        /// <summary>
        /// Runs on every ActualHeight or ActualWidth change of the First element. Only the ratio
        /// for the current direction is refreshed from the layout, but both ratios are written. A
        /// missing write service is skipped silently.
        /// </summary>
        private void SerializeSplitterPos()
        {
            CalculateRelativeSplitterPos();
            var service = ServiceAccess.GetService<IWriteSettings>();
            service?.WriteFloat64("MeasurementConfiguration", "RelativeRowSplitterPos", RelativeRowSplitterPos);
            service?.WriteFloat64("MeasurementConfiguration", "RelativeColSplitterPos", RelativeColSplitterPos);
        }


        /// <summary>
        /// Setting the direction first stores the ratio of the layout that is still active and only
        /// then switches. Arrange clears the row and column definitions that
        /// CalculateRelativeSplitterPos reads, so this order cannot be reversed.
        /// </summary>
        public GridResizeDirection Direction
        {
            get { return direction; }
            set
            {
                SaveRuntimeSplitterPos();
                direction = value;
                Arrange();
            }
        }


        /// <summary>
        /// Refreshes the star lengths of the current direction only, so each orientation keeps its
        /// own last dragged split for when the user toggles back to it.
        /// </summary>
        private void SaveRuntimeSplitterPos()
        {
            if(GridResizeDirection.Columns == Direction)
            {
                CalculateRelativeSplitterPos();
                starColumnsLeft = new GridLength(RelativeColSplitterPos, GridUnitType.Star);
                starColumnsRight = new GridLength(1 - RelativeColSplitterPos, GridUnitType.Star);
            }
            else if (GridResizeDirection.Rows == Direction)
            {
                CalculateRelativeSplitterPos();
                starRowsTop = new GridLength(RelativeRowSplitterPos, GridUnitType.Star);
                starRowsBottom = new GridLength(1 - RelativeRowSplitterPos, GridUnitType.Star);
            }
        }


        /// <summary>
        /// Reads indexes 0 and 2 because index 1 is the splitter track. For example, heights of 200
        /// and 600 give 200 / 800 = 0.25. If the total is zero, as before the first layout pass,
        /// the previous ratio is kept, which avoids a division by zero.
        /// </summary>
        private void CalculateRelativeSplitterPos()
        {
            if (GridResizeDirection.Rows == Direction)
            {
                var height1 = RowDefinitions[0].ActualHeight;
                var height2 = RowDefinitions[2].ActualHeight;
                if (height1 + height2 > 0)
                    RelativeRowSplitterPos = height1 / (height1 + height2);
            }
            else if (GridResizeDirection.Columns == Direction)
            {
                var width1 = ColumnDefinitions[0].ActualWidth;
                var width2 = ColumnDefinitions[2].ActualWidth;
                if (width1 + width2 > 0)
                    RelativeColSplitterPos = width1 / (width1 + width2);
            }
        }

        private double RelativeColSplitterPos { get; set; }


        private double RelativeRowSplitterPos { get; set; }


        /// <summary>
        /// Subscribes the size listeners that persist the splitter position, then makes the value
        /// the only child of the first pane.
        /// </summary>
        public FrameworkElement First
        {
            set
            {
                DependencyPropertyDescriptor.FromProperty(ActualHeightProperty, typeof(FrameworkElement)).AddValueChanged(value, (s, e) => SerializeSplitterPos());
                DependencyPropertyDescriptor.FromProperty(ActualWidthProperty, typeof(FrameworkElement)).AddValueChanged(value, (s, e) => SerializeSplitterPos());

                firstGrid.Children.Clear();
                firstGrid.Children.Add(value);
            }
        }


        public FrameworkElement Second
        {
            set
            {
                secondGrid.Children.Clear();
                secondGrid.Children.Add(value);
            }
        }


        /// <summary>
        /// The setter handles the layout change; the new orientation is then stored as its integer
        /// enum value under the same key that InitDefaults reads.
        /// </summary>
        public void ToggleDirection()
        {
            Direction = Direction == GridResizeDirection.Columns ? GridResizeDirection.Rows : GridResizeDirection.Columns;
            ServiceAccess.GetService<IWriteSettings>().WriteInt32("MeasurementConfiguration", "MainSplitterOrientation", (int)Direction);

        }


        /// <summary>
        /// Only the collection for the current direction is filled, so the other axis has a single
        /// implicit row or column. Both the Row and Column attached values are set on all three
        /// children, which resets the positions left over from the other orientation.
        /// </summary>
        private void Arrange()
        {
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();

            if (Direction == GridResizeDirection.Columns)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = starColumnsLeft });
                // The fixed 3-pixel track holds the splitter, and the two star columns share the
                // rest of the width.
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Pixel) });
                ColumnDefinitions.Add(new ColumnDefinition { Width = starColumnsRight });

                SetRow(firstGrid, 0);
                SetRow(splitter, 0);
                SetRow(secondGrid, 0);
                SetColumn(firstGrid, 0);
                SetColumn(splitter, 1);
                SetColumn(secondGrid, 2);
            }
            if (Direction == GridResizeDirection.Rows)
            {
                RowDefinitions.Add(new RowDefinition { Height = starRowsTop });
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Pixel) });
                RowDefinitions.Add(new RowDefinition { Height = starRowsBottom });

                SetColumn(firstGrid, 0);
                SetColumn(splitter, 0);
                SetColumn(secondGrid, 0);
                SetRow(firstGrid, 0);
                SetRow(splitter, 1);
                SetRow(secondGrid, 2);
            }
        }

        private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
                ToggleDirection();
        }

        /// <summary>
        /// Star lengths for each orientation are kept separately and survive toggles between the
        /// two orientations.
        /// </summary>
        private GridLength starRowsTop;
        private GridLength starRowsBottom;
        private GridLength starColumnsLeft;
        private GridLength starColumnsRight;

        private GridResizeDirection direction;
        private readonly Grid firstGrid = new Grid();
        private readonly Grid secondGrid = new Grid();

        private readonly GridSplitter splitter = new GridSplitter();
    }
} // namespace torneTec.MeasurementConfiguration.Control
