// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Provider.Calculated.

namespace torneTec.Common.VariableFramework.RasterService.Provider.Calculated
{
    public class CalculatedDynamicRasterProvider { }
    public static class CalculatedStaticRasterProviderFactory { }
}
