// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.LegacyRasterService.Interfaces.
// Declarations only.

using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;

namespace torneTec.LegacyRasterService.Interfaces
{
    public interface ILegacyRasterService { }

    public interface ILegacyRasterServiceConfigurator
    {
        void Add(IVDVariableDescription variableDescription, IRasterService rasterService);
        void Remove(IVDVariableDescription variableDescription);
    }
}
