using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.ControlDesk.MeasureDataManagementInterfaces;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// Helper class to get all supported file types.
    /// </summary>
    internal class FileTypeHelper
    {
        /// <summary>
        /// Gets the export filter.
        /// </summary>
        /// <value>The export filter.</value>
        public static string ExportFilter
        {
            // Never null: a missing service or a null filter both give an empty string.
            get
            {
                return ServiceAccess.GetService<IMeasurementFileTypeInformation>()?.ExportFilter ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the streaming filter.
        /// </summary>
        /// <value>The streaming filter.</value>
        public static string StreamingFilter
        {
            get
            {
                // Same fallback as ExportFilter: a missing service or a null value gives an empty
                // string.
                return ServiceAccess.GetService<IMeasurementFileTypeInformation>()?.StreamingFilter ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the description for extension.
        /// </summary>
        /// <param name="extension">The extension.</param>
        /// <returns>the description</returns>
        public static string GetDescriptionForExtension(string extension)
        {
            // A missing service or an unknown extension gives an empty string instead of null, so
            // callers need no null check.
            return ServiceAccess.GetService<IMeasurementFileTypeInformation>()?.GetDescriptionForExtension(extension) ?? string.Empty;
        }
    }
}
