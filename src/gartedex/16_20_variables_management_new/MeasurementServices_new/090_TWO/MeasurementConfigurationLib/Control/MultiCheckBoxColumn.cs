using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Column of the variables list for one raster container: each cell shows one check box per displayed raster
    /// of the container; checking a box measures the variable in that raster, unchecking removes the signal.
    /// </summary>
    internal class MultiCheckBoxColumn : GridViewColumn, IDisposable
    {
        public MultiCheckBoxColumn(IRasterContainer rasterContainer)
        {
            RasterContainer = rasterContainer;
            RasterContainer.DisplayedRasters.RegisterCollectionChanged(OnDisplayedRastersChanged);
            UpdateHeader();
            CreateTemplateSelector();
        }

        public IRasterContainer RasterContainer { get; }

        public IPlatform Platform => RasterContainer.Platform;

        /// <summary>
        /// Sets a new cell template selector, so that the cells are created again (e.g. after the raster source of a
        /// variable changed).
        /// </summary>
        public void CreateTemplateSelector()
        {
            CellTemplateSelector = new RastersTemplateSelector(RasterContainer);
        }

        public void Dispose()
        {
            RasterContainer.DisplayedRasters.UnregisterCollectionChanged(OnDisplayedRastersChanged);
        }

        private void OnDisplayedRastersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateHeader();
        }

        private void UpdateHeader()
        {
            Header = RasterContainer.DisplayName + ": " + string.Join(", ", RasterContainer.DisplayedRasters.Select(raster => raster.ShortName));
        }

        /// <summary>
        /// Gives the check box template to the variables whose raster container can configure rasters, none to the others.
        /// </summary>
        private class RastersTemplateSelector : DataTemplateSelector
        {
            private readonly IRasterContainer rasterContainer;
            private DataTemplate template;

            public RastersTemplateSelector(IRasterContainer rasterContainer)
            {
                this.rasterContainer = rasterContainer;
            }

            public override DataTemplate SelectTemplate(object item, DependencyObject container)
            {
                if (item is VariableInfo info && info.CanConfigureRasters(rasterContainer.Platform))
                {
                    return template ??= CreateTemplate();
                }
                return null;
            }

            private DataTemplate CreateTemplate()
            {
                var checkBox = new FrameworkElementFactory(typeof(CheckBox));
                checkBox.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0));
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(VariableInfo.RasterConfiguration.RasterSelected)) { Mode = BindingMode.TwoWay });
                checkBox.SetBinding(UIElement.IsEnabledProperty, new Binding(nameof(VariableInfo.RasterConfiguration.RasterSelectionAllowed)));
                checkBox.SetBinding(FrameworkElement.ToolTipProperty, new Binding(nameof(VariableInfo.RasterConfiguration.ToolTip)));

                var panel = new FrameworkElementFactory(typeof(StackPanel));
                panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

                var items = new FrameworkElementFactory(typeof(ItemsControl));
                items.SetValue(ItemsControl.ItemsPanelProperty, new ItemsPanelTemplate(panel));
                items.SetValue(ItemsControl.ItemTemplateProperty, new DataTemplate { VisualTree = checkBox });
                items.SetBinding(ItemsControl.ItemsSourceProperty, new Binding { Converter = new DisplayedRastersConverter(rasterContainer) });

                return new DataTemplate { VisualTree = items };
            }
        }

        /// <summary>
        /// Converts a variable to the configurations of the displayed rasters of the raster container.
        /// </summary>
        private class DisplayedRastersConverter : IValueConverter
        {
            private readonly IRasterContainer rasterContainer;

            public DisplayedRastersConverter(IRasterContainer rasterContainer)
            {
                this.rasterContainer = rasterContainer;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return (value as VariableInfo)?.GetRastersConfiguration(rasterContainer)?.DisplayedRasters;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
