// Stand-in for the maker's measurement, variable and platform interface assemblies: namespace torneTec.Common.VariableFramework.RasterService.Core.
// A small working raster service: its raster groups are those of its providers that offer groups
// (IRasterGroupProvider), plus the additional raster groups of its additional raster provider. A calculated
// variable is available in these and in the raster groups of its raster source platform, which the host serves.

using System.Collections.Generic;
using System.Linq;
using IRasterProvider = torneTec.Common.MeasurementConfiguration.IRasterProvider;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.PlatformServices;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using IRasterGroup = torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup;

namespace torneTec.Common.VariableFramework.RasterService.Core
{
    public class RasterService : IRasterService
    {
        private readonly List<IRasterProvider> rasterProviders;
        private readonly AdditionalRasters additionalRasters;

        public RasterService(IEnumerable<IRasterProvider> rasterProviders)
            : this(rasterProviders, new AdditionalRasters())
        {
        }

        private RasterService(IEnumerable<IRasterProvider> rasterProviders, AdditionalRasters additionalRasters)
        {
            this.rasterProviders = rasterProviders.ToList();
            this.additionalRasters = additionalRasters;
        }

        private IEnumerable<IRasterGroup> AllGroups =>
            rasterProviders.OfType<IRasterGroupProvider>().SelectMany(provider => provider.RasterGroups).Concat(additionalRasters.Groups);

        public IGenericRasterServiceResult<IEnumerable<IRasterGroup>> Groups => Result.Of(AllGroups.ToList().AsEnumerable());

        public IGenericRasterServiceResult<IRasterGroup> GlobalDefault => Result.Of(AllGroups.FirstOrDefault());

        public IGenericRasterServiceResult<IRasterGroup> GetRasterGroup(string name) => Result.Of(AllGroups.FirstOrDefault(group => group.Name == name));

        public IGenericRasterServiceResult<IRasterGroup> GetRasterGroup(IVariable variable, string rasterName) => GetRasterGroup(rasterName);

        public IGenericRasterServiceResult<IVariableRasterInfo> GetRasterInfo(IVariable variable, IRasterGroup defaultGroup)
        {
            List<IRasterGroup> available = AllGroups.Concat(RasterSourceGroups(variable)).ToList();
            IRasterGroup preferred = defaultGroup ?? available.FirstOrDefault();
            return Result.Of<IVariableRasterInfo>(new VariableRasterInfo(available, preferred == null ? new IRasterGroup[0] : new[] { preferred }));
        }

        private static IEnumerable<IRasterGroup> RasterSourceGroups(IVariable variable)
        {
            string rasterSource = (variable as ICalculatedVariable)?.RasterSource;
            string platformId = rasterSource == null ? null : ServiceAccess.GetService<IPlatformNameProvider>()?.GetPlatformID(rasterSource);
            var platform = platformId == null ? null : ServiceAccess.GetService<_DeviceCoordinator>()?.QueryDeviceInterface(platformId) as IRasterGroupProvider;
            return platform?.RasterGroups ?? new IRasterGroup[0];
        }

        public (IRasterService RasterService, IAddRemoveRaster AdditionalRasterProvider) WithReplacedAdditionalRasterProvider()
        {
            var replaced = new AdditionalRasters();
            return (new RasterService(rasterProviders, replaced), replaced);
        }

        private sealed class AdditionalRasters : IAddRemoveRaster
        {
            public List<IRasterGroup> Groups { get; } = new List<IRasterGroup>();

            public void AddAdditionalRasterGroup(IAdditionalRasterGroup group) => Groups.Add(group);

            public void RemoveAdditionalRasterGroup(IAdditionalRasterGroup group) => Groups.Remove(group);
        }

        private sealed class VariableRasterInfo : IVariableRasterInfo
        {
            public VariableRasterInfo(IEnumerable<IRasterGroup> available, IEnumerable<IRasterGroup> defaults)
            {
                AvailableRasters = available;
                DefaultRasters = defaults;
            }

            public IEnumerable<IRasterGroup> AvailableRasters { get; }

            public IEnumerable<IRasterGroup> DefaultRasters { get; }
        }

        private static class Result
        {
            public static IGenericRasterServiceResult<T> Of<T>(T value) => new ServiceResult<T>(value);
        }

        private sealed class ServiceResult<T> : IGenericRasterServiceResult<T>
        {
            public ServiceResult(T value)
            {
                Result = value;
            }

            public bool HasValue => Result != null;

            public T Result { get; }
        }
    }
}
