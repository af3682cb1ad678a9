using System;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// This class defines constant strings for the feature names.
    /// </summary>
    internal class FeatureDefinitionConstants
    {
       /// <summary>
       /// Constant for the Feature SetDefaultRaster
       /// </summary>
       public const String Feature_SetDefaultRaster = "MeasurementConfiguration.SetDefaultRaster";
       
       /// <summary>
       /// Constant for the Feature SaveAllModifications
       /// </summary>
       public const String Feature_SaveAllModifications = "MeasurementConfiguration.SaveAllModifications";

       /// <summary>
       /// Constant for the Feature RemoveAdditionalRaster
       /// </summary>
       public const String Feature_RemoveAdditionalRaster = "MeasurementConfiguration.RemoveAdditionalRaster";

       /// <summary>
       /// Constant for the Feature ModifySignalList
       /// </summary>
       public const String Feature_ModifySignalList = "MeasurementConfiguration.ModifySignalList";

       /// <summary>
       /// Constant for the Feature ModifyRecorderSignals
       /// </summary>
       public const String Feature_ModifyRecorderSignals = "MeasurementConfiguration.ModifyRecorderSignals";

       /// <summary>
       /// Constant for the Feature CreateRecorder
       /// </summary>
       public const String Feature_CreateRecorder = "MeasurementConfiguration.CreateRecorder";

       /// <summary>
       /// Constant for the Feature CreatePlatformTrigger
       /// </summary>
       public const String Feature_CreatePlatformTrigger = "MeasurementConfiguration.CreatePlatformTrigger";

       /// <summary>
       /// Constant for the Feature CreateAdditionalRaster
       /// </summary>
       public const String Feature_CreateAdditionalRaster = "MeasurementConfiguration.CreateAdditionalRaster";      

       /// <summary>
       /// Constant for the Feature AssignPlatformTrigger
       /// </summary>
       public const String Feature_AssignPlatformTrigger = "MeasurementConfiguration.AssignPlatformTrigger";

       /// <summary>
       /// Constant for the Feature AddHardwarePollingRaster
       /// </summary>
       public const String Feature_AddHardwarePollingRaster = "MeasurementConfiguration.AddHardwarePollingRaster";
    }
}
