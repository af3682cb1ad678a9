// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.RasterTriggers.

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.RasterTriggers
{
    public interface IRasterTriggerQueries { }
    public class RasterTriggerAssignmentChangedEvent { }
    public class RasterTriggerEnabledChangedEvent { }
    public class RasterTriggerReadyForUseChangedEvent { }
    public class RasterTriggerValidityChangedEvent { }
    public class RasterTriggersAddedEvent { }
    public class RasterTriggersRemovedEvent { }
}
