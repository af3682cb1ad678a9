// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.PlatformTriggers.

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.PlatformTriggers
{
    public class PlatformTriggerAddedEvent { }
    public class PlatformTriggerConditionChangedEvent { }
    public class PlatformTriggerDefinesChangedEvent { }
    public class PlatformTriggerDelayChangedEvent { }
    public class PlatformTriggerRemovedEvent { }
    public class PlatformTriggerRenamedEvent { }
    public class PlatformTriggerTimeoutChangedEvent { }
    public class PlatformTriggerValidityChangedEvent { }
}
