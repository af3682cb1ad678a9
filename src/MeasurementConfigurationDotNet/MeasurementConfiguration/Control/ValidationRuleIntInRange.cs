/*
 * A WPF validation rule that accepts a boxed int lying between MinValue and MaxValue inclusive;
 * the bounds default to the full int range.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace torneTec.MeasurementConfiguration.Control
{
    class ValidationRuleIntInRange : ValidationRule
    {
        public ValidationRuleIntInRange()
        {
            this.MinValue = int.MinValue;
            this.MaxValue = int.MaxValue;
        }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            // The value must be a boxed int, because unboxing any other type throws.
            int result = (int)value;
            if ((result < this.MinValue) || (result > this.MaxValue))
            {
                return new ValidationResult(false, String.Empty);
            }
            return ValidationResult.ValidResult;
        }
    }
}
