/*
 * A WPF validation rule that accepts a string only when it names exactly one symbol, as parsed by
 * DsDaqTCCWrapper.ValidateCondition, and otherwise reports the resource message
 * stringSymbolNameInvalid.
 */
using System;
using System.Windows.Controls;
using torneTec.Common.DaqTCC;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Control
{
    class ValidationRuleSymbolName : ValidationRule
    {
        private bool IsValidSymbolName(string symbolName)
        {
            string[] symbols;
            // symbols is read only after ValidateCondition succeeds; an expression that parses
            // into several symbols, or into one symbol that differs from the whole input, is
            // rejected.
            return DsDaqTCCWrapper.ValidateCondition(symbolName, out symbols) && symbols.Length == 1 && symbols[0] == symbolName;
        }

        public override ValidationResult Validate(Object value, System.Globalization.CultureInfo cultureInfo)
        {
            String symbolName = (String)value;
            if (!this.IsValidSymbolName(symbolName))
            {
                return new ValidationResult(false, Resources.stringSymbolNameInvalid);
            }
            return ValidationResult.ValidResult;
        }
    }
}
