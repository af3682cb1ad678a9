// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Commands.

namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Commands
{
    /// <summary>A command sent to the application's command handlers.</summary>
    public abstract class ApplicationCommandBase { }

    /// <summary>A command whose handler produces a result of type <typeparamref name="TResult"/>.</summary>
    public abstract class ApplicationCommandBase<TResult> : ApplicationCommandBase { }

    /// <summary>Outcome of a dispatched command.</summary>
    public class ApplicationCommandResult
    {
        public ApplicationCommandResult(bool success)
        {
            Success = success;
        }

        public bool Success { get; }
    }

    public interface IApplicationCommandDispatcher
    {
        ApplicationCommandResult Dispatch(ApplicationCommandBase applicationCommand);
    }
}
