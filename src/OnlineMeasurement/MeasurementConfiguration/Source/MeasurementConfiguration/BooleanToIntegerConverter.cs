using System;
using System.Windows.Data;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// This converter is is used in the expanded view, where a textbox is used to edit the full scale, offset and bucket size.
    /// If the value is set to default the borders should be turned off.
    /// </summary>
    public class BooleanToIntegerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed true yields the parameter. False, null or any non-bool value gives 0.
            if ((value is bool) && ((bool)value))
            {
                return parameter;
            }

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter: ConvertBack always returns null.
            return null;
        }
    }
}
