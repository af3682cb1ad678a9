// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.Types.Serialization.
// SectionTreeStorage: a tree of named sections holding keyed values and sub-sections, written to and
// read back from an IDSSerialize stream as one XML element per section. Values keep their type
// (string, bool, numbers, DateTime; enums are stored as their underlying number); values of other
// types are stored as text. SerializationTreeSection: the section and key names the files use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using torneTec.Common.Serialization;

namespace torneTec.Common.Types.Serialization
{
    public class SectionTreeStorage
    {
        private static int lastId;

        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<SectionTreeStorage> subSections = new List<SectionTreeStorage>();

        public SectionTreeStorage()
            : this(string.Empty)
        {
        }

        public SectionTreeStorage(string sectionName)
        {
            SectionName = sectionName ?? string.Empty;
            UniqueID = Interlocked.Increment(ref lastId);
        }

        public string SectionName { get; }

        /// <summary>Identifies this section among all sections of the process.</summary>
        public int UniqueID { get; }

        public IEnumerable<KeyValuePair<string, object>> Values => values;

        public IEnumerable<SectionTreeStorage> SubSections => subSections.AsReadOnly();

        /// <summary>The value stored under the key, or null. Setting null removes the value.</summary>
        public object this[string key]
        {
            get
            {
                return values.TryGetValue(key, out object value) ? value : null;
            }

            set
            {
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
            }
        }

        public void AddSubSection(SectionTreeStorage section)
        {
            subSections.Add(section ?? throw new ArgumentNullException(nameof(section)));
        }

        /// <summary>The first direct sub-section with the name, or null.</summary>
        public SectionTreeStorage FindSection(string sectionName)
        {
            return subSections.FirstOrDefault(s => s.SectionName == sectionName);
        }

