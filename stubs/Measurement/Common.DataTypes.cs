// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.DataTypes.
// Declarations only.

namespace torneTec.Common.DataTypes
{
    public interface IStrings { }
    public interface ILongs { }
    public interface IUnknowns { }

    public enum RasterTypes
    {
        AsyncImmediate,
        AsyncQueued,
        Base,
        BaseCalculated,
        BusCalculatedVariablesTask,
        Calculated,
        CalculatedVariablesTask,
        CommonTriggeredRaster,
        CyclicRaster,
        Event,
        EventDriven,
        EventTriggered,
        FilteredHoldRaster,
        Formula,
        GlitchCapture,
        HardwarePolling,
        HighSpeed,
        IOPolling,
        Measurement,
        Parallel,
        PolledDuration,
        PolledSamples,
        Polling,
        Realtime,
        Reset,
        Sampled,
        Serial,
        Swtimer,
        Task,
        Untimed,
        VariableBased,
        VariableSelectionBased,
        ZeroOrderHoldRaster,

        // Names of the same raster types in other versions (last, so that they move no other value).
        Duration = PolledDuration,
        DurationTrigger = PolledDuration,
        Timed = PolledDuration,
        EventDependent = PolledSamples,
        PeriodicSampleCount = PolledSamples,
        SampleCount = PolledSamples,
        SampleCountTrigger = PolledSamples,
    }
}
