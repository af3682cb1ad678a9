// Stand-in for the host's calculated variables of the experiment (see VariablesManagement.cs): their rasters and
// the calculated variables, which the experiment keeps in its folder in CalculatedVariables.cvx, written as a
// platform description file without id:
//   <calculatedVariables>
//     <raster name="..." type="Cyclic|EventDriven|..." period="seconds" />
//     <variable name="..." kind="..." type="Real|..." rasterSource="platform display name"> <input uri="Platform()://path" /> </variable>
//   </calculatedVariables>
// The container reads them when the component asks for their rasters, as it does when the experiment loads. The
// host serves the calculated variables as a device of the platform id "__Calculated" and display name
// "Calculated": one variable set, one variable object per variable, identifiers as for a device's variables.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ProjectExperimentInternalLib5;
using IRasterGroup = torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup;

namespace torneTec.Host
{
    public partial class CalculatedVariablesContainer : IRasterGroupProvider
    {
        public const string FileName = "CalculatedVariables.cvx";

        public const string PlatformId = "__Calculated";

        public IEnumerable<IRasterGroup> RasterGroups => Load()?.RasterGroups ?? new IRasterGroup[0];

        /// <summary>Reads the active experiment's calculated variables and serves them as the device "__Calculated".</summary>
        private Device Load()
        {
            string folder = (ServiceAccess.GetService<IDSProjectManager>() as ProjectManager)?.ActiveExperiment?.Folder;
            string file = folder == null ? null : Path.Combine(folder, FileName);
            var devices = ServiceAccess.GetService<_DeviceCoordinator>() as DeviceCoordinator;
            devices?.Remove(PlatformId);
            if (!File.Exists(file))
            {
                return null;
            }

            XElement description = XDocument.Load(file).Root;
            description.SetAttributeValue("id", PlatformId);
            description.SetAttributeValue("displayName", "Calculated");
            Device calculated = Device.Load(description);
            devices?.Add(calculated);
            return calculated;
        }
    }

    public partial class Device
    {
        public static Device Load(XElement description) => new Device(description);
    }

    /// <summary>A variable calculated from its inputs, in the rasters of its raster source.</summary>
    public class CalculatedVariable : DeviceVariable, ICalculatedVariable
    {
        public CalculatedVariable(Device device, XElement variable)
            : base(device, variable)
        {
            RasterSource = (string)variable.Attribute("rasterSource");
            Inputs = variable.Elements("input").Select(input => new Input((string)input.Attribute("uri"))).ToList();
        }

        public string RasterSource { get; }

        public IEnumerable<ICalculatedVariableInput> Inputs { get; }

        private sealed class Input : ICalculatedVariableInput
        {
            public Input(string uri)
            {
                Uri = uri;
            }

            public string Uri { get; }
        }
    }
}
