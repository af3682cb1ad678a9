// Stand-in for the host's variables management (torneTec.ControlDesk.VariablesManagementInterfaces): the
// active experiment's variable descriptions (one per published platform) and its calculated variables, which
// start empty; its identifier converter, serializers and converters (VariableIdentifiers.cs). The host changes a
// processor's variable description file here. The variable-object
// coordinator's configuration scope counts its nesting.
using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.VOCoordinatorServices;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDesk.VariablesManagementInterfaces.StateManager;

namespace torneTec.Host
{
    public class VariablesManagement : IVariablesManagement, IActiveExperiment
    {
        private readonly DeviceCoordinator devices;

        public VariablesManagement(DeviceCoordinator devices)
        {
            this.devices = devices;
            IdentifierConverter = new VariableIdentifierConverter(devices, this);
            Serializer = new SignalIdentifierSerializer(devices);
            VariableStateManager = new VariableStateManager(IdentifierConverter);
        }

        /// <summary>Writes and reads the identifiers' text forms: signal identifiers, connection strings and variable URIs alike.</summary>
        public SignalIdentifierSerializer Serializer { get; }

        public event EventHandler<VariableIdentifierChangedEventArgs> VariableIdentifierChanged;

        public IActiveExperiment ActiveExperiment => this;

        public IVariableIdentifierConverter IdentifierConverter { get; set; }

        public ISignalIdentifierSerializer IdentifierSerializer => Serializer;

        public ISignalIdentifierSerializer ConnectionStringSerializer => Serializer;

        public IVariableUrnSerializer VariableUriSerializer => Serializer;

        public IVarDescWrapperConverter VarDescWrapperConverter { get; set; } = new VarDescWrapperConverter();

        /// <summary>Made when asked for: its data objects are WPF's, which only the WPF views use (WPF does not load under Mono).</summary>
        public IDataObjectConverter DataObjectConverter => new DataObjectConverter(Serializer);

        public IVariableBrowser VariableBrowser { get; set; } = new VariableBrowser();

        public IMappingBrowser MappingBrowser { get; set; } = new VariableBrowser();

        public IVariableStateManager VariableStateManager { get; set; }

        public IVariablesManagementOptions Options { get; set; }

        public IVariableDescriptionContainer CalculatedVariables { get; } = new CalculatedVariablesContainer();

        public IVDVariableDescription CalculatedVariablesLegacy { get; } = new CalculatedVariablesContainer();

        public string GetPlatformIdOfVariableDescription(object containerPart) =>
            devices.Devices.FirstOrDefault(device => ReferenceEquals(device, containerPart))?.Id;

        public ISubVariableDescription GetActiveVariableDescriptionOfPlatform(string platformId) =>
            devices.QueryDeviceInterface(platformId) as ISubVariableDescription;

        /// <summary>
        /// The host gives the processor's variable description another file: the container part of its variables'
        /// identifiers changes with it, and who listens is told each variable's old and new identifier.
        /// </summary>
        public void ChangeVariableDescriptionFile(string platformId, string file)
        {
            var device = (Device)devices.QueryDeviceInterface(platformId);
            VariableIdentifier[] oldIdentifiers = device.DeviceVariables.Select(IdentifierConverter.FromVariable).ToArray();
            device.File = file;
            for (int index = 0; index < oldIdentifiers.Length; index++)
            {
                VariableIdentifierChanged?.Invoke(this, new VariableIdentifierChangedEventArgs(oldIdentifiers[index], IdentifierConverter.FromVariable(device.DeviceVariables[index])));
            }
        }
    }

    /// <summary>The experiment's calculated variables: none until the user defines some.</summary>
    public partial class CalculatedVariablesContainer : IVariableDescriptionContainer, IVariableDescriptionModel, IVDVariableDescription, IVDVariables, IVDInformation
    {
        public event EventHandler<EntityChangedEventArgs> EntityChanging;

        public event EventHandler<EntityChangedEventArgs> EntityChanged;

        public IVariableDescriptionModel Model => this;

        public IEnumerable<IVariableDescriptionPart> VariableDescriptions => Enumerable.Empty<IVariableDescriptionPart>();

        public int Active => 1;

        public IVDInformation Information => this;

        public IVDRelatedFiles RelatedFiles => null;

        public IVDVariables Variables => this;

        public string Name => "Calculated";

        public IVDVariable Item(string uniqueName) => null;
    }

    /// <summary>The host's variable and mapping browsers: what is selected in them.</summary>
    public class VariableBrowser : IVariableBrowser, IMappingBrowser
    {
        public List<VariableIdentifier> Selection { get; } = new List<VariableIdentifier>();

        public IEnumerable<VariableIdentifier> SelectedVariables => Selection;

        public void SelectVariable(VariableIdentifier variable)
        {
            Selection.Clear();
            Selection.Add(variable);
        }

        public void SelectVariableMapping(VariableIdentifier variable, bool show) => SelectVariable(variable);
    }

    /// <summary>The variables' states: each is connected until the host says otherwise; measured ones are recorded.</summary>
    public class VariableStateManager : IVariableStateManager
    {
        private readonly HashSet<IVariable> disconnected = new HashSet<IVariable>();
        private readonly IVariableIdentifierConverter converter;

        public VariableStateManager(IVariableIdentifierConverter converter)
        {
            this.converter = converter;
        }

        public event EventHandler<VariableStateChangedEventArgs> VariableStateChanged;

        public HashSet<IVariable> Measured { get; } = new HashSet<IVariable>();

        public bool GetConnectedState(IVariable variable) => !disconnected.Contains(variable);

        /// <summary>The host connects or disconnects the variables (during a connection change) and tells who listens.</summary>
        public void SetConnectedState(IEnumerable<VariableIdentifier> variables, bool isConnected)
        {
            var changed = new List<VariableIdentifier>();
            foreach (VariableIdentifier identifier in variables)
            {
                if (converter.TryResolve(identifier, out IVariable variable) && (isConnected ? disconnected.Remove(variable) : disconnected.Add(variable)))
                {
                    changed.Add(identifier);
                }
            }

            VariableStateChanged?.Invoke(this, new VariableStateChangedEventArgs(StateProperty.IsConnected, isConnected, changed));
        }

        public void SetMeasuredState(IVariable variable, bool isMeasured)
        {
            if (isMeasured)
            {
                Measured.Add(variable);
            }
            else
            {
                Measured.Remove(variable);
            }
        }
    }

    public class VariableObjectConfigurationScope : IVariableObjectConfigurationScope
    {
        public int Depth { get; private set; }

        public void BeginScope() => Depth++;

        public void EndScope() => Depth--;
    }
}
