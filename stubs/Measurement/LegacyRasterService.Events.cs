// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.LegacyRasterService.Events.
// Plain event messages: they carry what their sender passes.

using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events;

namespace torneTec.LegacyRasterService.Events
{
    public class RasterServiceCreatedEvent : ApplicationEventBase
    {
        public RasterServiceCreatedEvent(string name, IRasterService rasterService)
        {
            Name = name;
            RasterService = rasterService;
        }

        public string Name { get; }

        public IRasterService RasterService { get; }
    }

    public class RasterServiceRemovedEvent : ApplicationEventBase
    {
        public RasterServiceRemovedEvent(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
