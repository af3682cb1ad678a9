// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Commands.

namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Commands
{
    public class ApplicationCommandBase { }
    public class ApplicationCommandBase<T> { }
    public interface IApplicationCommandDispatcher { }
}
