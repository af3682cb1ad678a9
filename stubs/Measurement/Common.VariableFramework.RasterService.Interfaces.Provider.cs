// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Provider.
// The providers' side of the raster service: a provider that offers raster groups, and the selected rasters
// that the calculated variables' dynamic provider follows (none are selected until a caller adds them).

using System.Collections.Generic;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;

namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Provider
{
    public interface IRasterGroupProvider
    {
        IEnumerable<IRasterGroup> RasterGroups { get; }
    }

    public class SelectedRastersProvider
    {
        public IList<IRasterGroup> SelectedRasters { get; } = new List<IRasterGroup>();
    }
}
