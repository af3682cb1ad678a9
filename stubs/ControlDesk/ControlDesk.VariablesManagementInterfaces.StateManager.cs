// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.VariablesManagementInterfaces.StateManager.

namespace torneTec.ControlDesk.VariablesManagementInterfaces.StateManager
{
    public interface IVariableStateManager { }
    public enum StateProperty { }
    public class VariableStateChangedEventArgs { }
}
