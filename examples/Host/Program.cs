// The host's part, as the tool's main program does it: it creates the services it hands to its components,
// loads the measurement configuration component, opens an experiment, publishes a platform and prints the
// platforms and their rasters as a script reads them through the component's automation objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using torneTec.Common.Configuration;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.OptionsPages;
using torneTec.Common.PlatformServices;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.RasterService.Core;
using torneTec.Common.VOCoordinatorServices;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDesk.Rasters.Interfaces.Dtos;
using torneTec.ControlDeskSequenceController.Callbacks;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.ProjectExperimentInternalLib5;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.Host
{
    public class Program
    {
        public SequenceController SequenceController { get; } = new SequenceController();

        public DeviceCoordinator Devices { get; } = new DeviceCoordinator();

        public ProjectManager ProjectManager { get; private set; }

        public FrameComponentSite Site { get; } = new FrameComponentSite();

        public ContextMenuService ContextMenus { get; } = new ContextMenuService();

        public PropertyGrid PropertyGrid { get; } = new PropertyGrid();

        public RibbonState Ribbon { get; } = new RibbonState();

        public OptionsDialog Options { get; } = new OptionsDialog();

        public ConnectionChangeNotifier ConnectionChanges { get; } = new ConnectionChangeNotifier();

        public VariableVisualizationOptions VariableVisualizationOptions { get; } = new VariableVisualizationOptions();

        public VariablesManagement VariablesManagement { get; private set; }

        /// <summary>The host's feature flags; the platform-trigger feature is off until the host enables it.</summary>
        public FeatureFlagService FeatureFlags { get; } = new FeatureFlagService();

        public MeasurementTriggersDomain MeasurementTriggers { get; private set; }

        public MeasurementConfigurationComponent Component { get; private set; }

        /// <summary>The host's measure data management: the component's events reach its listeners.</summary>
        public MeasureDataManagement MeasureDataManagement { get; } = new MeasureDataManagement();

        /// <summary>
        /// The host's variable-object coordinator: one for the process, as the component keeps it for the process's life
        /// (a second start in the process, as after closing and disconnecting, serves the new start's devices through it).
        /// </summary>
        private static VariableObjectCoordinator variableObjects;

        static Program()
        {
            // As the program's .config does: the resources' reader binds to the version shipped beside the program
            // (a C# script that loads the program has no .config).
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("System.Resources.Extensions,")
                ? Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(typeof(Program).Assembly.Location), "System.Resources.Extensions.dll"))
                : null;
        }

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Host.exe <platform description file> <experiment folder>");
                return 2;
            }

            Program host = Start(args[1], args[0]);
            try
            {
                host.PrintPlatforms(Console.Out);
            }
            finally
            {
                Stop(host);
            }

            return 0;
        }

        /// <summary>
        /// Registers the host's services, loads the component and opens the experiment in the folder; the platforms that the
        /// description files describe are published while the experiment loads, as the host publishes an experiment's platforms.
        /// </summary>
        public static Program Start(string experimentFolder, params string[] descriptionFiles)
        {
            var host = new Program();
            host.ProjectManager = new ProjectManager(host.SequenceController);
            var settings = new SettingsStore(Path.Combine(Path.GetFullPath(experimentFolder) + ".settings"));
            ServiceAccess.RegisterService<ISequenceController>(host.SequenceController);
            ServiceAccess.RegisterService<IDSProjectManager>(host.ProjectManager);
            ServiceAccess.RegisterService<IReadSettings>(settings);
            ServiceAccess.RegisterService<IWriteSettings>(settings);
            host.VariablesManagement = new VariablesManagement(host.Devices);
            ServiceAccess.RegisterService<IVariablesManagement>(host.VariablesManagement);
            ServiceAccess.RegisterService<IVariablesManagementToolAutomationProvider>(new VariablesManagementToolAutomationProvider(host.VariablesManagement.Serializer));
            ServiceAccess.RegisterService<IRibbonState>(host.Ribbon);
            ServiceAccess.RegisterService<IOptionsPageRequest>(host.Options);
            ServiceAccess.RegisterService<IConnectionModificationNotifier>(host.ConnectionChanges);
            ServiceAccess.RegisterService<IVariableVisualizationOptionsChangedEvents>(host.VariableVisualizationOptions);
            ServiceAccess.RegisterService<IPlatformNameProvider>(host.Devices);
            ServiceAccess.RegisterService<IExperimentPlatformAccess>(host.Devices);
            ServiceAccess.RegisterService<_DeviceCoordinator>(host.Devices);
            ServiceAccess.RegisterService<_VariableObjectCoordinator>(new VariableObjectCoordinator(host.Devices));
            ServiceAccess.RegisterService<IVariableObjectConfigurationScope>(new VariableObjectConfigurationScope());
            ServiceAccess.RegisterService<IExtensibleContextMenuService>(host.ContextMenus);
            ServiceAccess.RegisterService<IXGrid>(host.PropertyGrid);
            IServiceProvider services = MeasurementTriggersServices.Create(host.FeatureFlags);
            host.MeasurementTriggers = (MeasurementTriggersDomain)services.GetService(typeof(MeasurementTriggersDomain));
            ServiceAccess.RegisterService<IServiceProvider>(services);
            ServiceAccess.RegisterService<IMeasureDataManagementAccess>(host.MeasureDataManagement);
            ServiceAccess.RegisterService<IMeasurementFileTypeInformation>(new MeasurementFileTypeInformation());

            // The component keeps the first variable-object coordinator for the process's life: it serves this start's devices.
            variableObjects = variableObjects ?? (VariableObjectCoordinator)ServiceAccess.GetService<_VariableObjectCoordinator>();
            variableObjects.Devices = host.Devices;
            ServiceAccess.RegisterService<_VariableObjectCoordinator>(variableObjects);
            host.Component = new MeasurementConfigurationComponent();
            host.Component.SetSite(host.Site);
            host.Site.RaiseConnectToOtherComponents();
            MeasurementSignalList.Instance.EventsInvoker = host.MeasureDataManagement;
            var loadExperiment = (LoadExperimentSequence)host.SequenceController.GetSequence(SequenceTypes.LoadExperiment);
            CSCStepHandler publishPlatforms = context => Array.ForEach(descriptionFiles, host.Publish);
            loadExperiment.LoadExperiment += publishPlatforms;
            try
            {
                Check(host.ProjectManager.OpenExperiment(experimentFolder), "open the experiment");
            }
            finally
            {
                loadExperiment.LoadExperiment -= publishPlatforms;
            }

            return host;
        }

        /// <summary>Publishes the platform that the description file describes.</summary>
        public void Publish(string descriptionFile)
        {
            Device device = Device.Load(descriptionFile);
            Devices.Add(device);
            var sequence = SequenceController.GetSequence(SequenceTypes.PublishVariableDescription);
            var context = (PublishVariableDescriptionContext)sequence.CreateInitialContext();
            context.PlatformId = device.Id;
            context.NewVariableDescription = device;
            (context.RasterService, context.AdditionalRasterProvider) = new RasterService(new[] { device }).WithReplacedAdditionalRasterProvider();
            Check(sequence.Run(context), "publish platform " + device.Id);
            foreach (RasterIdDto rasterId in TriggeredRasters(device))
            {
                MeasurementTriggers.AddRasterTriggers(rasterId);
            }
        }

        /// <summary>Withdraws the platform's variable description: the platform leaves the experiment.</summary>
        public void Withdraw(string platformId)
        {
            var sequence = SequenceController.GetSequence(SequenceTypes.WithdrawVariableDescription);
            var context = (WithdrawVariableDescriptionContext)sequence.CreateInitialContext();
            context.PlatformId = platformId;
            var device = (Device)Devices.QueryDeviceInterface(platformId);
            context.OldVariableDescription = device;
            foreach (RasterIdDto rasterId in TriggeredRasters(device))
            {
                MeasurementTriggers.RemoveRasterTriggers(rasterId);
            }

            Check(sequence.Run(context), "withdraw platform " + platformId);
            Devices.Remove(platformId);
        }

        /// <summary>A connection change, as when devices connect or disconnect variables: the variables' connected state changes within it.</summary>
        public void ChangeConnections(bool connect, params VariableIdentifier[] variables)
        {
            ConnectionChanges.Begin(ConnectionModificationType.Dynamic);
            ((VariableStateManager)VariablesManagement.VariableStateManager).SetConnectedState(variables, connect);
            ConnectionChanges.End(ConnectionModificationType.Dynamic);
        }

        /// <summary>The platforms' automation object, as the host's automation root hands it to scripts.</summary>
        public IXaMeasurementPlatforms Platforms =>
            (IXaMeasurementPlatforms)((IToolAutomationObjectsProvider)ServiceAccess.GetService<IAcquisition>()).AutomationPlatforms;

        /// <summary>The measurement signal list's automation object, as the host's automation root hands it to scripts.</summary>
        public IXaMeasurementSignals Signals =>
            (IXaMeasurementSignals)((IToolAutomationObjectsProvider)ServiceAccess.GetService<IAcquisition>()).AutomationSignals;

        /// <summary>Prints the platforms and their rasters, read through the automation objects.</summary>
        public void PrintPlatforms(TextWriter output)
        {
            IXaMeasurementPlatforms platforms = Platforms;
            output.WriteLine($"{platforms.Count} platform(s)");
            foreach (IXaMeasurementPlatform platform in Enumerate(platforms.GetEnumerator()))
            {
                output.WriteLine($"Platform {platform.Name}");
                foreach (IXaMeasurementRaster raster in Enumerate(platform.Rasters.GetEnumerator()))
                {
                    output.WriteLine($"  Raster {raster.Name}, sampling period {raster.SamplingPeriod} s");
                }
            }
        }

        /// <summary>Closes the experiment and disconnects the component.</summary>
        public static void Stop(Program host)
        {
            Check(host.ProjectManager.CloseExperiment(), "close the experiment");
            host.Site.RaiseRemoveComponentConnections();
            host.Site.RaiseDisconnect();
        }

        /// <summary>The rasters with start and stop triggers: those whose group supports triggering.</summary>
        private static IEnumerable<RasterIdDto> TriggeredRasters(Device device) =>
            device.RasterGroups.Where(group => group.TriggerCapabilities != RasterCapabilities.None).Select(group => new RasterIdDto(group.Name, device.Id));

        public static IEnumerable Enumerate(IEnumerator enumerator)
        {
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current;
            }
        }

        private static void Check(ICSCErrorInfo result, string what)
        {
            if (!result.Success)
            {
                throw new InvalidOperationException("Could not " + what + ".", ((ErrorInfo)result).Error);
            }
        }
    }
}
