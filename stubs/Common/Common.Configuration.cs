// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Configuration.
// The settings store is the host's (stand-in: SettingsStore); here its interfaces.

namespace torneTec.Common.Configuration
{
    public interface IReadSettings
    {
        /// <summary>The value of the key in the section, or the default when there is none.</summary>
        int ReadInt32(string section, string key, int defaultValue);

        double ReadFloat64(string section, string key, double defaultValue);

        string ReadString(string section, string key, string defaultValue);
    }

    public interface IWriteSettings
    {
        void WriteInt32(string section, string key, int value);

        void WriteFloat64(string section, string key, double value);
    }
}
