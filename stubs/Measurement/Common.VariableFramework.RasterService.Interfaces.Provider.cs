// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Provider.
// Declaration only.

namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Provider
{
    public class SelectedRastersProvider { }
}
