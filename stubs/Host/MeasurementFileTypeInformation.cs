// Stand-in for the host's measurement file-type information (the file types that the recording server writes and
// exports). The recording type is MF4; the export types are MF4, CSV and MAT. The filters are file-dialog filters
// ("description|pattern|..."); a type's description names its pattern, e.g. "MF4 file (*.mf4)".
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.Host
{
    public class MeasurementFileTypeInformation : IMeasurementFileTypeInformation
    {
        private static readonly string[] RecordingTypes = { "mf4" };
        private static readonly string[] ExportTypes = { "mf4", "csv", "mat" };

        public string ExportFilter => Filter(ExportTypes);

        public string StreamingFilter => Filter(RecordingTypes);

        /// <summary>The description of the file type with the extension (with or without its dot); empty if unknown.</summary>
        public string GetDescriptionForExtension(string extension)
        {
            string type = extension.TrimStart('.').ToLowerInvariant();
            return ExportTypes.Contains(type) ? Description(type) : string.Empty;
        }

        private static string Description(string type) => $"{type.ToUpperInvariant()} file (*.{type})";

        private static string Filter(IEnumerable<string> types) => string.Join("|", types.Select(type => $"{Description(type)}|*.{type}"));
    }
}
