// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.LegacyRasterService.
// Small behaviour: the service keeps the raster service registered for each legacy variable description (Add/Remove).

using System.Collections.Generic;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.LegacyRasterService.Interfaces;

namespace torneTec.LegacyRasterService
{
    public class LegacyRasterService : ILegacyRasterService, ILegacyRasterServiceConfigurator
    {
        private readonly Dictionary<IVDVariableDescription, IRasterService> rasterServices = new Dictionary<IVDVariableDescription, IRasterService>();

        public LegacyRasterService(IVariablesManagement variablesManagement)
        {
        }

        public void Add(IVDVariableDescription variableDescription, IRasterService rasterService)
        {
            this.rasterServices[variableDescription] = rasterService;
        }

        public void Remove(IVDVariableDescription variableDescription)
        {
            this.rasterServices.Remove(variableDescription);
        }
    }
}