        /// <summary>The section with the unique id in this tree (this one included), or null.</summary>
        public SectionTreeStorage FindSection(int uniqueId)
        {
            if (UniqueID == uniqueId)
            {
                return this;
            }

            foreach (SectionTreeStorage section in subSections)
            {
                SectionTreeStorage found = section.FindSection(uniqueId);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>The value of the key in this section or, if absent, the first one found in its sub-sections.</summary>
        public object FindValue(string key)
        {
            object value = this[key];
            if (value != null)
            {
                return value;
            }

            foreach (SectionTreeStorage section in subSections)
            {
                value = section.FindValue(key);
                if (value != null)
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>Writes this section with its values and sub-sections to the stream.</summary>
        public void Serialize(IDSSerialize stream)
        {
            stream.WriteSection(ToXml().ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Replaces the values and sub-sections of this section by those of the next section of the stream
        /// (none when the stream holds no further section).
        /// </summary>
        public void Deserialize(IDSSerialize stream)
        {
            values.Clear();
            subSections.Clear();
            string text = stream.ReadSection();
            if (text != null)
            {
                Fill(XElement.Parse(text));
            }
        }

        private XElement ToXml()
        {
            var element = new XElement("Section", new XAttribute("Name", SectionName));
            foreach (KeyValuePair<string, object> pair in values)
            {
                TypeCode type = Convert.GetTypeCode(pair.Value);
                if (type == TypeCode.Object || type == TypeCode.DBNull || type == TypeCode.Empty)
                {
                    type = TypeCode.String;
                }

                element.Add(new XElement(
                    "Value",
                    new XAttribute("Key", pair.Key),
                    new XAttribute("Type", type),
                    Format(pair.Value, type)));
            }

            foreach (SectionTreeStorage section in subSections)
            {
                element.Add(section.ToXml());
            }

            return element;
        }

        private void Fill(XElement element)
        {
            foreach (XElement child in element.Elements())
            {
                if (child.Name == "Value")
                {
                    var type = (TypeCode)Enum.Parse(typeof(TypeCode), (string)child.Attribute("Type"));
                    values[(string)child.Attribute("Key")] = Parse(child.Value, type);
                }
                else if (child.Name == "Section")
                {
                    var section = new SectionTreeStorage((string)child.Attribute("Name"));
                    section.Fill(child);
                    subSections.Add(section);
                }
            }
        }

        private static string Format(object value, TypeCode type)
        {
            switch (type)
            {
                case TypeCode.Double:
                    return ((double)value).ToString("R", CultureInfo.InvariantCulture);
                case TypeCode.Single:
                    return ((float)value).ToString("R", CultureInfo.InvariantCulture);
                case TypeCode.DateTime:
                    return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
                default:
                    // Enums give their underlying number, other objects their text.
                    return value is Enum
                        ? Convert.ChangeType(value, type, CultureInfo.InvariantCulture).ToString()
                        : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object Parse(string text, TypeCode type)
        {
            if (type == TypeCode.DateTime)
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Names of the sections and keys of the measurement configuration section tree.</summary>
    public static class SerializationTreeSection
    {
        public const string Acquisition = "Acquisition";
        public const string Additional = "Additional";
        public const string DataLogger = "DataLogger";
        public const string DataLoggers = "DataLoggers";
        public const string DisplayedRasters = "DisplayedRasters";
        public const string DurationTrigger = "DurationTrigger";
        public const string DurationTriggers = "DurationTriggers";
        public const string EnabledHardwarePollingRasters = "EnabledHardwarePollingRasters";
        public const string HardwarePollingRaster = "HardwarePollingRaster";
        public const string MeasurementConfiguration = "MeasurementConfiguration";
        public const string OriginalPlatforms = "OriginalPlatforms";
        public const string PlatformTrigger = "PlatformTrigger";
        public const string PlatformTriggered = "PlatformTriggered";
        public const string PlatformTriggers = "PlatformTriggers";
        public const string Platforms = "Platforms";
        public const string Raster = "Raster";
        public const string Rasters = "Rasters";
        public const string Recorder = "Recorder";
        public const string Recorders = "Recorders";
        public const string SampleCountTriggers = "SampleCountTriggers";
        public const string SaveDisplayedData = "SaveDisplayedData";
        public const string SaveFlightRecorderData = "SaveFlightRecorderData";
        public const string SaveMeasurementBuffer = "SaveMeasurementBuffer";
        public const string SignalList = "SignalList";
        public const string StartCondition = "StartCondition";
        public const string StopCondition = "StopCondition";
        public const string StorageInformation = "StorageInformation";
        public const string Variable = "Variable";
        public const string VariableMapping = "VariableMapping";
        public const string VariableMappings = "VariableMappings";

        public static class Key
        {
            public const string Active = "Active";
            public const string AddToExperimentEnabled = "AddToExperimentEnabled";
            public const string AutoRepeatBehavior = "AutoRepeatBehavior";
            public const string AutoRepeatEnabled = "AutoRepeatEnabled";
            public const string AutomaticExportEnabled = "AutomaticExportEnabled";
            public const string AutomaticExportFileNamePrefix = "AutomaticExportFileNamePrefix";
            public const string AutomaticExportFileType = "AutomaticExportFileType";
            public const string AutomaticExportFolder = "AutomaticExportFolder";
            public const string AutomaticNamingEnabled = "AutomaticNamingEnabled";
            public const string AutomaticNamingMinimunDigits = "AutomaticNamingMinimunDigits";
            public const string AutomaticNamingStartIndex = "AutomaticNamingStartIndex";
            public const string AutomaticSaveDialogEnabled = "AutomaticSaveDialogEnabled";
            public const string AutomaticSignalConfigurationEnabled = "AutomaticSignalConfigurationEnabled";
            public const string BufferOverflowWarningEnabled = "BufferOverflowWarningEnabled";
            public const string BufferOverflowWarningTime = "BufferOverflowWarningTime";
            public const string Condition = "Condition";
            public const string DataLoggerName = "DataLoggerName";
            public const string DefaultRaster = "DefaultRaster";
            public const string Delay = "Delay";
            public const string Description = "Description";
            public const string DisplayName = "DisplayName";
            public const string DownsamplingFactor = "DownsamplingFactor";
            public const string Duration = "Duration";
            public const string Enabled = "Enabled";
            public const string FileNamePrefix = "FileNamePrefix";
            public const string FilteredRastersView = "FilteredRastersView";
            public const string MeasurementBufferSize = "MeasurementBufferSize";
            public const string MeasurementTimestampsEnabled = "MeasurementTimestampsEnabled";
            public const string MinimumSamplingPeriod = "MinimumSamplingPeriod";
            public const string MultiCaptureHistoryEnabled = "MultiCaptureHistoryEnabled";
            public const string Name = "Name";
            public const string NextUniqueKey = "NextUniqueKey";
            public const string OpenInMeasurementDataPoolEnabled = "OpenInMeasurementDataPoolEnabled";
            public const string OriginalRaster = "OriginalRaster";
            public const string Platform = "Platform";
            public const string PlatformDisplayName = "PlatformDisplayName";
            public const string PlatformName = "PlatformName";
            public const string Raster = "Raster";
            public const string Recorded = "Recorded";
            public const string RecordingCycleCount = "RecordingCycleCount";
            public const string RecordingFileType = "RecordingFileType";
            public const string RecordingStopWarningEnabled = "RecordingStopWarningEnabled";
            public const string RecordingStopWarningTime = "RecordingStopWarningTime";
            public const string SampleCount = "SampleCount";
            public const string SelectedTriggerRule = "SelectedTriggerRule";
            public const string Signal = "Signal";
            public const string SortAscending = "SortAscending";
            public const string SortedColumn = "SortedColumn";
            public const string StartAudioSignalEnabled = "StartAudioSignalEnabled";
            public const string StartTrigger = "StartTrigger";
            public const string StopAudioSignalEnabled = "StopAudioSignalEnabled";
            public const string StopTrigger = "StopTrigger";
            public const string Symbol = "Symbol";
            public const string TimeLimit = "TimeLimit";
            public const string Timeout = "Timeout";
            public const string TimeoutEnabled = "TimeoutEnabled";
            public const string TriggerDelay = "TriggerDelay";
            public const string Type = "Type";
            public const string UniqueIdentifier = "UniqueIdentifier";
            public const string UniqueKey = "UniqueKey";
            public const string UseDefaultRasterForParameters = "UseDefaultRasterForParameters";
            public const string WriteToFileEnabled = "WriteToFileEnabled";
        }
    }
}
