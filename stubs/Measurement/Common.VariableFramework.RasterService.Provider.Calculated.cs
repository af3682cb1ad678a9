// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Provider.Calculated.
// Declarations only: raster providers that src/ creates and hands to the raster service.

using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.Common.VariableFramework.RasterService.Provider.Calculated
{
    public class CalculatedDynamicRasterProvider : IRasterProvider
    {
        public CalculatedDynamicRasterProvider(SelectedRastersProvider selectedRastersProvider)
        {
        }
    }

    public static class CalculatedStaticRasterProviderFactory
    {
        public static IRasterProvider CreateDefaultProvider(IVariableDescriptionContainer container)
        {
            return new CalculatedStaticRasterProvider(container);
        }

        private sealed class CalculatedStaticRasterProvider : IRasterProvider
        {
            public CalculatedStaticRasterProvider(IVariableDescriptionContainer container)
            {
            }
        }
    }
}
