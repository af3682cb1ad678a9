// Stand-in for a multiprocessor platform device: the description file gives the platform's processors, each
// with its id, display name, variable description file, rasters and variables:
//   <platform id="..." displayName="..."><processor id="..." displayName="..." file="....sdf"> <raster .../> <variable .../> </processor> ...</platform>
// Each processor is a sub-device of its own. The device answers as multiprocessor device when it has processors:
// its sub-variable descriptions are the processors', and its raster groups join the processors' rasters of one
// name, each raster being part of its processor's variable description (named after its file, see Device.Signals.cs).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using IRasterGroup = torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup;
using IVariableDescription = torneTec.ControlDesk.VariablesManagementInterfaces.Model.IVariableDescription;

namespace torneTec.Host
{
    public partial class Device : IVDRelatedFiles, IVDRelatedFile
    {
        private readonly List<Device> processors;

        /// <summary>The variable description file, given for a processor.</summary>
        public string File { get; set; }

        public IReadOnlyList<Device> Processors => processors;

        /// <summary>The name of the variable description: its file's name, else the display name.</summary>
        public string VariableDescriptionName => File == null ? DisplayName : Path.GetFileName(File);

        /// <summary>The variable description part of the device's rasters and variables.</summary>
        public IVariableDescriptionPart Part => this;

        private IEnumerable<IRasterGroup> ProcessorRasterGroups =>
            processors.SelectMany(processor => processor.rasterGroups).GroupBy(group => group.Name).Select(groups => new MultiprocessorRasterGroup(groups.ToList()));

        bool IVariableDescription.IsMultiCore => processors.Count > 0;

        IEnumerable<ISubVariableDescription> IVariableDescription.SubVariableDescriptions => processors.Count > 0 ? processors : new List<Device> { this };

        IVDRelatedFiles IVDVariableDescription.RelatedFiles => File == null ? null : this;

        string IVDInformation.Name => VariableDescriptionName;

        IVDRelatedFile IVDRelatedFiles.Item(int index) => this;

        string IVDRelatedFile.FilePathName => File;

        /// <summary>The rasters of one name on the processors that have it.</summary>
        private sealed class MultiprocessorRasterGroup : IRasterGroup
        {
            private readonly List<RasterGroup> groups;

            public MultiprocessorRasterGroup(List<RasterGroup> groups)
            {
                this.groups = groups;
            }

            public string Name => groups[0].Name;

            public double? CycleTime => groups[0].CycleTime;

            public AcquisitionType AcquisitionType => groups[0].AcquisitionType;

            public RasterCapabilities TriggerCapabilities => groups[0].TriggerCapabilities;

            public IEnumerable<IRasterDefinition> Rasters => groups;
        }
    }
}
