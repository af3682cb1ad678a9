// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableServicesInterfaces.

namespace torneTec.Common.VariableServicesInterfaces
{
    public interface IVsVariableServicesManager { }
}
