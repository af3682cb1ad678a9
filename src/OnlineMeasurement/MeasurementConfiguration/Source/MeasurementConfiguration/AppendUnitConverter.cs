using System;
using System.Windows.Data;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// This converter is used in the extended view, where a textbox is used to edit the full scale
    /// and offset values.
    /// Units are written back and thus are displayed in the textbox, they have to be removed from the
    /// value before changing the value.
    /// </summary>
    public class AppendUnitConverter : IValueConverter
    {
        /// <summary>
        /// Parameter carries the unit text and must not be null. Example: value 10 with parameter
        /// "V" gives "10 V".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var unit = parameter.ToString();

            return value + " " + unit;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var unit = parameter.ToString();

            var s = value.ToString();
            // Strips the unit that Convert appended. The separating space stays, which
            // NumberStyles.Float accepts as trailing white space, so "10 V" becomes "10 " and
            // parses as 10.
            if (s.EndsWith(unit))
            {
                s = s.Substring(0, s.Length - unit.Length);
            }

            double d;
            if (double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out d))
            {
                return d;
            }

            // Text that does not parse is handed back unchanged instead of a double.
            return value;
        }
    }
}
