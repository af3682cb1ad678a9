// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.
// Declarations only; RasterProvider is a plain data holder filled by its caller.

using System.Collections.Generic;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer
{
    public interface IRasterService
    {
        IGenericRasterServiceResult<IEnumerable<IRasterGroup>> Groups { get; }
        IGenericRasterServiceResult<IRasterGroup> GlobalDefault { get; }
        IGenericRasterServiceResult<IRasterGroup> GetRasterGroup(string name);
        IGenericRasterServiceResult<IRasterGroup> GetRasterGroup(IVariable variable, string rasterName);
        IGenericRasterServiceResult<IVariableRasterInfo> GetRasterInfo(IVariable variable, IRasterGroup defaultGroup);
        (IRasterService RasterService, IAddRemoveRaster AdditionalRasterProvider) WithReplacedAdditionalRasterProvider();
    }

    public interface IAddRemoveRaster
    {
        void AddAdditionalRasterGroup(IAdditionalRasterGroup group);
        void RemoveAdditionalRasterGroup(IAdditionalRasterGroup group);
    }

    public interface IRasterGroup
    {
        string Name { get; }
        double? CycleTime { get; }
        AcquisitionType AcquisitionType { get; }
        RasterCapabilities TriggerCapabilities { get; }
        IEnumerable<IRasterDefinition> Rasters { get; }
    }

    public interface IRasterDefinition
    {
        string Name { get; }
        double? CycleTime { get; }
        AcquisitionType AcquisitionType { get; }
        IVariableDescriptionPart Part { get; }
    }

    public interface IGenericRasterServiceResult<out T>
    {
        bool HasValue { get; }
        T Result { get; }
    }

    public interface IVariableRasterInfo
    {
        IEnumerable<IRasterGroup> AvailableRasters { get; }
        IEnumerable<IRasterGroup> DefaultRasters { get; }
    }

    public enum AcquisitionType
    {
        Cyclic,
        EventDriven,
        PolledDuration,
        PolledSamples,
        PERIODIC_SAMPLE,
        EVENT_TRIGGER_SAMPLE,
        HardwarePolling,
    }

    public class RasterProvider : IRasterProvider
    {
        public string PlatformName { get; set; }

        public string VariableName { get; set; }

        public IRaster DefaultRaster { get; set; }

        public IRasters AvailableRasters { get; set; }

        public IRasters UsedRasters { get; set; }
    }
}
