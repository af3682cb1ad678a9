// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events.

namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events
{
    public interface IApplicationEventSender { }
    public class ApplicationEventBase { }
}
