// Stand-in for a platform (a device such as a prototyping system) and the host services that know it: the
// device coordinator (where the host renames a platform), the experiment's platform access and the platform-name
// provider. The platform's id,
// display name, capture capabilities, rasters and variables are read from a description file:
//   <platform id="..." displayName="..." capture="Simple|Advanced">
//     <raster name="..." type="EventDriven|PolledDuration|PolledSamples|HardwarePolling" period="seconds" trigger="None|Simple|Advanced" />
//     <variable name="..." kind="..." type="Real|Int|..." />
//   </platform>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.PlatformServices;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.InterfaceDefinitions.PlatformManagement;
using IRasterGroup = torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup;
using IRasterProvider = torneTec.Common.MeasurementConfiguration.IRasterProvider;
using IVariableDescription = torneTec.ControlDesk.VariablesManagementInterfaces.Model.IVariableDescription;

namespace torneTec.Host
{
    public partial class Device : ICaptureCapabilities, IPlatformObject, IRasterProvider, IRasterGroupProvider, IVariableDescription, ISubVariableDescription, IVDVariableDescription, IVDVariables, IVDInformation
    {
        private readonly List<RasterGroup> rasterGroups;
        private readonly List<DeviceVariable> variables;

        private Device(XElement platform)
        {
            Id = (string)platform.Attribute("id");
            DisplayName = (string)platform.Attribute("displayName") ?? Id;
            CaptureCapabilities = (CaptureCapabilities)Enum.Parse(typeof(CaptureCapabilities), (string)platform.Attribute("capture") ?? "Simple");
            rasterGroups = platform.Elements("raster").Select(raster => new RasterGroup(this, raster)).ToList();
            variables = platform.Elements("variable").Select(variable => variable.Element("input") == null ? new DeviceVariable(this, variable) : new CalculatedVariable(this, variable)).ToList();
            SupportsDataLogging = (bool?)platform.Attribute("dataLogging") ?? false;
            File = (string)platform.Attribute("file");
            processors = platform.Elements("processor").Select(processor => new Device(processor)).ToList();
        }

        public static Device Load(string descriptionFile) => new Device(XDocument.Load(descriptionFile).Root);

        public string Id { get; }

        public string DisplayName { get; set; }

        public CaptureCapabilities CaptureCapabilities { get; }

        public PfmPlatformType ProvidedPlatformType => PfmPlatformType.Unknown;

        public IEnumerable<IRasterGroup> RasterGroups => rasterGroups.Concat(ProcessorRasterGroups);

        public IReadOnlyList<DeviceVariable> DeviceVariables => variables;

        string ISubVariableDescription.Name => DisplayName;

        string ISubVariableDescription.MemberPlatformId => Id;

        IVDVariableDescription ISubVariableDescription.VarDescWrapper => this;

        int IVDVariableDescription.Active => 1;

        IVDInformation IVDVariableDescription.Information => this;

        IVDVariables IVDVariableDescription.Variables => this;

        IVDVariable IVDVariables.Item(string uniqueName) => variables.FirstOrDefault(variable => variable.UniqueName == uniqueName);

        private sealed class RasterGroup : IRasterGroup, IRasterDefinition
        {
            private readonly Device device;

            public RasterGroup(Device device, XElement raster)
            {
                this.device = device;
                Name = (string)raster.Attribute("name");
                AcquisitionType = (AcquisitionType)Enum.Parse(typeof(AcquisitionType), (string)raster.Attribute("type"));
                CycleTime = raster.Attribute("period") == null ? (double?)null : double.Parse((string)raster.Attribute("period"), CultureInfo.InvariantCulture);
                TriggerCapabilities = (RasterCapabilities)Enum.Parse(typeof(RasterCapabilities), (string)raster.Attribute("trigger") ?? "None");
            }

            public string Name { get; }

            public double? CycleTime { get; }

            public AcquisitionType AcquisitionType { get; }

            public RasterCapabilities TriggerCapabilities { get; }

            public IEnumerable<IRasterDefinition> Rasters => new IRasterDefinition[] { this };

            public IVariableDescriptionPart Part => device.Part;
        }
    }

    public partial class DeviceVariable : IVDVariable
    {
        public DeviceVariable(Device device, XElement variable)
        {
            Device = device;
            Name = (string)variable.Attribute("name");
            Kind = (string)variable.Attribute("kind");
            Type = (VDVariableTypeConstants)Enum.Parse(typeof(VDVariableTypeConstants), "VD_" + ((string)variable.Attribute("type")).ToUpperInvariant());
        }

        public Device Device { get; }

        public string Name { get; }

        public string UniqueName => Name;

        public string Kind { get; }

        public VDVariableTypeConstants Type { get; }

        public IVDVariableDescription VariableDescription => Device;

        public IVDBase Parent => null;
    }

    /// <summary>The devices of the experiment, by platform id.</summary>
    public class DeviceCoordinator : _DeviceCoordinator, IExperimentPlatformAccess, IPlatformNameProvider
    {
        private readonly Dictionary<string, Device> devices = new Dictionary<string, Device>();

        public event PlatformRenamedEventHandler PlatformRenamed;

        public IEnumerable<Device> Devices => devices.Values;

        public void Add(Device device)
        {
            devices[device.Id] = device;
            device.Processors.ToList().ForEach(Add);
        }

        public void Remove(string platformId)
        {
            if (devices.TryGetValue(platformId, out Device device))
            {
                device.Processors.ToList().ForEach(processor => Remove(processor.Id));
                devices.Remove(platformId);
            }
        }

        /// <summary>The host renames the platform: its device takes the new display name, and who listens is told.</summary>
        public void Rename(string platformId, string displayName)
        {
            Device device = devices[platformId];
            string oldDisplayName = device.DisplayName;
            device.DisplayName = displayName;
            PlatformRenamed?.Invoke(platformId, oldDisplayName, displayName);
        }

        public object QueryDeviceInterface(string platformId) => devices.TryGetValue(platformId, out Device device) ? device : null;

        public IPlatformObject GetPlatform(string platformName) => (IPlatformObject)QueryDeviceInterface(GetPlatformID(platformName));

        public string GetPlatformID(string platformName) =>
            devices.Values.FirstOrDefault(device => device.Id == platformName || device.DisplayName == platformName)?.Id ?? platformName;

        public string GetPlatformDisplayName(string platformId) => devices.TryGetValue(platformId, out Device device) ? device.DisplayName : null;
    }
}
