// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events.

using System;

namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events
{
    /// <summary>An event sent to the whole application.</summary>
    public abstract class ApplicationEventBase : EventArgs { }

    public interface IApplicationEventSender
    {
        event EventHandler<ApplicationEventBase> ApplicationEventSent;

        void Send(ApplicationEventBase applicationEvent);
    }
}
