// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.LegacyRasterService.

namespace torneTec.LegacyRasterService
{
    public interface ILegacyRasterService { }
    public interface ILegacyRasterServiceConfigurator { }
    public class LegacyRasterService { }
}
