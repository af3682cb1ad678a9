/*
 * A recorder that saves the measurement buffer. It always reports buffer saving as enabled, keeps
 * a fixed display name and holds its own extended storage information. The timestamps option is
 * stored in that storage information object, and StorageInformation returns the same object, so a
 * change made through either member is seen by both.
 */
using System;
using System.ComponentModel;
using torneTec.Common.Core;
using torneTec.Common.ExceptionHandling;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Serialize;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.Serializing;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager.Recording
{
    /// <summary>
    /// Attributes on the members below set display names, categories, sort order and help pages for
    /// the property grid from resource keys.
    /// </summary>
    internal class BufferRecorder : Recorder
    {
        /// <summary>
        /// Created once in the constructor and never replaced, so every read shares one instance.
        /// </summary>
        private readonly IRecorderStorageInformationExtended storageInformationExtended;

        /// <summary>
        /// The name is set through the base property because this class's own Name setter throws.
        /// </summary>
        public BufferRecorder(Acquisition acquisition, UInt64 uniqueKey = 0) : base(acquisition, uniqueKey)
        {
            base.Name = Properties.Resources.MEASUREMENTCONFIGURATION_DISPLAYNAME_SAVEMEASUREMENTBUFFERSTORAGE;
            this.storageInformationExtended = new RecorderStorageInformationExtended();
        }

        #region IRecorder Members

        #region properties

        /// <summary>
        /// Fixed at true and hidden from the property grid; this recorder offers no way to turn
        /// buffer saving off.
        /// </summary>
        [Browsable(false)]
        public override bool SaveMeasurementBufferEnabled
        {
            get
            {
                return true;
            }
        }
#pragma warning disable S3885 // "Assembly.Load" should be used
        /// <summary>
        /// Read-only in practice: assigning Name throws InvalidOperationException, so the name set
        /// in the constructor stays.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERNAME", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERNAME", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [SortOrder(800)]
        [HelpID(HelpPageItem.RecorderName)]
        public override string Name
#pragma warning restore S3885 // "Assembly.Load" should be used
        {
            get { return base.Name; }
            set { throw new InvalidOperationException(); }
        }

#pragma warning disable S3885 // "Assembly.Load" should be used
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_MEASUREMENTTIMESTAMPSENABLED", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_MEASUREMENTTIMESTAMPSENABLED", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [DependencyInvokeBinding(nameof(State), RecorderState.Disabled)]
        [SortOrder(640)]
        [HelpID(HelpPageItem.RecorderMeasurementTimestampsEnabled)]
        public override bool MeasurementTimestampsEnabled
#pragma warning restore S3885 // "Assembly.Load" should be used
        {
            get { return this.storageInformationExtended.MeasurementTimestampsEnabled; }
            // Raises the change notification on every assignment, even when the value is
            // unchanged, and each assignment marks the experiment as modified.
            set
            {
                this.storageInformationExtended.MeasurementTimestampsEnabled = value;
                this.RaisePropertyChangedCaller(nameof(this.MeasurementTimestampsEnabled));
                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

#pragma warning disable S3885 // "Assembly.Load" should be used
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources")]
        [HelpID(HelpPageItem.RecorderStorageInformation)]
        [SortOrder(300)]
        public override IRecorderStorageInformation StorageInformation
#pragma warning restore S3885 // "Assembly.Load" should be used
        {
            // Returns the extended object under its base interface type; it is the same instance
            // that MeasurementTimestampsEnabled writes to.
            get
            {
                return this.storageInformationExtended;
            }
        }

        #endregion
        #endregion
    }
}
