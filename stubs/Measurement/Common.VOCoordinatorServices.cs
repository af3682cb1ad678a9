// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VOCoordinatorServices.
// Declaration only.

namespace torneTec.Common.VOCoordinatorServices
{
    public interface IVariableObjectConfigurationScope
    {
        void BeginScope();
        void EndScope();
    }
}
