// Stand-in for the host's settings store (torneTec.Common.Configuration): values by section and key, kept in
// a text file of "section|key=value" lines that each write stores again.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using torneTec.Common.Configuration;

namespace torneTec.Host
{
    public class SettingsStore : IReadSettings, IWriteSettings
    {
        private readonly string file;
        private readonly SortedDictionary<string, string> values = new SortedDictionary<string, string>();

        public SettingsStore(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        values[line.Substring(0, separator)] = line.Substring(separator + 1);
                    }
                }
            }
        }

        public int ReadInt32(string section, string key, int defaultValue)
        {
            return values.TryGetValue(section + "|" + key, out string text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        public double ReadFloat64(string section, string key, double defaultValue)
        {
            return values.TryGetValue(section + "|" + key, out string text) && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : defaultValue;
        }

        public string ReadString(string section, string key, string defaultValue)
        {
            return values.TryGetValue(section + "|" + key, out string text) ? text : defaultValue;
        }

        public void WriteInt32(string section, string key, int value) => Write(section, key, value.ToString(CultureInfo.InvariantCulture));

        public void WriteFloat64(string section, string key, double value) => Write(section, key, value.ToString("R", CultureInfo.InvariantCulture));

        private void Write(string section, string key, string value)
        {
            values[section + "|" + key] = value;
            var lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in values)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }

            File.WriteAllLines(file, lines);
        }
    }
}
