using System.IO;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Wrapper Class to encapsulate access to recorder storage information.
    /// </summary>
    public class StorageInformationBaseAutomation
    {
        #region Private Properties
        /// <summary>
        /// Gets or sets the storage information to be wrapped.
        /// </summary>
        /// <value>The storage information.</value>
        private IRecorderStorageInformation StorageInformation { get; set; }
        #endregion

        #region Constructors

        /// <summary>
        /// The wrapper holds a reference to the storage information, so every property reads and
        /// writes it directly.
        /// </summary>
        internal StorageInformationBaseAutomation(IRecorderStorageInformation storageInformation)
        {
            StorageInformation = storageInformation;
        }

        #endregion
        #region Public Properties
        /// <summary>
        /// Gets or sets the state of the add2experiment flag.
        /// </summary>
        /// <value><see langword="true"/> if add to experiment is enabled, otherwise <see langword="false"/>.</value>
        public bool AddToExperimentEnabled
        {
            get { return StorageInformation.AddToExperimentEnabled; }
            set
            {
                StorageInformation.AddToExperimentEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the state of the automatic export flag.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if automatic export is enabled, otherwise <see langword="false"/>.
        /// </value>
        public bool AutomaticExportRecordingEnabled
        {
            get { return StorageInformation.AutomaticExportEnabled; }
            set { StorageInformation.AutomaticExportEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the status of the automatic naming flag.
        /// </summary>
        /// <value>
        /// <see langword="true"/> if automatic naming is enabled, otherwise <see langword="false"/>.
        /// </value>
        public bool AutomaticNamingEnabled
        {
            get { return StorageInformation.AutomaticNamingEnabled; }
            set { StorageInformation.AutomaticNamingEnabled = value; }
        }

        /// <summary>
        /// Gets or sets the minimal digit count for automatic naming.
        /// </summary>
        /// <value>The miniman digit count for automatic naming.</value>
        public int AutomaticNamingMinimumDigits
        {
            get { return StorageInformation.AutomaticNamingMinimunDigits; }
            set { StorageInformation.AutomaticNamingMinimunDigits = value; }
        }

        /// <summary>
        /// Gets or sets the start index for auomatic naming.
        /// </summary>
        /// <value>Value of the start index for automatic naming.</value>
        public int AutomaticNamingStartIndex
        {
            get { return StorageInformation.AutomaticNamingStartIndex; }
            set { StorageInformation.AutomaticNamingStartIndex = value; }
        }

        /// <summary>
        /// Gets or sets the status of the automatic save dialog flag.
        /// </summary>
        /// <value><see langword="true"/> if the automatic save dialog is enabled, otherwise <see langword="false"/>.</value>
        public bool AutomaticSaveDialogEnabled
        {
            get { return StorageInformation.AutomaticSaveDialogEnabled; }
            set { StorageInformation.AutomaticSaveDialogEnabled = value; }
        }

        /// <summary>
        /// Gets or sets filename for the next recording.
        /// </summary>
        /// <value>The filename for the next recording. Note, that the extension is optional.
        /// If no extension is set current file type is used in addition to the prefix.</value>
        /// <exception cref="System.ArgumentException">If the extension of the file name is not supported.</exception>
        public string BaseFileName
        {
            get
            {
                // The getter joins the prefix and the current extension. Example: prefix "Run01"
                // and extension ".abc" give "Run01.abc".
                return StorageInformation.FileNamePrefix + StorageInformation.RecordingFileExtension;
            }
            set
            {
                string baseFileName = value;
                // The extension is checked before the prefix is written, so an unsupported
                // extension throws and leaves both prefix and file type unchanged.
                if (Path.HasExtension(baseFileName))
                {
                    string extension = Path.GetExtension(baseFileName);
                    if (extension != null)
                    {
                        string description = FileTypeHelper.GetDescriptionForExtension(extension);
                        // An empty description means the extension is unsupported. A known
                        // extension switches the recording file type to match.
                        if (string.Empty != description)
                        {
                            StorageInformation.RecordingFileType = description;
                        }
                        else
                        {
                            throw new System.ArgumentException(
                                string.Format(Resources.stringUnsupportedFileExtension, baseFileName));
                        }
                    }
                }

                // Any directory part and extension are dropped. Example: "C:\Data\Run01.abc"
                // stores "Run01", and "Run01" alone also stores "Run01".
                StorageInformation.FileNamePrefix = Path.GetFileNameWithoutExtension(baseFileName);
            }
        }

        /// <summary>
        /// Gets or sets the description of the recording.
        /// </summary>
        /// <value>The description of the recording.</value>
        public string Description
        {
            get { return StorageInformation.Description; }
            set { StorageInformation.Description = value; }
        }

        /// <summary>
        /// Gets or sets the export path and filename for the automatic export file.
        /// </summary>
        /// <value>The export path and filename for the automatic export file.
        /// The file extension is optional. If not set it is automatically assigned from the file type.</value>
        /// <exception cref="System.ArgumentException">If the extension of the file name is not supported.</exception>
        public string ExportFullPath
        {
            get
            {
                char[] pathEndTrimCharacters = { '/', '\\' };
                // Trailing separators are trimmed so Path.Combine does not produce a doubled
                // separator. Example: "C:\Exports\" becomes "C:\Exports".
                string path = StorageInformation.AutomaticExportFolder.TrimEnd(pathEndTrimCharacters);
                string filename = StorageInformation.AutomaticExportFileNamePrefix;
                // The extension comes from the preview name, not from the stored prefix. Example:
                // folder "C:\Exports", prefix "Run" and preview "Run_001.abc" give
                // "C:\Exports\Run.abc".
                string extension = Path.GetExtension(StorageInformation.AutomaticExportFileNamePreview);
                if (string.Empty != extension)
                {
                    filename += extension;
                }

                return Path.Combine(path, filename);
            }

            set
            {
                string exportFullPath = value;
                // As in BaseFileName, the file type is validated and updated before the folder and
                // prefix change, so a rejected value changes nothing.
                if (Path.HasExtension(exportFullPath))
                {
                    string extension = Path.GetExtension(exportFullPath);
                    if (extension != null)
                    {
                        string description = FileTypeHelper.GetDescriptionForExtension(extension);

                        if (string.Empty != description)
                        {
                            StorageInformation.AutomaticExportFileType = description;
                        }
                        else
                        {
                            throw new System.ArgumentException(
                                string.Format(Resources.stringUnsupportedFileExtension, exportFullPath));
                        }
                    }
                }

                string path;
                // GetDirectoryName returns null when the value is null or a root, and the folder
                // is then stored as null. A bare file name yields an empty folder.
                path = Path.GetDirectoryName(exportFullPath);
                if (path != null)
                {
                    // The folder is stored without trailing separators, which matches the trimming
                    // in the getter.
                    path = path.TrimEnd(new char[] { '/', '\\' });
                }

                StorageInformation.AutomaticExportFolder = path;
                StorageInformation.AutomaticExportFileNamePrefix = Path.GetFileNameWithoutExtension(exportFullPath);
            }
        }

        /// <summary>
        /// Gets or sets Open In Measurement Data Pool flag.
        /// </summary>
        /// <value><see langword="true"/> if Open In Measurement Data Pool is enabled, otherwise <see langword="false"/>.
        /// </value>
        public bool OpenInMeasurementDataPoolEnabled
        {
            get
            {
                return StorageInformation.OpenInMeasurementDataPoolEnabled;
            }

            set
            {
                StorageInformation.OpenInMeasurementDataPoolEnabled = value;
            }
        }

        /// <summary>
        /// Gets the last created file.
        /// </summary>
        /// <value>The last created file.</value>
        public virtual string LastCreatedFile
        {
            // The base always returns an empty string; the property is virtual so derived wrappers
            // can report a real file.
            get { return string.Empty; }
        }

        #endregion
    }
}
