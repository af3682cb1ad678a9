// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Provider.Calculated.
// The raster providers of the calculated variables: the dynamic one offers the rasters selected for them;
// the static one offers the rasters that the calculated variables' container holds, when it offers raster groups.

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

        private sealed class CalculatedStaticRasterProvider : IRasterProvider, IRasterGroupProvider
        {
            private readonly IVariableDescriptionContainer container;

            public CalculatedStaticRasterProvider(IVariableDescriptionContainer container)
            {
                this.container = container;
            }

            public System.Collections.Generic.IEnumerable<RasterService.Interfaces.Consumer.IRasterGroup> RasterGroups =>
                (container as IRasterGroupProvider)?.RasterGroups ?? new RasterService.Interfaces.Consumer.IRasterGroup[0];
        }
    }
}
