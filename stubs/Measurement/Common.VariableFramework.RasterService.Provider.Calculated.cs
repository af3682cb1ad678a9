// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Provider.Calculated.
// The raster providers of the calculated variables: the dynamic one offers the rasters selected for them;
// the static one offers none of its own (the calculated variables follow the rasters of their sources).

using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.Common.VariableFramework.RasterService.Provider.Calculated
{
    public class CalculatedDynamicRasterProvider : IRasterProvider, IRasterGroupProvider
    {
        private readonly SelectedRastersProvider selectedRastersProvider;

        public CalculatedDynamicRasterProvider(SelectedRastersProvider selectedRastersProvider)
        {
            this.selectedRastersProvider = selectedRastersProvider;
        }

        public System.Collections.Generic.IEnumerable<RasterService.Interfaces.Consumer.IRasterGroup> RasterGroups => selectedRastersProvider.SelectedRasters;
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
