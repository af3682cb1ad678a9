// Stand-in for the maker's common framework assemblies: namespace torneTec.Visualization.
// HelpID: the help ids the property pages read (values are placeholders, distinct per id).

namespace torneTec.Visualization
{
    public enum HelpID
    {
        MeasurementConfiguration_StorageManagerConfiguration_File_AutomaticNamingMinimumDigitsEdit = 1,
        MeasurementConfiguration_StorageManagerConfiguration_File_AutomaticNamingStartEdit = 2,
        MeasurementConfiguration_StorageManagerConfiguration_File_DescriptionText = 3,
        MeasurementConfiguration_StorageManagerConfiguration_File_FileNameAutomaticNamingCheckBox = 4,
        MeasurementConfiguration_StorageManagerConfiguration_File_FileNamePrefixEdit = 5,
        MeasurementConfiguration_StorageManagerConfiguration_File_FileNamePreview = 6,
        MeasurementConfiguration_StorageManagerConfiguration_File_RecordingFileTypeCombobox = 7,
        MeasurementConfiguration_StorageManagerConfiguration_Org_AddToExperimentCheckBox = 8,
        MeasurementConfiguration_StorageManagerConfiguration_Org_AlwaysShowSaveDialogCheckBox = 9,
        MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportCheckBox = 10,
        MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportFileName = 11,
        MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportFileType = 12,
        MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportFolder = 13,
        MeasurementConfiguration_StorageManagerConfiguration_Org_AutomaticExportPreview = 14,
        MeasurementConfiguration_StorageManagerConfiguration_Org_OpenInMeasurementDataPoolCheckBox = 15,
        MeasurementConfiguration_StorageManagerConfiguration_Recorder_MeasurementTimestampsEnabled = 16,
    }
}
