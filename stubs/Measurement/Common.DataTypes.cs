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
        Duration,
        DurationTrigger,
        Event,
        EventDependent,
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
        PeriodicSampleCount,
        PolledDuration,
        PolledSamples,
        Polling,
        Realtime,
        Reset,
        SampleCount,
        SampleCountTrigger,
        Sampled,
        Serial,
        Swtimer,
        Task,
        Timed,
        Untimed,
        VariableBased,
        VariableSelectionBased,
        ZeroOrderHoldRaster,
    }
}
