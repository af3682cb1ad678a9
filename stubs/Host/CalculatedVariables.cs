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
// The host removes a calculated variable or changes its raster source in the file and in the served device; the
// model tells who listens before and after the change, with the changed entities (the group and the variable).
using System;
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

        private static string ExperimentFile =>
            (ServiceAccess.GetService<IDSProjectManager>() as ProjectManager)?.ActiveExperiment?.Folder is string folder ? Path.Combine(folder, FileName) : null;

        /// <summary>The host removes the calculated variable.</summary>
        public void RemoveVariable(string name) => Change(name, variable => variable.Remove());

        /// <summary>The host gives the calculated variable another raster source (a platform's display name).</summary>
        public void ChangeRasterSource(string name, string rasterSource) => Change(name, variable => variable.SetAttributeValue("rasterSource", rasterSource));

        private void Change(string name, Action<XElement> change)
        {
            XDocument document = XDocument.Load(ExperimentFile);
            XElement element = document.Root.Elements("variable").First(variable => (string)variable.Attribute("name") == name);
            change(element);
            var device = (Device)((DeviceCoordinator)ServiceAccess.GetService<_DeviceCoordinator>()).QueryDeviceInterface(PlatformId);
            var oldVariable = (CalculatedVariable)device.FindVariable(name);
            CalculatedVariable newVariable = element.Parent == null ? null : new CalculatedVariable(device, element);
            var oldGroup = new VariableGroup(device.DeviceVariables);
            var newGroup = new VariableGroup(device.DeviceVariables.Select(variable => variable == oldVariable ? newVariable : variable).Where(variable => variable != null));
            var changed = new EntityChangedEventArgs
            {
                ChangedEntities = new[]
                {
                    new ChangedEntity { OldEntity = oldGroup, NewEntity = newGroup },
                    new ChangedEntity { OldEntity = oldVariable, NewEntity = newVariable ?? oldVariable },
                },
            };
            EntityChanging?.Invoke(this, changed);
            device.ReplaceVariable(oldVariable, newVariable);
            document.Save(ExperimentFile);
            EntityChanged?.Invoke(this, changed);
        }

        /// <summary>Reads the active experiment's calculated variables and serves them as the device "__Calculated".</summary>
        private Device Load()
        {
            string file = ExperimentFile;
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

        /// <summary>The new variable takes the old one's place; without one, the old variable is removed.</summary>
        public void ReplaceVariable(DeviceVariable oldVariable, DeviceVariable newVariable)
        {
            int index = variables.IndexOf(oldVariable);
            if (newVariable == null)
            {
                variables.RemoveAt(index);
            }
            else
            {
                variables[index] = newVariable;
            }
        }
    }

    /// <summary>The calculated variables' group, as one state of the model holds it.</summary>
    public class VariableGroup : IGroup
    {
        public VariableGroup(IEnumerable<DeviceVariable> variables)
        {
            Variables = variables.ToDictionary(variable => variable.Name, variable => (IVariable)variable);
        }

        public string Name => string.Empty;

        public IReadOnlyDictionary<string, IVariable> Variables { get; }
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
