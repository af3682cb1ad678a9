// Stand-in for the host's connection handling (IConnectionModificationNotifier) and its variable visualization
// options (IVariableVisualizationOptionsChangedEvents): when devices connect or disconnect variables, the host
// begins a connection change, sets the variables' connected states (VariableStateManager) and ends the change;
// its options say whether signals left unused are removed, and whether the user is asked first.
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.Host
{
    public class ConnectionChangeNotifier : IConnectionModificationNotifier, IConnectionModificationNotifierEvents
    {
        public event ConnectionModificationEventHandler ConnectionModificationStarted;

        public event ConnectionModificationEventHandler ConnectionModificationEnded;

        public void Begin(ConnectionModificationType type) => ConnectionModificationStarted?.Invoke(type);

        public void End(ConnectionModificationType type) => ConnectionModificationEnded?.Invoke(type);
    }

    public class VariableVisualizationOptions : IVariableVisualizationOptionsChangedEvents
    {
        public bool AutoremoveUnusedSignals { get; set; } = true;

        public bool AskBeforeRemoveUnusedSignal { get; set; } = true;
    }
}
