/*
 * Doubles every underscore in string values, which is how WPF escapes access-key markers;
 * non-string values, including null, pass through, and ConvertBack returns its input unchanged.
 */
using System;
using System.Windows.Data;

namespace torneTec.MeasurementConfiguration.Control
{

	internal class PreserveUnderscoresConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			object result = value;

			if (value is string)
			{
				// For example, "a_b" becomes "a__b".
				result = (value as string).Replace ("_", "__");
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{ 
			return value;
		}
	}
}
