// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.VariablesManagementInterfaces.

namespace torneTec.ControlDesk.VariablesManagementInterfaces
{
    public interface IVariablesManagement { }
    public interface ISubVariableDescription { }
    public interface IVariablesManagementToolAutomationProvider { }
    public enum VariableKind { }
    public interface IVariableUrnSerializer { }
}
