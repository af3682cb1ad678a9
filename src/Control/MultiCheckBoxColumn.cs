using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Column of the variables list for one raster container: each cell shows the variable's rasters of the container
    /// (<see cref="SelectedRasters"/>): one check box per displayed raster, checking a box measures the variable in
    /// that raster, unchecking removes the signal; the variable's other rasters; a button to configure them all.
    /// </summary>
    internal class MultiCheckBoxColumn : GridViewColumn, IDisposable
    {
        /// <summary>
        /// This subscribes to the container's displayed rasters. Dispose must be called to
        /// unsubscribe, otherwise the container keeps this column alive through the handler.
        /// </summary>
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
            // A new selector has no cached template, so WPF selects and builds every cell again.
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
            // For example "Name: R1, R2". With no displayed rasters the header is just "Name: ".
            Header = RasterContainer.DisplayName + ": " + string.Join(", ", RasterContainer.DisplayedRasters.Select(raster => raster.ShortName));
        }

        /// <summary>
        /// Gives the rasters view to the variables whose raster container can configure rasters, none to the others.
        /// </summary>
        private class RastersTemplateSelector : DataTemplateSelector
        {
            private readonly IRasterContainer rasterContainer;
            private DataTemplate template;

            public RastersTemplateSelector(IRasterContainer rasterContainer)
            {
                this.rasterContainer = rasterContainer;
            }

            /// <summary>
            /// The template is built lazily once per selector and shared by all eligible rows.
            /// Other items get null and show no cell content.
            /// </summary>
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
                var view = new FrameworkElementFactory(typeof(SelectedRasters));
                // A binding without a path binds to the row's item itself, which the converter
                // turns into its raster configuration.
                view.SetBinding(FrameworkElement.DataContextProperty, new Binding { Converter = new RastersConfigurationConverter(rasterContainer) });
                return new DataTemplate { VisualTree = view };
            }
        }

        /// <summary>
        /// Converts a variable to the configuration of its rasters of the raster container.
        /// </summary>
        private class RastersConfigurationConverter : IValueConverter
        {
            private readonly IRasterContainer rasterContainer;

            public RastersConfigurationConverter(IRasterContainer rasterContainer)
            {
                this.rasterContainer = rasterContainer;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Anything other than a VariableInfo converts to null. The binding is one-way, so
                // ConvertBack is never expected.
                return (value as VariableInfo)?.GetRastersConfiguration(rasterContainer);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
