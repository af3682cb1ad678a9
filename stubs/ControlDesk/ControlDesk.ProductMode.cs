// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.ProductMode.

namespace torneTec.ControlDesk.ProductMode
{
    public interface IProductModeService
    {
        bool IsFullModeActive();

        bool IsFullModeOrBusNavigatorStandaloneActive();
    }
}
