// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Core.
// Declaration only: the raster service itself is the host's; src/ only constructs it and hands it on.

using System;
using System.Collections.Generic;
using IRasterProvider = torneTec.Common.MeasurementConfiguration.IRasterProvider;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.Common.VariableFramework.RasterService.Core
{
    public class RasterService : IRasterService
    {
        public RasterService(IEnumerable<IRasterProvider> rasterProviders)
        {
        }

        public IGenericRasterServiceResult<IEnumerable<IRasterGroup>> Groups => throw new NotSupportedException();

        public IGenericRasterServiceResult<IRasterGroup> GlobalDefault => throw new NotSupportedException();

        public IGenericRasterServiceResult<IRasterGroup> GetRasterGroup(string name) => throw new NotSupportedException();

        public IGenericRasterServiceResult<IRasterGroup> GetRasterGroup(IVariable variable, string rasterName) => throw new NotSupportedException();

        public IGenericRasterServiceResult<IVariableRasterInfo> GetRasterInfo(IVariable variable, IRasterGroup defaultGroup) => throw new NotSupportedException();

        public (IRasterService RasterService, IAddRemoveRaster AdditionalRasterProvider) WithReplacedAdditionalRasterProvider() => throw new NotSupportedException();
    }
}
