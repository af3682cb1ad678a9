// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.PlatformTriggers.

using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.PlatformTriggers
{
    public class PlatformTriggerAddedEvent : ApplicationEventBase
    {
        public PlatformTriggerAddedEvent(PlatformTriggerDto platformTriggerDto)
        {
            PlatformTriggerDto = platformTriggerDto;
        }

        public PlatformTriggerDto PlatformTriggerDto { get; }
    }

    public class PlatformTriggerConditionChangedEvent : ApplicationEventBase
    {
        public PlatformTriggerConditionChangedEvent(PlatformTriggerDto platformTriggerDto)
        {
            PlatformTriggerDto = platformTriggerDto;
        }

        public PlatformTriggerDto PlatformTriggerDto { get; }
    }

    public class PlatformTriggerDefinesChangedEvent : ApplicationEventBase
    {
        public PlatformTriggerDefinesChangedEvent(PlatformTriggerDto platformTriggerDto)
        {
            PlatformTriggerDto = platformTriggerDto;
        }

        public PlatformTriggerDto PlatformTriggerDto { get; }
    }

    public class PlatformTriggerDelayChangedEvent : ApplicationEventBase
    {
        public PlatformTriggerDelayChangedEvent(PlatformTriggerDto platformTriggerDto)
        {
            PlatformTriggerDto = platformTriggerDto;
        }

        public PlatformTriggerDto PlatformTriggerDto { get; }
    }

    public class PlatformTriggerRemovedEvent : ApplicationEventBase
    {
        public PlatformTriggerRemovedEvent(PlatformTriggerDto platformTriggerDto)
        {
            PlatformTriggerDto = platformTriggerDto;
        }

        public PlatformTriggerDto PlatformTriggerDto { get; }
    }

    public class PlatformTriggerRenamedEvent : ApplicationEventBase
    {
        public PlatformTriggerRenamedEvent(PlatformTriggerDto platformTriggerDto)
        {
            PlatformTriggerDto = platformTriggerDto;
        }

        public PlatformTriggerDto PlatformTriggerDto { get; }
    }

    public class PlatformTriggerTimeoutChangedEvent : ApplicationEventBase
    {
        public PlatformTriggerTimeoutChangedEvent(PlatformTriggerDto platformTriggerDto)
        {
            PlatformTriggerDto = platformTriggerDto;
        }

        public PlatformTriggerDto PlatformTriggerDto { get; }
    }

    public class PlatformTriggerValidityChangedEvent : ApplicationEventBase
    {
        public PlatformTriggerValidityChangedEvent(PlatformTriggerDto platformTriggerDto)
        {
            PlatformTriggerDto = platformTriggerDto;
        }

        public PlatformTriggerDto PlatformTriggerDto { get; }
    }
}
