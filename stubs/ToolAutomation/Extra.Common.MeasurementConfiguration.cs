// Stand-in for the maker's measurement configuration interfaces: namespace torneTec.Common.MeasurementConfiguration.
// Only AutoRepeatBehaviorType, which the automation interfaces of the host's type library use (ITriggeredRaster.AutoRepeatBehavior).

namespace torneTec.Common.MeasurementConfiguration
{
    public enum AutoRepeatBehaviorType
    {
        EndBeforeTrigger,
        RepeatPreTrigger,
    }
}
