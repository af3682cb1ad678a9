// Stand-in for the host's product-mode service (torneTec.ControlDesk.ProductMode). The host's product mode
// follows its licence (full edition, Bus Navigator, runtime edition). No licence is had here, so the stand-in
// always answers the runtime edition, in which the measurement configuration is not offered for editing.
using torneTec.ControlDesk.ProductMode;

namespace torneTec.Host
{
    public class ProductModeService : IProductModeService
    {
        public bool IsFullModeActive() => false;

        public bool IsFullModeOrBusNavigatorStandaloneActive() => false;
    }
}
