// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.LegacyRasterService.Events.

namespace torneTec.LegacyRasterService.Events
{
    public class RasterServiceCreatedEvent { }
    public class RasterServiceRemovedEvent { }
}
