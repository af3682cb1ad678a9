// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.RasterTriggers.

using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.RasterTriggers
{
    public class RasterTriggerAssignmentChangedEvent : ApplicationEventBase
    {
        public RasterTriggerAssignmentChangedEvent(RasterTriggerDto rasterTriggerDto)
        {
            RasterTriggerDto = rasterTriggerDto;
        }

        public RasterTriggerDto RasterTriggerDto { get; }
    }

    public class RasterTriggerEnabledChangedEvent : ApplicationEventBase
    {
        public RasterTriggerEnabledChangedEvent(RasterTriggerDto rasterTriggerDto)
        {
            RasterTriggerDto = rasterTriggerDto;
        }

        public RasterTriggerDto RasterTriggerDto { get; }
    }

    public class RasterTriggerReadyForUseChangedEvent : ApplicationEventBase
    {
        public RasterTriggerReadyForUseChangedEvent(RasterTriggerDto rasterTriggerDto)
        {
            RasterTriggerDto = rasterTriggerDto;
        }

        public RasterTriggerDto RasterTriggerDto { get; }
    }

    public class RasterTriggerValidityChangedEvent : ApplicationEventBase
    {
        public RasterTriggerValidityChangedEvent(RasterTriggerDto rasterTriggerDto)
        {
            RasterTriggerDto = rasterTriggerDto;
        }

        public RasterTriggerDto RasterTriggerDto { get; }
    }

    public class RasterTriggersAddedEvent : ApplicationEventBase
    {
        public RasterTriggersAddedEvent(RasterTriggerDto startTriggerDto, RasterTriggerDto stopTriggerDto)
        {
            StartTriggerDto = startTriggerDto;
            StopTriggerDto = stopTriggerDto;
        }

        public RasterTriggerDto StartTriggerDto { get; }

        public RasterTriggerDto StopTriggerDto { get; }
    }

    public class RasterTriggersRemovedEvent : ApplicationEventBase
    {
        public RasterTriggersRemovedEvent(RasterTriggerDto startTriggerDto, RasterTriggerDto stopTriggerDto)
        {
            StartTriggerDto = startTriggerDto;
            StopTriggerDto = stopTriggerDto;
        }

        public RasterTriggerDto StartTriggerDto { get; }

        public RasterTriggerDto StopTriggerDto { get; }
    }
}
