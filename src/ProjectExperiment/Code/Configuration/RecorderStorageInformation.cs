/*
 * Holds the storage settings for recordings and automatic export, as edited in a property grid,
 * and keeps two read-only file name previews in step with them. Each setter stores its value,
 * recomputes the previews it affects, raises a change notification and marks the shared experiment
 * as modified. Setters that validate drop bad input silently, or throw ArgumentException when
 * automation is active. Previews come from GetPreviewFile, which joins a prefix, an optional
 * zero-padded start index and an extension parsed from the selected file type text. The static
 * helpers pick a file type entry out of a '|'-separated filter and resolve a bare or rooted path
 * against the experiment storage directory.
 */
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.OsUtilities.FileSystem;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Manager.Recording;

/// <summary>
/// ExpandableObjectConverter lets a property grid show an instance as an expandable node whose
/// properties can be edited in place.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
internal class RecorderStorageInformation : PropertyChangedBase, IRecorderStorageInformation
{
    private const string DefaultExtensionString = ".mf4";
    /// <summary>
    /// The token searched for inside filter descriptions to choose the default recording and export
    /// file types.
    /// </summary>
    private const string PrimaryDataFormat = "mf4";
    private bool automaticSaveDialogEnabled;
    private bool automaticExportEnabled;
    private bool openInMeasurementDataPoolEnabled;
    private bool addToExperimentEnabled = true;
    private string automaticExportFileNamePrefix = string.Empty;
    private string automaticExportFileNamePreview = string.Empty;
    private string automaticExportFolder = string.Empty;
    /// <summary>
    /// This initial value is replaced in the constructor by the export filter entry that contains
    /// the primary format.
    /// </summary>
    private string automaticExportFileType = ".mat";
    private string recordingFileType = string.Empty;
    private bool automaticNamingEnabled = true;
    /// <summary>
    /// With the default of 3, a start index of 1 appears as "001" in both previews.
    /// </summary>
    private int automaticNamingMinimunDigits = 3;
    private int automaticNamingStartIndex = 1;
    private string description = string.Empty;
    private string fileNamePrefix = "rec";
    /// <summary>
    /// Both previews stay empty after construction until a setter that calls an Update method runs.
    /// </summary>
    private string fileNamePreview = string.Empty;

    public RecorderStorageInformation()
    {
        // The file types are full filter description entries, not bare extensions; the extension
        // properties parse them later.
        this.automaticExportFileType = DefaultExportFileType;
        this.recordingFileType = DefaultRecordingFileType;
    }

    public static string DefaultExportFileType
    {
        get
        {
            // Returns an empty string if no export filter description contains the primary format
            // token.
            return GetFileType(FileTypeHelper.ExportFilter, PrimaryDataFormat);
        }
    }

    public static string DefaultRecordingFileType
    {
        get
        {
            return GetFileType(FileTypeHelper.StreamingFilter, PrimaryDataFormat);
        }
    }

    /// <summary>
    /// Expects a filter in "description|pattern|description|pattern" form, so stepping by 2 checks
    /// only the descriptions and returns the first one containing the extension as a substring, or
    /// an empty string. For example, "A (*.mf4)|*.mf4|B (*.mat)|*.mat" with "mat" gives "B
    /// (*.mat)". A null filter throws on Split.
    /// </summary>
    public static string GetFileType(string filter, string extension)
    {
        string extensionFilter = string.Empty;
        string[] filterStrings = filter.Split('|');
        for (int i = 0; i < filterStrings.Length; i += 2)
        {
            string entry = filterStrings[i];
            if (entry.Contains(extension))
            {
                extensionFilter = entry;
                break;
            }
        }

        return extensionFilter;
    }

