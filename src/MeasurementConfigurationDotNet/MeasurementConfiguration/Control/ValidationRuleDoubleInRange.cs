/*
 * A WPF validation rule that accepts a boxed double lying between MinValue and MaxValue inclusive;
 * the bounds default to the full double range.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace torneTec.MeasurementConfiguration.Control
{
    class ValidationRuleDoubleInRange : ValidationRule
    {
        public ValidationRuleDoubleInRange()
        {
            this.MinValue = double.MinValue;
            this.MaxValue = double.MaxValue;
        }

        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            // The value must be a boxed double, because unboxing any other type throws.
            double result = (double)value;
            if ((result < this.MinValue) || (result > this.MaxValue))
            {
               // Fails with an empty message; for example, with bounds 0 and 10 the value 10
               // passes and 10.5 fails.
               return new ValidationResult(false, String.Empty);
            }
            return ValidationResult.ValidResult;
        }
    }
}
