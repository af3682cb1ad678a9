/*
 * Declares what the views can ask of the signal list: checks of an origin against a platform or a
 * raster, a tool-tip text for a signal's consumers, selection in the variable browser, and four
 * prompts that each return a bool.
 */
using System.Collections.Generic;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Services of the <see cref="MeasurementSignalList"/> for the views of the component.
    /// </summary>
    internal interface IMeasurementConfigurationServicesInternal
    {
        bool IsPlatformSupported(ISignalOrigin origin, IPlatform platform);

        bool IsValidRaster(ISignalOrigin origin, IRaster raster);

        string GetConsumersToolTip(ISignal signal);

        void SelectInVariableBrowser(ISignalOrigin origin);

        bool AskCreateSignals(IEnumerable<ISignalOrigin> origins, IRaster raster, bool allowMultiRaster);

        bool AskActivateVariables(IEnumerable<ISignalOrigin> origins);

        bool AskDeactivateVariables(IEnumerable<ISignalOrigin> origins);

        /// <summary>
        /// Unlike the other three prompts, this one takes signals rather than signal origins.
        /// </summary>
        bool AskRemoveSignals(IEnumerable<ISignal> signals);
    }
}