    /// <summary>
    /// Resolves only rooted paths and bare names that contain no '\' or '/'. Any other relative
    /// path returns an empty string, and no folder is created for it.
    /// </summary>
    public static string MakeAbsoluteMeasurementPath(string path)
    {
        string absolutePath = string.Empty;
        if (Path.IsPathRooted(path) || (!path.Contains('\\') && !path.Contains('/')))
        {
            // Path without ('\', '\\' or '/') is handled as file name.
            string? pathExtension = Path.GetExtension(path);
            if (pathExtension != null)
            {
                // The extension without its dot selects the storage directory, so "run001.mf4" is
                // placed under the directory for "mf4". A name without an extension passes an
                // empty string.
                pathExtension = pathExtension.TrimStart('.');
                // Path.Combine returns the second argument unchanged when it is rooted, so a
                // rooted path keeps its own location here.
                absolutePath = Path.Combine(ProjectExperiment.Instance.GetExperimentStorageDirectory(pathExtension), path);
                // GetDirectoryName returns null for a root path, in which case no directory is
                // created.
                string? absolutePathDirectory = Path.GetDirectoryName(absolutePath);
                if (absolutePathDirectory != null)
                {
                    // Creates full directory path including subfolder.
                    _ = Directory.CreateDirectory(absolutePathDirectory);
                }
            }
        }

        return absolutePath;
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_ADDTOEXPERIMENT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_ADDTOEXPERIMENT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Org_AddToExperimentCheckBox)]
    [SortOrder(60)]
    public bool AddToExperimentEnabled
    {
        get
        {
            return this.addToExperimentEnabled;
        }

        // Like the other setters without validation, this one has no equality check, so assigning
        // the current value still raises a notification and marks the experiment modified.
        set
        {
            this.addToExperimentEnabled = value;
            this.RaisePropertyChanged("AddToExperimentEnabled");
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_ALWAYSASKBEFORESTORINGDATA", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_ALWAYSASKBEFORESTORINGDATA", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Org_AlwaysShowSaveDialogCheckBox)]
    [SortOrder(10)]
    public bool AutomaticSaveDialogEnabled
    {
        get
        {
            return this.automaticSaveDialogEnabled;
        }

        set
        {
            this.automaticSaveDialogEnabled = value;
            this.RaisePropertyChanged("AutomaticSaveDialogEnabled");
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyMaster("0D58F748-E09B-4c85-ADFE-7EB13CE8F8D8", true)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportCheckBox)]
    [SortOrder(50)]
    public bool AutomaticExportEnabled
    {
        get
        {
            return this.automaticExportEnabled;
        }

        set
        {
            this.automaticExportEnabled = value;
            this.RaisePropertyChanged("AutomaticExportEnabled");
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFILENAMEPREFIX", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFILENAMEPREFIX", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyBinding("0D58F748-E09B-4c85-ADFE-7EB13CE8F8D8", true)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportFileName)]
    [SortOrder(40)]
    public string AutomaticExportFileNamePrefix
    {
        get
        {
            return this.automaticExportFileNamePrefix;
        }

        set
        {
            // Rejects null and any value containing a character that is invalid in a file name. An
            // empty string is accepted. On rejection the field, the preview and the modified state
            // stay unchanged.
            if ((value != null) && !PathUtility.GetInvalidFileNameChars().Any(c => value.Contains(c)))
            {
                this.automaticExportFileNamePrefix = value;
                this.UpdateExportFileNamePreview();
                this.RaisePropertyChanged("AutomaticExportFileNamePrefix");
                ProjectExperiment.Instance.SetExperimentModified();
            }
            else
            {
                // Outside automation the rejected value is discarded without any feedback from
                // this setter.
                if (Common.Automation.AutomationFlag.IsAutomated)
                {
                    throw new ArgumentException();
                }
            }
        }
    }

    /// <summary>
    /// Has no setter; its value changes only through UpdateExportFileNamePreview.
    /// </summary>
    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFILENAMEPREVIEW", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFILENAMEPREVIEW", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyBinding("0D58F748-E09B-4c85-ADFE-7EB13CE8F8D8", true)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportPreview)]
    [SortOrder(20)]
    public string AutomaticExportFileNamePreview
    {
        get
        {
            return this.automaticExportFileNamePreview;
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFOLDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFOLDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyBinding("0D58F748-E09B-4c85-ADFE-7EB13CE8F8D8", true)]
    [SortOrder(30)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportFolder)]
    [Editor(typeof(SelectFolderControl), typeof(System.Drawing.Design.UITypeEditor))]
    public string AutomaticExportFolder
    {
        get
        {
            return this.automaticExportFolder;
        }

        set
        {
            // Checks only for invalid path characters, so separators and drive letters pass.
            // Spaces are trimmed after the check, so " C:\out " is stored as "C:\out".
            if ((value != null) && !PathUtility.GetInvalidPathChars().Any(c => value.Contains(c)))
            {
                this.automaticExportFolder = value.Trim(' ');
                // The preview is built with an empty folder, so it does not show the folder that
                // was just set.
                this.UpdateExportFileNamePreview();
                this.RaisePropertyChanged("AutomaticExportFolder");
                ProjectExperiment.Instance.SetExperimentModified();
            }
            else
            {
                if (Common.Automation.AutomationFlag.IsAutomated)
                {
                    throw new ArgumentException();
                }
            }
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFILETYPE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_AUTOMATICEXPORTFILETYPE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyBinding("0D58F748-E09B-4c85-ADFE-7EB13CE8F8D8", true)]
    [SortOrder(29)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportFileType)]
    [TypeConverter(typeof(SelectAutoExportFileType))]
    public string AutomaticExportFileType
    {
        get
        {
            return this.automaticExportFileType;
        }

        set
        {
            // Any string is accepted; AutomaticExportFileExtension derives the extension from it
            // whenever it is read.
            this.automaticExportFileType = value;

            // The same renaming scheme is used, only the data format filter is changed.
            this.UpdateExportFileNamePreview();
            this.RaisePropertyChanged("AutomaticExportFileType");
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICNAMING", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_AUTOMATICNAMING", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyMaster("C435BE83-78E7-4e8e-AC64-68BD73BF3189", true)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_File_FileNameAutomaticNamingCheckBox)]
    [SortOrder(120)]
    public bool AutomaticNamingEnabled
    {
        get
        {
            return this.automaticNamingEnabled;
        }

        set
        {
            // The naming toggle affects both previews, since both call GetPreviewFile, which reads
            // this flag.
            this.automaticNamingEnabled = value;
            this.UpdateFileNamePreview();
            this.UpdateExportFileNamePreview();
            this.RaisePropertyChanged("AutomaticNamingEnabled");
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICNAMINGMINIMUNDIGITSCOUNT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_AUTOMATICNAMINGMINIMUNDIGITSCOUNT", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyBinding("C435BE83-78E7-4e8e-AC64-68BD73BF3189", true)]
    [SortOrder(100)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_File_AutomaticNamingMinimumDigitsEdit)]
    [RangeCheck(1, 10)]
    public int AutomaticNamingMinimunDigits
    {
        get
        {
            return this.automaticNamingMinimunDigits;
        }

        set
        {
            // Accepts 1 to 10, matching the RangeCheck attribute; 0, negative values and values
            // above 10 are rejected.
            if ((value > 0) && (value <= 10))
            {
                this.automaticNamingMinimunDigits = value;
                this.UpdateFileNamePreview();
                this.UpdateExportFileNamePreview();
                this.RaisePropertyChanged("AutomaticNamingMinimunDigits");
                ProjectExperiment.Instance.SetExperimentModified();
            }
            else
            {
                if (Common.Automation.AutomationFlag.IsAutomated)
                {
                    throw new ArgumentException();
                }
            }
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_RECORDINGFILETYPE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_RECORDINGFILETYPE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [SortOrder(95)]
    [TypeConverter(typeof(SelectRecordingFileType))]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_File_RecordingFileTypeCombobox)]
    public string RecordingFileType
    {
        get
        {
            return this.recordingFileType;
        }

        set
        {
            // Only the recording preview depends on this type, so the export preview is not
            // recomputed.
            this.recordingFileType = value;
            this.UpdateFileNamePreview();
            this.RaisePropertyChanged("RecordingFileType");
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }

    [Browsable(false)]
    public string RecordingFileExtension
    {
        get
        {
            // Parsed on every read, so it always follows the current recording file type text.
            return ParseExtension(this.recordingFileType);
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_AUTOMATICNAMINGSTARTINDEX", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_AUTOMATICNAMINGSTARTINDEX", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyBinding("C435BE83-78E7-4e8e-AC64-68BD73BF3189", true)]
    [SortOrder(110)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_File_AutomaticNamingStartEdit)]
    [RangeCheck(1, int.MaxValue)]
    public int AutomaticNamingStartIndex
    {
        get
        {
            return this.automaticNamingStartIndex;
        }

        set
        {
            // Any positive value up to int.MaxValue is accepted. Both previews use this index, so
            // both are recomputed.
            if (value > 0)
            {
                this.automaticNamingStartIndex = value;
                this.UpdateFileNamePreview();
                this.UpdateExportFileNamePreview();
                this.RaisePropertyChanged("AutomaticNamingStartIndex");
                ProjectExperiment.Instance.SetExperimentModified();
            }
            else
            {
                if (Common.Automation.AutomationFlag.IsAutomated)
                {
                    throw new ArgumentException();
                }
            }
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_DESCRIPTION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_DESCRIPTION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [SortOrder(80)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_File_DescriptionText)]
    [Editor(typeof(MultilineEditControl), typeof(System.Drawing.Design.UITypeEditor))]
    public string Description
    {
        get
        {
            return this.description;
        }

        set
        {
            // Stored as given, with no check for null or length.
            this.description = value;
            this.RaisePropertyChanged("Description");
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_FILENAMEPREFIX", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_FILENAMEPREFIX", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_File_FileNamePrefixEdit)]
    [SortOrder(140)]
    public string FileNamePrefix
    {
        get
        {
            return this.fileNamePrefix;
        }

        set
        {
            // Uses the same file-name character check as the export prefix, so a separator
            // character cannot be part of the prefix.
            if ((value != null) && !PathUtility.GetInvalidFileNameChars().Any(c => value.Contains(c)))
            {
                this.fileNamePrefix = value;
                this.UpdateFileNamePreview();
                this.RaisePropertyChanged("FileNamePrefix");
                ProjectExperiment.Instance.SetExperimentModified();
            }
            else
            {
                if (Common.Automation.AutomationFlag.IsAutomated)
                {
                    throw new ArgumentException();
                }
            }
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_FILENAMEPREVIEW", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_FILENAMEPREVIEW", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_File_FileNamePreview)]
    [SortOrder(90)]
    public string FileNamePreview
    {
        // Read-only; recomputed by UpdateFileNamePreview whenever the prefix, file type, naming
        // toggle, digit count or start index changes.
        get
        {
            return this.fileNamePreview;
        }
    }

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION_OPENINMEASUREMENTDATAPOOL", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION_OPENINMEASUREMENTDATAPOOL", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Org_OpenInMeasurementDataPoolCheckBox)]
    [SortOrder(70)]
    public bool OpenInMeasurementDataPoolEnabled
    {
        get
        {
            return this.openInMeasurementDataPoolEnabled;
        }

        set
        {
            this.openInMeasurementDataPoolEnabled = value;
            this.RaisePropertyChanged("OpenInMeasurementDataPoolEnabled");
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }

    [Browsable(false)]
    public string AutomaticExportFileExtension
    {
        get
        {
            // For an export type such as "MATLAB (*.mat)", this gives ".mat".
            return ParseExtension(this.automaticExportFileType);
        }
    }

    /// <summary>
    /// Builds a name from prefix, padded index and extension. For example, prefix "rec", extension
    /// ".mf4", index 7 and 3 minimum digits give "rec007.mf4". Longer numbers are not cut, so 12345
    /// gives "rec12345.mf4". With automatic naming off, the index is left out and the result is
    /// "rec.mf4".
    /// </summary>
    public string GetPreviewFile(string folder, string prefix, string extension, int countIndex)
    {
        string previewFile;
        if (this.AutomaticNamingEnabled)
        {
            // Invariant culture keeps the digits independent of the current locale.
            string index = countIndex.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Create number in file name by filling leading gaps with zeros.
            if (index.Length < this.automaticNamingMinimunDigits)
            {
                index = index.PadLeft(this.automaticNamingMinimunDigits, '0');
            }

            previewFile = prefix + index + extension;
        }
        else
        {
            previewFile = prefix + extension;
        }

        // Only a non-empty folder is prepended. The class's own previews always pass an empty
        // folder, so they show only the file name.
        if (string.Empty != folder)
        {
            previewFile = Path.Combine(folder, previewFile);
        }

        return previewFile;
    }

    /// <summary>
    /// Takes the text after the last '.' and removes ')'. For example, "MDF 4 (*.mf4)" splits into
    /// a last part "mf4)", which gives ".mf4". A description with several patterns yields the last
    /// one, and a text without a dot yields "." followed by the whole text with ')' removed.
    /// </summary>
    private static string ParseExtension(string fileType)
    {
        string extension = DefaultExtensionString;
        string[] split = fileType.Split('.');
        if (split.Any())
        {
            extension = "." + split.Last().Replace(")", string.Empty);
        }

        return extension;
    }

    private void UpdateFileNamePreview()
    {
        // Uses the start index, so the preview shows the first name a recording would receive
        // under the current settings.
        this.fileNamePreview = this.GetPreviewFile(string.Empty, this.fileNamePrefix, this.RecordingFileExtension, this.automaticNamingStartIndex);
        this.RaisePropertyChanged("FileNamePreview");
    }

    private void UpdateExportFileNamePreview()
    {
        // Shares the naming toggle, digit count and start index with the recording preview; only
        // the prefix and the extension source differ.
        this.automaticExportFileNamePreview = this.GetPreviewFile(string.Empty, this.automaticExportFileNamePrefix, this.AutomaticExportFileExtension, this.automaticNamingStartIndex);
        this.RaisePropertyChanged("AutomaticExportFileNamePreview");
    }
}
