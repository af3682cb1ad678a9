/*
 * Checks a name typed into an input dialog and returns an error message, or null when the name is
 * acceptable.
 */
using System.Collections.Generic;
using torneTec.ControlDesk.Windows.Dialogs.InputDialog;

namespace torneTec.MeasurementConfiguration.Helpers
{
    internal class UniqueNameValidationProvider : IInputValidationProvider
    {
        private readonly List<string> blackList;
        private readonly string specifyNewName;
        private readonly string specifyUniqueName;

        public UniqueNameValidationProvider(List<string> blackList, string specifyNewName, string specifyUniqueName)
        {
            this.blackList = blackList;
            this.specifyNewName = specifyNewName;
            this.specifyUniqueName = specifyUniqueName;
        }

        public string Validate(string value)
        {
            // Null, empty or whitespace-only input gets the message asking for a new name.
            if (string.IsNullOrWhiteSpace(value))
            {
                return this.specifyNewName;
            }

            // The check is exact and case-sensitive on the trimmed value, so " A " matches "A" but
            // "a" does not.
            return this.blackList.Contains(value.Trim()) ? this.specifyUniqueName : null;
        }
    }
}
