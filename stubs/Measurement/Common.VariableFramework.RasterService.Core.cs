// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Core.

namespace torneTec.Common.VariableFramework.RasterService.Core
{
    public class RasterService { }
}
