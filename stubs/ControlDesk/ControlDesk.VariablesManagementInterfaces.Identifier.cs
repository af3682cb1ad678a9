// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.VariablesManagementInterfaces.Identifier.

namespace torneTec.ControlDesk.VariablesManagementInterfaces.Identifier
{
    public class SignalIdentifier { }
    public enum VariableIdentifier { }
    public interface IVariableIdentifierConverter { }
    public class IdentifierFactory { }
    public class IdentifierFormatter { }
    public class VariableIdentifierChangedEventArgs { }
}
