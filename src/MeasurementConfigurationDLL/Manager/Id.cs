namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// Identifier definitions inside the bar control name space.
    /// </summary>
    internal static class Id
    {
        /// <summary>
        /// Identifier definitions inside the help name space.
        /// </summary>
        internal static class Help
        {
            /// <summary>
            /// The 'Activate' action for the data logger.
            /// </summary>
            internal const string DataLoggerActivate = @"MeasurementConfiguration.DataLogger.Activate";

            /// <summary>
            /// The 'Deactivate' action for the data logger.
            /// </summary>
            internal const string DataLoggerDeactivate = @"MeasurementConfiguration.DataLogger.Deactivate";

            /// <summary>
            /// The 'Remove' action for the data logger.
            /// </summary>
            internal const string DataLoggerRemove = @"MeasurementConfiguration.DataLogger.Remove";

            /// <summary>
            /// The 'Start' action for the data logger.
            /// </summary>
            internal const string DataLoggerStart = @"MeasurementConfiguration.DataLogger.Start";

            /// <summary>
            /// The 'Stop' action for the data logger.
            /// </summary>
            internal const string DataLoggerStop = @"MeasurementConfiguration.DataLogger.Stop";

            /// <summary>
            /// The 'Add' action for the data logger module.
            /// </summary>
            internal const string DataLoggerAdd = @"MeasurementConfiguration.DataLogger.Add";
            
            /// <summary>
            /// The 'Remove' action for the duration trigger.
            /// </summary>
            internal const string DurationTriggerRemove = @"MeasurementConfiguration.DurationTrigger.Remove";

            /// <summary>
            /// The 'Add' action for the duration trigger module.
            /// </summary>
            internal const string DurationTriggerAdd = @"MeasurementConfiguration.DurationTrigger.Add";

            /// <summary>
            /// The 'Remove' action for the host trigger.
            /// </summary>
            internal const string HostTriggerRemove = @"MeasurementConfiguration.HostTrigger.Remove";

            /// <summary>
            /// The 'Add' action for the host trigger module.
            /// </summary>
            internal const string HostTriggerAdd = @"MeasurementConfiguration.HostTrigger.Add";

            /// <summary>
            /// The 'MeasureAllContinuously' action for the platform module.
            /// </summary>
            internal const string PlatformMeasureAllContinuously = @"MeasurementConfiguration.Platform.MeasureAllContinuously";

            /// <summary>
            /// The 'MeasureAllTriggered' action for the platform module.
            /// </summary>
            internal const string PlatformMeasureAllTriggered = @"MeasurementConfiguration.Platform.MeasureAllTriggered";

            /// <summary>
            /// The 'AddHardwarePollingRaster' action for the platform module.
            /// </summary>
            internal const string PlatformAddHardwarePollingRaster = @"MeasurementConfiguration.Platform.AddHardwarePollingRaster";

            /// <summary>
            /// The 'SelectDisplayedRasters' action for the platform module.
            /// </summary>
            internal const string PlatformSelectDisplayedRasters = @"MeasurementConfiguration.Platform.SelectDisplayedRasters";

            /// <summary>
            /// The 'FilteredRasterView' action for the platform module.
            /// </summary>
            internal const string PlatformFilteredRasterView = @"MeasurementConfiguration.Platform.FilteredRasterView";

            /// <summary>
            /// The 'Remove' action for the platform trigger.
            /// </summary>
            internal const string PlatformTriggerRemove = @"MeasurementConfiguration.PlatformTrigger.Remove";

            /// <summary>
            /// The 'Add' action for the platform trigger module.
            /// </summary>
            internal const string PlatformTriggerAdd = @"MeasurementConfiguration.PlatformTrigger.Add";

            /// <summary>
            /// The 'Remove' action for the platform trigger variable mapping.
            /// </summary>
            internal const string PlatformTriggerVariableMappingRemove = @"MeasurementConfiguration.PlatformTrigger.VariableMapping.Remove";
            
            /// <summary>
            /// The 'SelectInVsc' action for the platform trigger variable mapping.
            /// </summary>
            internal const string PlatformTriggerVariableMappingSelectInVsc = @"MeasurementConfiguration.PlatformTrigger.VariableMapping.SelectInVsc";
            
            /// <summary>
            /// The 'ShowProperties' action.
            /// </summary>
            internal const string Properties = @"MeasurementConfiguration.Properties";

            /// <summary>
            /// The 'RemoveHardwarePollingRaster' action for the raster.
            /// </summary>
            internal const string RasterRemoveHardwarePollingRaster = @"MeasurementConfiguration.Raster.RemoveHardwarePollingRaster";

            /// <summary>
            /// The 'SetAsDefault' action for the raster.
            /// </summary>
            internal const string RasterSetAsDefault = @"MeasurementConfiguration.Raster.SetAsDefault";

            /// <summary>
            /// The 'Remove' action for the recorder.
            /// </summary>
            internal const string RecorderRemove = @"MeasurementConfiguration.Recorder.Remove";

            /// <summary>
            /// The 'ImportSignals' action for the recorder module.
            /// </summary>
            internal const string RecorderImportSignals = @"MeasurementConfiguration.Recorder.ImportSignals";

            /// <summary>
            /// The 'Export' action for the recorder module.
            /// </summary>
            internal const string RecorderExport = @"MeasurementConfiguration.Recorder.Export";

            /// <summary>
            /// The 'Create' action for the recorder module.
            /// </summary>
            internal const string RecorderCreate = @"MeasurementConfiguration.Recorder.Create";
            
            /// <summary>
            /// The 'Import' action for the recorder module.
            /// </summary>
            internal const string RecorderImport = @"MeasurementConfiguration.Recorder.Import";
           
            /// <summary>
            /// The 'Remove' action for the sample count trigger.
            /// </summary>
            internal const string SampleCountTriggerRemove = @"MeasurementConfiguration.SampleCountTrigger.Remove";

            /// <summary>
            /// The 'Add' action for the sample count trigger module.
            /// </summary>
            internal const string SampleCountTriggerAdd = @"MeasurementConfiguration.SampleCountTrigger.Add";

            /// <summary>
            /// The 'MeasureContinuously' action for the triggered raster module.
            /// </summary>
            internal const string TriggeredRasterMeasureContinuously = @"MeasurementConfiguration.TriggeredRaster.MeasureContinuously";

            /// <summary>
            /// The 'MeasureTriggered' action for the triggered raster module.
            /// </summary>
            internal const string TriggeredRasterMeasureTriggered = @"MeasurementConfiguration.TriggeredRaster.MeasureTriggered";

            /// <summary>
            /// The 'AutoRepeat' action for the triggered raster module.
            /// </summary>
            internal const string TriggeredRasterAutoRepeat = @"MeasurementConfiguration.TriggeredRaster.AutoRepeat";

            /// <summary>
            /// The 'Start' action for the triggered raster module.
            /// </summary>
            internal const string TriggeredRasterStart = @"MeasurementConfiguration.TriggeredRaster.Start";

            /// <summary>
            /// The 'Stop' action for the triggered raster module.
            /// </summary>
            internal const string TriggeredRasterStop = @"MeasurementConfiguration.TriggeredRaster.Stop";

            /// <summary>
            /// The 'AddAdditionalRaster' action for the triggered raster module.
            /// </summary>
            internal const string TriggeredRasterAddAdditionalRaster = @"MeasurementConfiguration.TriggeredRaster.AddAdditionalRaster";

            /// <summary>
            /// The 'RemoveAdditionalRaster' action for the triggered raster module.
            /// </summary>
            internal const string TriggeredRasterRemoveAdditionalRaster = @"MeasurementConfiguration.TriggeredRaster.RemoveAdditionalRaster";

            /// <summary>
            /// The 'SetAsDefault' action for the Triggered Raster Link.
            /// </summary>
            internal const string TriggeredRasterSetAsDefault = "MeasurementConfiguration.TriggeredRaster.SetAsDefault";

            /// <summary>
            /// The 'SwitchTrigger' action for the Triggered Raster Link.
            /// </summary>
            internal const string TriggerLinkSwitchTrigger = "MeasurementConfiguration.TriggerLink.SwitchTrigger";
        }
    }
}
