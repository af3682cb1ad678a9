/*
 * Adds a measurement timestamps flag to the recording storage settings. It is stored, notified and
 * marked as an experiment change in the same way as the inherited settings, and it is bound in the
 * property grid to the recorder state value Inactive.
 */
using torneTec.Common.MeasurementConfiguration;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using System.ComponentModel;

namespace torneTec.MeasurementConfiguration.Manager.Recording;

[TypeConverter(typeof(ExpandableObjectConverter))]
internal class RecorderStorageInformationExtended : RecorderStorageInformation, IRecorderStorageInformationExtended
{
    private bool measurementTimestampsEnabled;

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_MEASUREMENTTIMESTAMPSENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_MEASUREMENTTIMESTAMPSENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [DependencyInvokeBinding("State", RecorderState.Inactive)]
    [SortOrder(640)]
    [HelpID((int)HelpID.MeasurementConfiguration_StorageManagerConfiguration_Recorder_MeasurementTimestampsEnabled)]
    public bool MeasurementTimestampsEnabled
    {
        get
        {
            return this.measurementTimestampsEnabled;
        }

        set
        {
            this.measurementTimestampsEnabled = value;
            // Uses nameof, so renaming the property keeps the notification name in step; the
            // inherited setters pass literal strings.
            this.RaisePropertyChangedCaller(nameof(this.MeasurementTimestampsEnabled));
            // Runs on every assignment, even when the value is unchanged.
            ProjectExperiment.Instance.SetExperimentModified();
        }
    }
}
