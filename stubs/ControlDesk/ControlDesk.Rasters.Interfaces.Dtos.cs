// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Rasters.Interfaces.Dtos.

namespace torneTec.ControlDesk.Rasters.Interfaces.Dtos
{
    public class RasterDto { }
    public class RasterIdDto { }
    public enum RasterTriggeringCapability { }
}
