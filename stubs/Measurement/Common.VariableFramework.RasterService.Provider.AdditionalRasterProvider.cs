// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.VariableFramework.RasterService.Provider.AdditionalRasterProvider.
// Small behaviour: an additional raster group is a renamed view of the raster group it was created from.

using System;
using System.Collections.Generic;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using IRasterGroup = torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup;

namespace torneTec.Common.VariableFramework.RasterService.Provider.AdditionalRasterProvider
{
    public class AdditionalRasterGroup : IAdditionalRasterGroup
    {
        private readonly IRasterGroup originalGroup;

        public AdditionalRasterGroup(string name, IRasterGroup originalGroup)
        {
            Name = name;
            this.originalGroup = originalGroup ?? throw new ArgumentNullException(nameof(originalGroup));
        }

        public string Name { get; }

        public double? CycleTime => this.originalGroup.CycleTime;

        public AcquisitionType AcquisitionType => this.originalGroup.AcquisitionType;

        public RasterCapabilities TriggerCapabilities => this.originalGroup.TriggerCapabilities;

        public IEnumerable<IRasterDefinition> Rasters => this.originalGroup.Rasters;
    }
}
