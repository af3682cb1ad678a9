/*
 * Extends a WPF TextBox so that a bound Text value is pushed to its source on Enter or when focus
 * is lost, and reverted on Escape. It can also restrict input to digits or to characters that may
 * appear in a floating-point number. Typed text and pasted text pass through the same character
 * check. The paste handler is attached only while the control is loaded.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace torneTec.MeasurementConfiguration.Control
{
    /// <summary>
    /// Extends the behaviour of a textbox, mainly for binding the Text property.
    /// </summary>
    internal class TextBoxEx : TextBox
    {
        /// <summary>
        /// All accepts any input. Digit accepts only characters for which char.IsDigit is true.
        /// Float accepts only the characters 0-9, +, -, . and e/E.
        /// </summary>
        public enum Keys
        {
            All,
            Digit,
            Float
        }

        public Keys AllowedKeys { get; set; }

        public TextBoxEx()
        {
            AllowedKeys = Keys.All;

            AllowDrop = false;
            VerticalContentAlignment = VerticalAlignment.Center;

            KeyDown += OnTextBoxExKeyDown;
            PreviewKeyDown += OnPreviewTextBoxExKeyDown;
            LostKeyboardFocus += OnTextBoxExLostKeyboardFocus;
            PreviewTextInput += OnPreviewTextInput;
            Loaded += (_, _) =>
            {
                // The paste handler is attached when the control is loaded and removed when it is
                // unloaded, so it is active only while the control is loaded.
                DataObject.AddPastingHandler(this, OnPaste);
            };
            Unloaded += (_, _) =>
            {
                DataObject.RemovePastingHandler(this, OnPaste);
            };
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Non-string clipboard data yields null and is let through unchecked. A string is
            // rejected as a whole if any of its characters fails the check.
            var paste = (string)e.DataObject.GetData(typeof(string));
            if (!string.IsNullOrEmpty(paste) && !CheckCharacters(paste.ToCharArray()))
            {
                e.CancelCommand();
            }
        }



        private void OnTextBoxExLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var expr = GetBindingExpression(TextProperty);
            // Commits the edited text to the binding source when focus leaves; without a binding,
            // nothing happens.
            expr?.UpdateSource();
        }



        private void OnPreviewTextBoxExKeyDown(object sender, KeyEventArgs e)
        {
            // In Digit and Float modes, Space is blocked at the key level.
            if (e.Key == Key.Space)
            {
                if (AllowedKeys == Keys.Digit || AllowedKeys == Keys.Float)
                {
                    e.Handled = true;
                }
            }
        }



        private void OnTextBoxExKeyDown(object sender, KeyEventArgs e)
        {
            var expr = GetBindingExpression(TextProperty);
            if ((expr != null) && (e.Key == Key.Return))
            {
                expr.UpdateSource();
            }
            if ((expr != null) && (e.Key == Key.Escape))
            {
                // Escape discards the edit by reloading the text from the binding source.
                expr.UpdateTarget();
            }
        }


        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var charArray = e.Text.ToCharArray();
            if (!CheckCharacters(charArray))
                e.Handled = true;
        }

        /// <summary>
        /// Checks only which characters appear, not their order, so a string such as "1e-" passes
        /// in Float mode. An empty array passes in every mode.
        /// </summary>
        private bool CheckCharacters(char[] chars)
        {
            var result = true;
            if (AllowedKeys == Keys.Float
                && !chars.All("0123456789+-.eE".Contains))
            {
                result = false;
            }
            if (AllowedKeys == Keys.Digit
                && !chars.All(char.IsDigit))
            {
                result = false;
            }
            return result;
        }
    }
} // namespace torneTec.MeasurementConfiguration.Control
