/*
 * Serves as the central COM-visible hub of the measurement configuration. The constructor
 * publishes the single instance under many service interfaces and loads the general properties.
 * ConnectToOtherComponents then builds the acquisition, triggers, recorders, domain adapter,
 * signal manager and ribbon updater, and Terminate tears them down again. Signal lookup and
 * creation mostly go through SignalManager, with platforms resolved from Acquisition.Platforms, so
 * those calls need ConnectToOtherComponents to have run. The Ask* methods work out the transitive
 * effects of removing, activating or deactivating signals across calculated variables, triggers
 * and recorders. They ask the user through the message handler and apply the changes inside a
 * variable-object scope.
 */
using torneTec.Common.MessageHandler;
using torneTec.Common.Types;
using torneTec.Common.Types.Utilities;
using torneTec.Common.Types.ExtensionMethods.EnumerableExtension;
using torneTec.Common.Types.ExtensionMethods.ListExtension;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.Automation;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Manager.Recording;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.MeasurementConfiguration.Ribbon;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.PlatformServices;
using IO = System.IO;
using Types = torneTec.Common.Types;
using Serialization = torneTec.Common.Serialization;
using torneTec.Common.DataTypes;
using torneTec.Common.Automation;
using System.Diagnostics;
using torneTec.ControlDesk.Ribbon;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.MeasurementConfigurationInterfaces;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.Common.OptionsPages;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VOCoordinatorServices;
using torneTec.Common.Core;

namespace torneTec.MeasurementConfiguration.Manager
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IMeasurementConfigurationEventsCOM))]
    [ComVisible(true)]
    public partial class MeasurementSignalList : IMeasurementConfigurationAccess, IMeasurementSignalAccess, ILegacySignalAccess, ISignalAccess, IMeasurementConfigurationEvents, IRasterProviderAccess, ISignalBufferProvider, IMeasurementConfigurationServices, IMeasurementConfigurationServicesInternal, IMeasurementConfigurationMC3Access, IMeasurementConfigurationManagerServices
    {
        /// <summary>
        /// These trigger, recorder and automation objects are created only in
        /// ConnectToOtherComponents and stay null before that call. Terminate disposes and clears
        /// only acquisition among them.
        /// </summary>
        private Acquisition acquisition;
        private HostTriggers hostTriggers;
        private DurationTriggers durationTriggers;
        private SampleCountTriggers sampleCountTriggers;
        /// <summary>
        /// The automation wrappers each wrap the matching trigger or recorder collection built just
        /// before them. They are exposed untyped through AutomationDurationTriggers,
        /// AutomationSampleCountTriggers and AutomationRecorders.
        /// </summary>
        private DurationTriggersAutomation durationTriggersAutomation;
        private SampleCountTriggersAutomation sampleCountTriggersAutomation;
        private RecordersAutomation recordersAutomation;
        private Recording.Recorders recorders;
        /// <summary>
        /// Built last in ConnectToOtherComponents from this object, the recorders and the ribbon
        /// state service. It is disposed first in Terminate.
        /// </summary>
        private RibbonStateUpdater ribbonStateUpdater;

        internal Acquisition Acquisition => acquisition;

        internal Recording.Recorders Recorders => recorders;

        /// <summary>
        /// Created and loaded in the constructor and written back in Terminate. It is registered as
        /// IMeasurementConfigurationProperties, and cleared again, only when an options page
        /// service is present.
        /// </summary>
        internal MeasurementConfigurationProperties GeneralProperties { get; private set; }

        /// <summary>
        /// Dispatcher.CurrentDispatcher returns, creating it if needed, the dispatcher of the
        /// thread that runs the constructor.
        /// </summary>
        internal System.Windows.Threading.Dispatcher DispatcherMainThread { get; private set; }
        internal DomainAdapter DomainAdapter { get; private set; }

        /// <summary>
        /// Holds the most recently constructed object. GetRasterProviderRecorded reads it instead
        /// of this.
        /// </summary>
        public static MeasurementSignalList Instance { get; private set; }

        public MeasurementSignalList()
        {
            // Set before any service registration, so code reached through the registered services
            // can already use Instance.
            Instance = this;

            DispatcherMainThread = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            // The serializer exists from construction on, before ConnectToOtherComponents.
            // Deserialize and Serialize depend on it, RaiseSignalAdded reads its ExperimentLoading
            // flag, and Terminate sets it to null.
            Serializer = new Serializer();
            // These registrations happen before acquisition, triggers and recorders exist. Until
            // ConnectToOtherComponents runs, members reached through these services that touch
            // Acquisition or SignalManager find them null. IAcquisition, IRecorders and
            // IRecordersEvents are registered later, in ConnectToOtherComponents.
            Types.Utilities.ServiceAccess.RegisterService<IMeasurementDragDropServices>(new MeasurementDragDropServices());
            Types.Utilities.ServiceAccess.RegisterService<IMeasurementSignalAccess>(this);
            Types.Utilities.ServiceAccess.RegisterService<IRasterProviderAccess>(this);
            Types.Utilities.ServiceAccess.RegisterService<ISignalBufferProvider>(this);
            Types.Utilities.ServiceAccess.RegisterService<IMeasurementConfigurationAccess>(this);
            Types.Utilities.ServiceAccess.RegisterService<IMeasurementConfigurationEvents>(this);
            Types.Utilities.ServiceAccess.RegisterService<IMeasurementConfigurationServices>(this);
            Types.Utilities.ServiceAccess.RegisterService<IMeasurementConfigurationServicesInternal>(this);
            Types.Utilities.ServiceAccess.RegisterService<IMeasurementConfigurationMC3Access>(this);
            // Each added signal, temporary or not (the flag is discarded), and each signal about
            // to be removed marks the experiment and the signal's raster container as modified.
            SignalAdded += (ISignal sig, bool _) => { MarkExperimentModified(sig); };
            SignalRemoving += new SignalRemovingEventHandler(MarkExperimentModified);

            // Loaded here through Deserialize; Terminate calls Serialize to write it back.
            GeneralProperties = new MeasurementConfigurationProperties();
            GeneralProperties.Deserialize();
        }

        /// <summary>
        /// Assigned in ConnectToOtherComponents from Acquisition.Platforms and null before that.
        /// </summary>
        internal SignalManager SignalManager { get; private set; }
        internal Serializer Serializer { get; private set; }

        /// <summary>
        /// Forwards to the optional IVariableObjectConfigurationScope service and does nothing when
        /// it is not registered. AskRemoveSignals, CreateSignals and SwitchSignals wrap their bulk
        /// changes in a BeginVoScope/EndVoScope pair.
        /// </summary>
        public static void BeginVoScope()
        {
            IVariableObjectConfigurationScope scope = Types.Utilities.ServiceAccess.GetService<IVariableObjectConfigurationScope>();

            if (scope is not null)
                scope.BeginScope();
        }
        /// <summary>
        /// Closes the scope opened by BeginVoScope; each call site pairs the two around its loop.
        /// </summary>
        public static void EndVoScope()
        {
            IVariableObjectConfigurationScope scope = Types.Utilities.ServiceAccess.GetService<IVariableObjectConfigurationScope>();

            if (scope is not null)
                scope.EndScope();
        }

        /// <summary>
        /// Returns a submitted DynamicAxisFound message for variables whose axis point count can
        /// change at run time; otherwise it returns null. For a lookup this means COMSInterval
        /// resize mode with at least one calibratable axis that has a non-null AxisPointCount. For
        /// a calibratable axis it means COMSInterval with its own AxisPointCount non-null.
        /// CanBeMeasured applies the same test as a boolean.
        /// </summary>
        public static IMessage CheckDynamicAxisPoints(IVariable v)
        {
            IMessage retVal = null;
            bool dynamicAxisPoints = false;

            if (v is ILookupVariable lv)
            {
                dynamicAxisPoints = lv.TypeInfo.ResizeMode == ResizeMode.COMSInterval && lv.Axes.OfType<ICalibratableAxis>().Any(ca => ca.AxisPointCount is not null);
            }

            // When a variable is both a lookup and a calibratable axis, this result replaces the
            // lookup result computed above.
            if (v is ICalibratableAxis cv)
            {
                dynamicAxisPoints = cv.TypeInfo.ResizeMode == ResizeMode.COMSInterval && cv.AxisPointCount is not null;
            }

            if (dynamicAxisPoints)
            {
                string uniqueName = GetUniqueName(v);

                retVal = MessageHandlerAccess.MessageHandler.SubmitMessage(
                                new DynamicAxisFound(uniqueName), null, null);
            }

            return retVal;
        }

        /// <summary>
        /// Returns a submitted StructFound message naming the variable when it is a struct, and
        /// null for any other variable.
        /// </summary>
        public static IMessage CheckStruct(IVariable v)
        {
            IMessage retVal = null;

            if (v is IStructVariable)
            {
                var uniqueName = GetUniqueName(v);
                retVal = MessageHandlerAccess.MessageHandler.SubmitMessage(
                                new StructFound(uniqueName), null, null);
            }

            return retVal;
        }

        /// <summary>
        /// Maps each client type to a display label. ClientUsage indexes it directly, so a client
        /// whose Type is not listed here makes the lookup throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<SignalClientType, string> ClientTypes = new Dictionary<SignalClientType, string>
        {
            { SignalClientType.CalculatedVariable, Resources.stringClientTypeCalculatedVariable },
            { SignalClientType.MC3, Resources.stringClientTypeMC3 },
            { SignalClientType.Recorder, Resources.stringClientTypeRecorder },
            { SignalClientType.Trigger, Resources.stringClientTypeTrigger },
            { SignalClientType.VariableAccess, Resources.stringClientTypeVarAccess }
        };

        /// <summary>
        /// Gives false for identifiers that do not resolve, for structs and for variables with
        /// dynamic axis points, the cases CheckStruct and CheckDynamicAxisPoints report. It gives
        /// true otherwise.
        /// </summary>
        public static bool CanBeMeasured(VariableIdentifier variableIdentifier)
        {
            if (!ServiceAccess.GetService<IVariablesManagement>().IdentifierConverter.TryResolve(ref variableIdentifier, out IVariable variable))
                return false;

            if (variable is IStructVariable)
                return false;

            if (variable is ILookupVariable lookup)
            {
                if (lookup.TypeInfo.ResizeMode == ResizeMode.COMSInterval)
                {
                    // A COMSInterval lookup is measurable only when none of its calibratable axes
                    // has an AxisPointCount. Lookups with any other resize mode are always
                    // measurable.
                    return !lookup.Axes.OfType<ICalibratableAxis>().Any(ca => ca.AxisPointCount is not null);
                }

                return true;
            }

            // True for anything that is not a calibratable axis. An axis is rejected only when it
            // is COMSInterval and has an AxisPointCount.
            return variable is not ICalibratableAxis calibratable || (calibratable.TypeInfo.ResizeMode != ResizeMode.COMSInterval || calibratable.AxisPointCount is null);
        }

        /// <summary>
        /// Builds the consumer text shown in prompts and tooltips. A client named "Rec1" of type
        /// Recorder yields "Rec1 (&lt;recorder label&gt;)", while a VariableAccess client yields
        /// just its label.
        /// </summary>
        protected string ClientUsage(ISignalEventsClient client)
        {
            var type = ClientTypes[client.Type];
            return client.Type == SignalClientType.VariableAccess ? type : $"{client.DisplayName} ({type})";
        }

        /// <summary>
        /// Treats the client's DisplayName as "&lt;parent path&gt;/&lt;unique name&gt;". For
        /// "Calc/Sum/Out" the parent is "Calc/Sum" and the unique name is "Out". The parent is
        /// looked up in the root group of the first calculated-variable description, and the signal
        /// is fetched from the calculated-variables platform with the same flags the non-temporary
        /// GetSignal uses. The method returns null when the name has no '/' or the parent is not
        /// found.
        /// </summary>
        private ISignal GetCalculatedSignal(ISignalEventsClient client)
        {
            ISignal calcSignal = null;

            string[] pathElements = client.DisplayName.Split('/');
            if (pathElements.Length >= 2)
            {
                string parentName = client.DisplayName.Substring(0, client.DisplayName.LastIndexOf('/'));
                string uniqueName = pathElements.Last();

                var vms = ServiceAccess.GetService<IVariablesManagement>();
                if (vms.ActiveExperiment.CalculatedVariables.VariableDescriptions.First().RootGroup.Variables.TryGetValue(parentName, out IVariable parentVariable))
                {
                    var varId = vms.IdentifierConverter.FromVariable(parentVariable);
                    var sigId = new SignalIdentifier(varId, uniqueName);

                    Platforms platforms = (Platforms)Acquisition.Platforms;
                    calcSignal = SignalManager.GetSignal(platforms.CalculatedVariablesPlatform, sigId, false, true);
                }
            }
            return calcSignal;
        }

        /// <summary>
        /// Lazily yields every client of the signal except recorders with automatic signal
        /// configuration enabled. For each calculated-variable client, which is yielded itself, it
        /// also recurses into the clients of that calculated variable's signal, so whole chains of
        /// calculated variables are followed.
        /// </summary>
        private IEnumerable<ISignalEventsClient> GetTransitiveClients(ISignal signal)
        {
            foreach (var client in signal.Clients)
            {
                if (!(client is IRecorder) || !(client as IRecorder).AutomaticSignalConfigurationEnabled)
                {
                    yield return client;
                }

                if (client.Type == SignalClientType.CalculatedVariable)
                {
                    var calcvarSignal = GetCalculatedSignal(client);
                    var transitiveClients = GetTransitiveClients(calcvarSignal);

                    foreach (var transitiveClient in transitiveClients)
                    {
                        yield return transitiveClient;
                    }
                }
            }
        }

        /// <summary>
        /// Gathers every trigger offered by any platform plus the duration and sample count
        /// triggers that implement IUniqueKey. Distinct removes objects reachable by more than one
        /// route. GetMeasurementConfigurationObject searches this sequence.
        /// </summary>
        public IEnumerable<IUniqueKey> KeyedObjects()
        {
            var triggers = Acquisition.Platforms.SelectMany(p => p.AvailableTriggers).OfType<IUniqueKey>();
            var durations = DurationTriggers.OfType<IUniqueKey>();
            var sampleCounts = SampleCountTriggers.OfType<IUniqueKey>();
            return triggers.Concat(durations)
                           .Concat(sampleCounts)
                           .Distinct();
        }

        /// <summary>
        /// Calculated variables get the fixed name "__Calculated". Other variables get the platform
        /// id that the active experiment assigns to their parent container part.
        /// </summary>
        public string GetPlatformName(IVariable variable)
        {
            if (variable is ICalculatedVariable)
                return "__Calculated";

            return ServiceAccess.GetService<IVariablesManagement>().ActiveExperiment.GetPlatformIdOfVariableDescription(variable.ParentContainerPart);
        }

        /// <summary>
        /// Returns null when the identifier cannot be resolved to a variable.
        /// </summary>
        public string GetPlatformName(VariableIdentifier variableIdentifier)
        {
            if (ServiceAccess.GetService<IVariablesManagement>().IdentifierConverter.TryResolve(ref variableIdentifier, out IVariable variable))
                return GetPlatformName(variable);

            return null;
        }

        /// <summary>
        /// Inputs without a Uri give null. Otherwise the Uri is deserialized to a variable
        /// identifier and resolved, and the method gives null if resolution fails.
        /// </summary>
        public static IVariable GetVariableForInputSignal(ICalculatedVariableInput inputSignal)
        {
            if (inputSignal.Uri == null)
                return null;

            var vms = ServiceAccess.GetService<IVariablesManagement>();
            VariableIdentifier variableIdentifier = vms.IdentifierSerializer.Deserialize(inputSignal.Uri).VariableIdentifier;

            if (vms.IdentifierConverter.TryResolve(ref variableIdentifier, out IVariable variable))
                return variable;

            return null;
        }

        /// <summary>
        /// Lazily yields direct dependencies only. For a lookup it yields each shared calibratable
        /// axis and each axis's input quantity, in axis order. A shared axis yields its own input
        /// quantity. For a lookup with shared axes A (input X) and B (input Y) the order is A, X,
        /// B, Y.
        /// </summary>
        public static IEnumerable<IVariable> GetLookupDependencyVariables(IVariable variable)
        {
            if (variable is ILookupVariable lookup)
            {
                foreach (IAxis axis in lookup.Axes)
                {
                    if (axis is ICalibratableAxis calibratable && calibratable.IsShared)
                        yield return axis;

                    if (axis.InputQuantity is not null)
                        yield return axis.InputQuantity;
                }
            }

            if (variable is ICalibratableAxis sharedAxis && sharedAxis.IsShared && sharedAxis.InputQuantity is not null)
                yield return sharedAxis.InputQuantity;
        }

        /// <summary>
        /// For a lookup, yields all shared axes first and then, through recursion, each axis's
        /// input quantity. An axis with an input quantity yields it whether shared or not. With
        /// shared axes A (input X) and B (input Y) the order is A, B, X, Y, unlike
        /// GetLookupDependencyVariables.
        /// </summary>
        public static IEnumerable<IVariable> GetLookupDependencies(IVariable variable)
        {
            static bool IsSharedAxis(IAxis axis) => axis is ICalibratableAxis calibratable && calibratable.IsShared;

            if (variable is ILookupVariable lookup)
                return lookup.Axes.Where(IsSharedAxis).Concat<IVariable>(lookup.Axes.SelectMany(GetLookupDependencies));

            if (variable is IAxis axis && axis.InputQuantity is not null)
                return axis.InputQuantity.AsSingleEnumerable<IVariable>();

            return Enumerable.Empty<IVariable>();
        }

        /// <summary>
        /// A non-calculated variable is valid when the given container's raster service finds a
        /// group for rasterName. A calculated variable is valid if the calculated-variables
        /// platform has that group. Failing that, it is valid if any input with a non-empty Uri
        /// resolves and is valid, checked recursively on the input's own platform. Each check waits
        /// synchronously on the raster service through Result.
        /// </summary>
        internal bool IsValidRaster(IVariable variable, string rasterName, RasterContainer rasterContainer)
        {
            bool IsAvailableOnPlatform(IRasterContainer container) => container.RasterService.GetRasterGroup(variable, rasterName).Result is not null;

            var vms = ServiceAccess.GetService<IVariablesManagement>();
            var platforms = (Platforms)Acquisition.Platforms;

            if (variable is ICalculatedVariable calculatedVariable)
            {
                if (IsAvailableOnPlatform(platforms.CalculatedVariablesPlatform))
                    return true;

                // Inputs are tried in order, and the first input that supports the raster ends the
                // search with true.
                foreach (string uri in calculatedVariable.Inputs.Select(input => input.Uri).Where(uri => !string.IsNullOrEmpty(uri)))
                {
                    VariableIdentifier inputIdentifier = vms.IdentifierSerializer.Deserialize(uri).VariableIdentifier;
                    if (vms.IdentifierConverter.TryResolve(ref inputIdentifier, out IVariable inputVariable))
                    {
                        Platform inputPlatform = GetPlatform(inputIdentifier);
                        if (IsValidRaster(inputVariable, rasterName, inputPlatform))
                            return true;
                    }
                }

                return false;
            }

            return rasterContainer.RasterService.GetRasterGroup(variable, rasterName).Result is not null;
        }

        /// <summary>
        /// Matches platform and raster by exact name. It returns null when the platforms collection
        /// is not a Platforms instance or either name has no match.
        /// </summary>
        public IRaster GetRaster(string platformName, string rasterName)
        {
            IRaster raster = null;

            if (Acquisition.Platforms is Platforms platforms)
            {
                Platform platform = platforms.AllPlatforms.FirstOrDefault(p => p.Name == platformName);
                if (platform != null)
                {
                    raster = platform.Rasters.OfType<IRaster>().FirstOrDefault(r => r.Name == rasterName);
                }
            }

            return raster;
        }

        /// <summary>
        /// The explicit implementations expose the backing fields directly, so they read null
        /// before ConnectToOtherComponents.
        /// </summary>
        IAcquisition IMeasurementConfigurationAccess.Acquisition => acquisition;
        public IHostTriggers HostTriggers => hostTriggers;
        public IDurationTriggers DurationTriggers => durationTriggers;
        public ISampleCountTriggers SampleCountTriggers => sampleCountTriggers;
        public object AutomationDurationTriggers => durationTriggersAutomation;
        public object AutomationSampleCountTriggers => sampleCountTriggersAutomation;
        public object AutomationRecorders => recordersAutomation;
        IRecorders IMeasurementConfigurationAccess.Recorders => recorders;
        public string[] AvailableTriggerRules { get; set; }

        /// <summary>
        /// Optional outgoing event sink; when it is null, RaiseSignalAdded and RaiseSignalRemoving
        /// only notify local subscribers.
        /// </summary>
        public IMeasureDataManagementEventsInvoker EventsInvoker { get; set; }

        public IMeasureDataManagementAccess MeasureDataManagementAccess { get; set; }

        /// <summary>
        /// The order here matters because later objects are built from earlier ones. Recorders take
        /// Acquisition, SignalManager takes Acquisition.Platforms, and the ribbon updater takes the
        /// recorders. Each service is registered as soon as its object exists.
        /// </summary>
        public void ConnectToOtherComponents()
        {
            // Paired with Unadvise at the end of Terminate.
            ConnectionModificationNotifier.Instance.Advise();
            MeasureDataManagementAccess = Types.Utilities.ServiceAccess.GetService<IMeasureDataManagementAccess>();
            var optionsPageService = Types.Utilities.ServiceAccess.GetService<IOptionsPageRequest>();
            // The properties service and the options page handler are tied to the options page
            // service being present; Terminate checks the same condition before undoing both.
            if (optionsPageService is not null)
            {
                optionsPageService.PageRequested += PageRequested;
                Types.Utilities.ServiceAccess.RegisterService<IMeasurementConfigurationProperties>(GeneralProperties);
            }
            acquisition = new Acquisition();
            Types.Utilities.ServiceAccess.RegisterService<IAcquisition>(acquisition);
            hostTriggers = new HostTriggers();
            durationTriggers = new DurationTriggers();
            sampleCountTriggers = new SampleCountTriggers();
            durationTriggersAutomation = new DurationTriggersAutomation(durationTriggers);
            sampleCountTriggersAutomation = new SampleCountTriggersAutomation(sampleCountTriggers);
            recorders = new Recording.Recorders(Acquisition);
            Types.Utilities.ServiceAccess.RegisterService<IRecorders>(recorders);
            Types.Utilities.ServiceAccess.RegisterService<IRecordersEvents>(recorders);
            recordersAutomation = new RecordersAutomation(recorders);
            DomainAdapter = new DomainAdapter(MessageHandlerAccess.MessageHandler, this);
            SignalManager = new SignalManager(Acquisition.Platforms);
            ribbonStateUpdater = new RibbonStateUpdater(this, recorders, ServiceAccess.GetService<IRibbonState>());
        }

        /// <summary>
        /// Releases in roughly reverse order of ConnectToOtherComponents. It dereferences
        /// ribbonStateUpdater without a check, so it expects ConnectToOtherComponents to have run.
        /// </summary>
        public void Terminate()
        {
            ribbonStateUpdater.Dispose();
            // Written back before the options branch below may set GeneralProperties to null.
            GeneralProperties.Serialize();

            DomainAdapter?.Terminate();
            DomainAdapter = null;
            var optionsPageService = Types.Utilities.ServiceAccess.GetService<IOptionsPageRequest>();
            if (optionsPageService is not null)
            {
                optionsPageService.PageRequested -= PageRequested;
                GeneralProperties = null;
                Types.Utilities.ServiceAccess.UnregisterService<IMeasurementConfigurationProperties>();
            }
            Serializer = null;
            // The experiment is destroyed only when an acquisition existed, which also keeps a
            // repeated Terminate from doing it twice.
            if (acquisition != null)
            {
                acquisition.Dispose();
                acquisition = null;
                ProjectExperiment.Destroy();
            }
            ConnectionModificationNotifier.Instance.Unadvise();
            MeasureDataManagementAccess = null;
        }

        /// <summary>
        /// Loads the stream into the serializer's memory and then restores the sections in a fixed
        /// order. The next unique key comes first, then duration triggers, sample count triggers,
        /// acquisition, recorders and the sorted column. Any exception is traced and swallowed,
        /// leaving whatever sections were already restored in place.
        /// </summary>
        public void Deserialize(Serialization.IDSSerialize stream)
        {
            try
            {
                Serializer.DeserializeToMemory(stream);

                Serializer.DeserializeNextUniqueKey();

                Serializer.DeserializeDurationTriggers();
                Serializer.DeserializeSampleCountTriggers();
                Serializer.DeserializeAcquisition();
                Serializer.DeserializeRecorders();
                Serializer.DeserializeSortedColumn();
            }
            catch (Exception ex)
            {
                Trace.TraceError("DeSerialize Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Exceptions from serialization are only traced, so the caller gets no sign of failure.
        /// </summary>
        public void Serialize(Serialization.IDSSerialize stream)
        {
            try
            {
                Serializer.Serialize(stream);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Serialize Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Always returns 0; errors from StartMeasuring propagate as exceptions instead.
        /// </summary>
        public int StartMeasurement()
        {
            Acquisition.StartMeasuring();

            return 0;
        }

        public int StopMeasurement()
        {
            Acquisition.StopMeasuring();

            return 0;
        }

        /// <summary>
        /// Each recorder updates its own references from oldName to newName; the collection is
        /// enumerated as concrete Recorder objects.
        /// </summary>
        public void NotifyHostTriggerRuleNameChanged(string oldName, string newName)
        {
            foreach (Recorder recorder in Recorders)
            {
                recorder.NotifyHostTriggerRuleNameChanged(oldName, newName);
            }
        }

        /// <summary>
        /// Inserts a new signal. Meant for signals where the raster is not arbitrarily selectable by the user (such as host service).
        /// </summary>
        /// <remarks>
        /// This function is part of the Signal Wrapper interface.
        /// </remarks>
        /// <param name="platform">Identifier of the platform that is responsible to update values on the raster.</param>
        /// <param name="raster">Name of the raster used to update the values.</param>
        /// <param name="variable">Name of the variable you want to use to generate a signal.</param>
        /// <returns>The newly generated signal.</returns>
        public ISignal GetSignal(string platform, string raster, string variable)
        {
            // An InvalidOperationException from the signal manager is rethrown as an
            // ArgumentException without message or inner exception. Other exceptions pass through
            // unchanged.
            try
            {
                return SignalManager.GetSignal(platform, raster, variable, false, true);
            }
            catch (InvalidOperationException)
            {
                throw new ArgumentException();
            }
        }
        /// <summary>
        /// Same lookup as GetSignal but with the temporary flag set, and without the exception
        /// translation.
        /// </summary>
        public ISignal GetTemporarySignal(string platform, string raster, string variable)
        {
            return SignalManager.GetSignal(platform, raster, variable, true, true);
        }

        public ISignal FindSignal(string platform, string raster, string variable)
        {
            return SignalManager.FindSignal(platform, raster, variable);
        }

        /// <summary>
        /// Collects signals from every origin, keeping only those that have a signal buffer.
        /// RemoveAllSignals therefore removes only buffered signals.
        /// </summary>
        public ISignals GetAllSignals()
        {
            SignalsCollection signals = new SignalsCollection();
            foreach (var signalOrigin in SignalManager.SignalOrigins)
            {
                foreach (var signal in signalOrigin.Signals.Where(sig => sig.SignalBuffer is not null))
                {
                    signals.Add(signal);
                }
            }
            return signals;
        }
        /// <summary>
        /// Makes the same signal manager call as GetSignal(string, string, string) but lets
        /// InvalidOperationException through untranslated.
        /// </summary>
        public ISignal GetSignalMultiRaster(string platform, string raster, string variable)
        {
            return SignalManager.GetSignal(platform, raster, variable, false, true);
        }

        /// <summary>
        /// If no platform has the given name, null is passed on to FindSignalOrigin. A missing
        /// origin gives a null provider.
        /// </summary>
        public IRasterProvider GetRasterProvider(string platformName, string variableName)
        {
            var platform = ((Platforms)Acquisition.Platforms).AllPlatforms.FirstOrDefault(p => p.Name == platformName);
            var origin = SignalManager.FindSignalOrigin(platform, variableName);
            return origin?.CreateRasterProvider();
        }
        /// <summary>
        /// Delegates to the measure data management access fetched in ConnectToOtherComponents.
        /// </summary>
        public IRasterProvider GetRasterProviderRecorded(string fileName, string platformName, string variableName)
        {
            return Instance.MeasureDataManagementAccess.GetRasterProviderRecorded(fileName, platformName, variableName);
        }

        /// <summary>
        /// An empty raster name asks the signal manager for the variable's default buffer.
        /// </summary>
        public ISignalBuffer GetDefaultSignalBuffer(string platformName, string variableName)
        {
            return GetSignalBuffer(platformName, variableName, string.Empty);
        }

        /// <summary>
        /// Any exception from the signal manager turns into a null result.
        /// </summary>
        public ISignalBuffer GetSignalBuffer(string platformName, string variableName, string rasterName)
        {
            ISignalBuffer retVal = null;
            try
            {
                retVal = SignalManager.GetSignalBuffer(platformName, variableName, rasterName);
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Local subscribers, including the experiment-modified handler from the constructor, are
        /// always notified. The external EventsInvoker is skipped while an experiment is loading,
        /// so signals recreated during a load are not broadcast one by one.
        /// </summary>
        public void RaiseSignalAdded(ISignal signal, bool temporary)
        {
            if (SignalAdded is not null)
                SignalAdded(signal, temporary);

            if (EventsInvoker is not null)
            {
                if (!Serializer.ExperimentLoading)
                {
                    EventsInvoker.InvokeMeasurementSignalAdded(signal);
                }
            }
        }

        /// <summary>
        /// The external invoker is notified before local subscribers, the reverse of the order in
        /// RaiseSignalAdded.
        /// </summary>
        public void RaiseSignalRemoving(ISignal signal)
        {
            if (EventsInvoker is not null)
                EventsInvoker.InvokeMeasurementSignalRemoving(signal);

            if (SignalRemoving is not null)
                SignalRemoving(signal);
        }

        public void RaiseSignalRemoved(ISignal signal)
        {
            if (SignalRemoved is not null)
                SignalRemoved(signal);
        }

        public void RaiseConfigurationFinished(string platformId)
        {
            if (ConfigurationFinished is not null)
                ConfigurationFinished(platformId);
        }

        public event SignalAddedEventHandler SignalAdded;
        public event SignalRemovingEventHandler SignalRemoving;
        /// <summary>
        /// Internal only, so it is not exposed as a COM event; RaiseSignalRemoved raises it.
        /// </summary>
        internal event SignalRemovedEventHandler SignalRemoved;
        /// <summary>
        /// Raised by AskRemoveSignals with the complete array of signals to remove, including
        /// dependent calculated signals, before any of them is removed.
        /// </summary>
        public event PrepareRemoveSignalsEventHandler PrepareRemoveSignals;
        public event ConfigurationFinishedHandler ConfigurationFinished;
        /// <summary>
        /// Searches KeyedObjects linearly and returns null when no object has the key.
        /// </summary>
        public IUniqueKey GetMeasurementConfigurationObject(ulong uniqueKey)
        {
            return KeyedObjects().FirstOrDefault(obj => obj.Key == uniqueKey);
        }

        /// <summary>
        /// Takes the given origins plus all their transitive input origins, removes duplicates and
        /// keeps only the inactive ones. If any remain, the user sees one prompt listing their
        /// names, one per line. On Yes, or when nothing needs asking, all of them are activated.
        /// The result is true also when there was nothing to activate.
        /// </summary>
        public bool AskActivateTriggerOrigins(ISignalOrigin[] origins)
        {
            bool doActivate = true;
            var transitive = origins.SelectMany(orig => SignalManager.GetTransitiveInputOrigins(orig));
            var transOrigins = origins.Concat(transitive).Distinct().Where(orig => !orig.Active).ToList();
            if (transOrigins.Any())
            {
                var originsDescr = string.Join("\n", transOrigins.Select(orig => orig.DisplayName));
                var msg = MessageHandlerAccess.MessageHandler.SubmitMessage(
                    new ActivateTriggerRules(originsDescr),
                    null, null);

                if (DialogResultCode.Yes !=
                    MessageHandlerAccess.MessageHandler.DisplayMessages(msg, msg, Resources.stringDisplayModuleName))
                {
                    doActivate = false;
                }
            }

            if (doActivate)
            {
                foreach (var orig in transOrigins)
                    orig.Active = true;
            }

            return doActivate;
        }

        /// <summary>
        /// The result of AskActivateVariables is discarded, so a declined prompt leaves the origin
        /// inactive without notice.
        /// </summary>
        public void ActivateOrigin(ISignalOrigin origin)
        {
            var origins = new[] { origin };
            AskActivateVariables(origins);

        }

        public void DeactivateOrigin(ISignalOrigin origin)
        {
            var origins = new[] { origin };
            AskDeactivateVariables(origins);
        }

        /// <summary>
        /// Goes through the same prompt as a bulk removal, so the user may decline.
        /// </summary>
        public void RemoveSignal(ISignal signal)
        {
            ISignal[] signals = new ISignal[] { signal };
            AskRemoveSignals(signals);
        }

        public void RemoveAllSignals()
        {
            var signals = GetAllSignals();

            AskRemoveSignals(signals);
        }

        /// <summary>
        /// Acts only while measuring and when the properties service exists. Outside automation
        /// with AskBeforeRestartMeasuring set, the dialog decides, and its store option makes the
        /// choice the new default and stops further prompts. Otherwise AutoRestartMeasuring decides
        /// directly. For example, with ask off and auto-restart on, measuring simply restarts.
        /// </summary>
        public void AskRestartMeasuring()
        {
            var props = ServiceAccess.GetService<IMeasurementConfigurationProperties>();

            if (Acquisition.IsMeasuring && (props is not null))
            {
                bool restart = props.AutoRestartMeasuring;
                bool ask = props.AskBeforeRestartMeasuring;

                // The non-short-circuit & evaluates both operands and gives the same result as &&
                // here.
                if (!AutomationFlag.IsAutomated & ask)
                {
                    RestartMeasuringForm dialog = new RestartMeasuringForm(restart);
                    restart = (dialog.ShowDialog() == DialogResult.Yes);
                    if (dialog.StoreSettings)
                    {
                        props.AutoRestartMeasuring = restart;
                        props.AskBeforeRestartMeasuring = false;
                    }
                }

                // A restart is a stop followed by a start on the same acquisition.
                if (restart)
                {
                    Acquisition.StopMeasuring();
                    Acquisition.StartMeasuring();
                }
            }
        }

        /// <summary>
        /// With multi-raster allowed, new signals are added next to existing ones; otherwise
        /// existing signals are moved to the raster. Calculated variables are refreshed afterwards.
        /// It always returns true and shows no prompt itself.
        /// </summary>
        public bool AskCreateSignals(IEnumerable<ISignalOrigin> origins, IRaster raster, bool allowMultiRaster)
        {
            if (allowMultiRaster)
                CreateSignals(origins, raster);
            else
                SwitchSignals(origins, raster);

            SignalManager.UpdateCalculatedVariables();

            return true;
        }

        /// <summary>
        /// Finds, for each signal, the clients that would lose their input, taking the whole set
        /// into account. Calculated variables that lose all valid inputs are added to the deletion.
        /// If any client is affected, one prompt lists every such signal with its consumers. On
        /// Yes, or with nothing to ask, the signals are removed in a scope and calculated variables
        /// are refreshed.
        /// </summary>
        public bool AskRemoveSignals(IEnumerable<ISignal> signals)
        {
            bool doDelete = true;
            HashSet<ISignal> addSignalsToDelete = new HashSet<ISignal>();

            var sigForClients = new Dictionary<ISignal, List<ISignalEventsClient>>();
            foreach (var signal in signals)
            {
                // The full set is passed so that a client still served by a signal outside the set
                // does not count as affected.
                var affectedClients = AffectedClients(signal, signals);
                foreach (var client in affectedClients)
                {
                    if (client.Type == SignalClientType.CalculatedVariable)
                    {
                        // A calculated variable that loses its inputs is removed together with the
                        // requested signals.
                        var calcSignal = GetCalculatedSignal(client);
                        addSignalsToDelete.Add(calcSignal);
                    }
                }

                // Signals without affected clients do not appear in the prompt.
                if (affectedClients.Any())
                    sigForClients[signal] = affectedClients;
            }

            if (sigForClients.Any())
            {
                var msg = MessageHandlerAccess.MessageHandler.SubmitMessage(new SignalsUsedByClients(), null, null);

                foreach (var signal in sigForClients.Keys)
                {
                    // Each prompt line reads like "Speed (Platform A, 10ms)" with its distinct
                    // consumers joined by commas.
                    IEnumerable<string> status = sigForClients[signal].Select(client => ClientUsage(client)).Distinct();
                    string clientsTxt = string.Join(", ", status);
                    var signalDescr = string.Format("{0} ({1}, {2})",
                        signal.Origin.DisplayName,
                        signal.Raster.Platform.DisplayName,
                        signal.Raster.Name);
                    MessageHandlerAccess.MessageHandler.SubmitMessage(new SignalUsedByClients(signalDescr, clientsTxt), msg, null);
                }

                if (DialogResultCode.Yes != MessageHandlerAccess.MessageHandler.DisplayMessages(msg, msg, Resources.stringDisplayModuleName))
                {
                    doDelete = false;
                }
            }

            if (doDelete)
            {
                BeginVoScope();
                var sigsToDel = signals.Concat(addSignalsToDelete).ToArray();
                PrepareRemoveSignals?.Invoke(sigsToDel);
                // Signals are removed in descending InputDependencyComparer order, the reverse of
                // the ascending order used when signals are created. Only signals implementing
                // ISignalModification are removed.
                foreach (var signal in sigsToDel.ToArray().OrderByDescending(sig => sig.Origin, new InputDependencyComparer()).OfType<ISignalModification>())
                {
                    signal.Remove();
                }
                EndVoScope();

                SignalManager.UpdateCalculatedVariables();
            }

            return doDelete;
        }

        /// <summary>
        /// For each requested origin, finds the inactive transitive input origins that were not
        /// requested themselves. If there are any, one prompt lists them per origin. On Yes, or
        /// with nothing to ask, the requested origins and those inputs are all activated.
        /// </summary>
        public bool AskActivateVariables(IEnumerable<ISignalOrigin> origins)
        {
            HashSet<ISignalOrigin> originsToActive = new HashSet<ISignalOrigin>(origins);

            bool doActivate = true;
            var transitiveInputOriginsPerOrigin = new Dictionary<ISignalOrigin, IEnumerable<ISignalOrigin>>();
            foreach (var origin in origins)
            {
                // The query is lazy, so Any, the prompt text and the final UnionWith each re-run
                // it against the Active flags and originsToActive at that moment.
                IEnumerable<ISignalOrigin> transitives = SignalManager.GetTransitiveInputOrigins(origin).Where(orig => !orig.Active && !originsToActive.Contains(orig));
                if (transitives.Any())
                    transitiveInputOriginsPerOrigin[origin] = transitives;
            }

            if (transitiveInputOriginsPerOrigin.Any())
            {
                var msg = MessageHandlerAccess.MessageHandler.SubmitMessage(
                    new ActivateCalculatedVariables(),
                    null, null);

                foreach (var orig in transitiveInputOriginsPerOrigin.Keys)
                {
                    IEnumerable<string> transOrigDescrs = transitiveInputOriginsPerOrigin[orig].Select(orig => orig.DisplayName);
                    string transOrigDescr = string.Join(", ", transOrigDescrs);
                    var originDescr = string.Format("{0} ({1})",
                        orig.DisplayName,
                        orig.Platform.DisplayName);
                    MessageHandlerAccess.MessageHandler.SubmitMessage(
                        new CalculatedInputVariables(originDescr, transOrigDescr),
                        msg, null);
                }

                if (DialogResultCode.Yes != MessageHandlerAccess.MessageHandler.DisplayMessages(msg, msg, Resources.stringDisplayModuleName))
                {
                    doActivate = false;
                }
            }

            if (doActivate)
            {
                // Adds the collected inputs to the requested origins, so each origin is activated
                // once even if several requests share it.
                originsToActive.UnionWith(transitiveInputOriginsPerOrigin.Values.SelectMany(origs => origs));
                foreach (var orig in originsToActive)
                    orig.Active = true;
            }

            return doActivate;
        }

        /// <summary>
        /// Deactivates the requested origins plus the origins of every calculated variable that
        /// consumes them, directly or through a chain. Trigger rules fed by them are deactivated
        /// too. The user is asked first only if some consumer outside that set would be affected.
        /// </summary>
        public bool AskDeactivateVariables(IEnumerable<ISignalOrigin> origins)
        {
            HashSet<ISignalOrigin> transitiveOriginsToDeactivate = new HashSet<ISignalOrigin>(origins);
            HashSet<ISignalEventsClient> triggerClients = new HashSet<ISignalEventsClient>();

            bool doDeactivate = true;
            // Only origins with at least one signal that has a transitive client need any analysis
            // or prompt.
            var originsWithUtilization = origins.Where(origin => origin.Signals.Any(signal => GetTransitiveClients(signal).Any()));
            if (originsWithUtilization.Any())
            {
                var signalClientsPerOrigin = new Dictionary<ISignalOrigin, List<ISignalEventsClient>>();
                HashSet<ISignalEventsClient> activeTransitiveInputClients = new HashSet<ISignalEventsClient>();
                HashSet<ISignalOrigin> activeTransitiveInputOrigins = new HashSet<ISignalOrigin>();
                foreach (var orig in originsWithUtilization)
                {
                    var usingClients = new List<ISignalEventsClient>(orig.Signals.SelectMany(signal => GetTransitiveClients(signal)).Distinct());
                    signalClientsPerOrigin[orig] = usingClients;

                    // Each consuming calculated variable's origin is scheduled for deactivation.
                    // When that origin was itself requested, the client is set aside so the user
                    // is not warned about something they are already deactivating.
                    foreach (var usingClient in usingClients.Where(client => client.Type == SignalClientType.CalculatedVariable))
                    {
                        var transOrig = GetCalculatedSignal(usingClient).Origin;
                        activeTransitiveInputOrigins.Add(transOrig);
                        // This checks only the requested origins, because the calculated origins
                        // are merged in below, after the loop.
                        if (transitiveOriginsToDeactivate.Contains(transOrig))
                        {
                            activeTransitiveInputClients.Add(usingClient);
                        }
                    }

                    // Trigger clients are kept so their rules can be deactivated by name after
                    // confirmation.
                    triggerClients.UnionWith(usingClients.Where(client => client.Type == SignalClientType.Trigger));
                }

                foreach (var origin in new List<ISignalOrigin>(signalClientsPerOrigin.Keys))
                {
                    var usingClients = signalClientsPerOrigin[origin];
                    // Drops clients that were requested anyway, and calculated-variable clients
                    // whose origin is already inactive. Origins left with no clients leave the
                    // prompt entirely. For example, deactivating X, which feeds calculated C
                    // recorded manually by R, prompts "X (...): C (<calc label>), R (<recorder
                    // label>)" and then deactivates X and C.
                    usingClients.RemoveItems(activeTransitiveInputClients.Contains);
                    usingClients.RemoveItems(client => client.Type == SignalClientType.CalculatedVariable && !GetCalculatedSignal(client).Origin.Active);
                    if (usingClients.Count == 0)
                        signalClientsPerOrigin.Remove(origin);
                }

                // From here on the deactivation set includes every calculated origin reached
                // through the clients.
                transitiveOriginsToDeactivate.UnionWith(activeTransitiveInputOrigins);

                if (signalClientsPerOrigin.Count > 0)
                {
                    var msg = MessageHandlerAccess.MessageHandler.SubmitMessage(
                        new DeactivateVariables(),
                        null, null);

                    foreach (var orig in signalClientsPerOrigin.Keys)
                    {
                        IEnumerable<string> clientStatus = signalClientsPerOrigin[orig]
                            .Select(client => ClientUsage(client));
                        string clients = string.Join(", ", clientStatus);
                        var originDescr = string.Format("{0} ({1})",
                            orig.DisplayName,
                            orig.Platform.DisplayName);
                        MessageHandlerAccess.MessageHandler.SubmitMessage(
                            new SignalUsedByClients(originDescr, clients),
                            msg, null);
                    }

                    if (DialogResultCode.Yes != MessageHandlerAccess.MessageHandler.DisplayMessages(msg, msg, Resources.stringDisplayModuleName))
                    {
                        doDeactivate = false;
                    }
                }
            }

            if (doDeactivate)
            {
                foreach (var orig in transitiveOriginsToDeactivate)
                {
                    orig.Active = false;
                }

                // Trigger rules are deactivated by the trigger client's DisplayName.
                foreach (var trigger in triggerClients)
                {
                    var ruleName = trigger.DisplayName;
                    MeasureDataManagementAccess.DeactivateTriggerRule(ruleName);
                }
            }

            return doDeactivate;
        }

        /// <summary>
        /// Gives false unless the origin is a SignalOrigin with a variable and a raster is given.
        /// The raster must also belong to the origin's platform or to its raster source platform.
        /// Only then does the origin's own IsValidRaster decide.
        /// </summary>
        public bool IsValidRaster(ISignalOrigin origin, IRaster raster)
        {
            bool validRaster = false;

            SignalOrigin measOrigin = origin as SignalOrigin;

            if (measOrigin is not null && measOrigin.Variable is not null && raster is not null)
            {
                if (raster.Platform == origin.Platform || raster.Platform == measOrigin.RasterSourcePlatform)
                {
                    validRaster = measOrigin.IsValidRaster(raster);
                }
            }

            return validRaster;
        }

        /// <summary>
        /// Produces "Consumers:" followed by one "- &lt;usage&gt;" line per client, for example
        /// "Consumers:\n- Rec1 (&lt;recorder label&gt;)". With no clients only the header line
        /// remains.
        /// </summary>
        public string GetConsumersToolTip(ISignal signal)
        {
            string retVal = "Consumers:\n";
            IEnumerable<string> consumers = signal.Clients.Select(client => string.Format("- {0}", ClientUsage(client)));
            retVal += string.Join("\n", consumers);

            return retVal;
        }

        /// <summary>
        /// Origins that do not implement ISignalOriginInternal are ignored.
        /// </summary>
        public void SelectInVariableBrowser(ISignalOrigin origin)
        {
            if (origin is ISignalOriginInternal varOrigin)
                SelectInVariableBrowser(varOrigin.VariableIdentifier);
        }

        /// <summary>
        /// Looks for a sub-platform of any multi-processor platform with the given name. On a
        /// match, the platform name becomes the parent's name and the unique name gets the
        /// sub-platform's description file name, without extension, as a prefix. For sub-platform
        /// "Sub1" with file "model.xml", ("Sub1", "Speed") becomes (parent name, "model/Speed").
        /// Without a match both stay unchanged and the method returns false.
        /// </summary>
        public bool TranslateToMPPath(ref string platformName, ref string uniqueName)
        {
            bool success = false;
            string subPlatformName = platformName;

            var subPlatform = Acquisition.Platforms.OfType<MpPlatform>().SelectMany(mp => mp.Platforms).FirstOrDefault(p => p.Name == subPlatformName);
            if (subPlatform is not null)
            {
                string fileName = IO.Path.GetFileNameWithoutExtension(subPlatform.VariableDescriptionFileName);

                platformName = subPlatform.ParentPlatform.Name;

                uniqueName = string.Format(@"{0}/{1}", fileName, uniqueName);
                success = true;
            }

            return success;
        }

        /// <summary>
        /// A platform is supported when it is the origin's own platform or that platform's parent.
        /// For calculated origins it is also supported when it is a calculated-variables platform,
        /// the raster source platform, or a multi-processor platform containing that source. The
        /// casts expect the origin's platform to be a Platform and calculated origins to be
        /// SignalOrigin instances.
        /// </summary>
        public bool IsPlatformSupported(ISignalOrigin origin, IPlatform platform)
        {
            if (platform == origin.Platform)
                return true;

            if (platform == ((Platform)origin.Platform).ParentPlatform)
                return true;

            if (origin.IsCalculated && platform is ICalculatedVariablesPlatform)
                return true;

            if (origin.IsCalculated)
            {
                IPlatform rasterCalcPlatform = ((SignalOrigin)origin).RasterSourcePlatform;
                if (rasterCalcPlatform == platform)
                    return true;

                MpPlatform mpPlatform = platform as MpPlatform;
                if (mpPlatform is not null && mpPlatform.Platforms.Contains(rasterCalcPlatform))
                    return true;
            }

            return false;
        }

        public void SelectInVariableBrowser(VariableIdentifier variable)
        {
            ServiceAccess
                .GetService<IVariablesManagement>()
                .VariableBrowser
                .SelectVariable(variable);
        }

        public void SelectInMappingBrowser(VariableIdentifier variable)
        {
            ServiceAccess
                .GetService<IVariablesManagement>()
                .MappingBrowser
                .SelectVariableMapping(variable, true);
        }

        /// <summary>
        /// Collects the signals of calculated origins that IsValid rejects once signalToChange is
        /// left out; these are the ones that must switch along with it.
        /// </summary>
        private IEnumerable<ISignal> ConflictingCalculatedSignals(ISignal signalToChange, IRaster newRaster)
        {
            var signalsOfCalculatedOrigins = SignalManager
                .SignalOrigins.Where(orig => orig.IsCalculated)
                .SelectMany(orig => orig.Signals);

            return signalsOfCalculatedOrigins
                .Where(calcSig => !IsValid(calcSig, signalToChange, newRaster))
                .Distinct();
        }

        /// <summary>
        /// A calculated signal on a Reset or Event raster is always valid. Otherwise it needs an
        /// input signal, other than signalToChange, on the origin's raster source platform that is
        /// itself valid and has the same raster name. A non-calculated signal is valid when its
        /// origin has another signal besides signalToChange. For example, a calculated signal on
        /// "10ms" whose only matching input is signalToChange is reported as conflicting.
        /// </summary>
        private bool IsValid(ISignal signal, ISignal signalToChange, IRaster newRaster)
        {
            MeasurementConfiguration.Manager.InternalInterfaces.ISignalOriginInternal origin = (MeasurementConfiguration.Manager.InternalInterfaces.ISignalOriginInternal)signal.Origin;

            if (origin.IsCalculated)
            {
                if (signal.Raster.Type == RasterTypes.Reset || signal.Raster.Type == RasterTypes.Event)
                    return true;

                return SignalManager.GetInputOrigins(origin)
                                    .Where(o => o.Platform == origin.RasterSourcePlatform)
                                    .SelectMany(orig => orig.Signals)
                                    .Where(sig => sig != signalToChange)
                                    .Any(sig => IsValid(sig, signalToChange, newRaster)
                                              && sig.Raster.Name == signal.Raster.Name);
            }

            return origin.Signals.Any(sig => sig != signalToChange);
        }

        /// <summary>
        /// Every input origin must keep at least one signal outside excludeSignals, and calculated
        /// inputs must in turn keep valid inputs, checked recursively. The first input origin
        /// without one makes the result false. In addition, the calculated signal's raster must be
        /// a calculated raster or be used by a remaining valid input signal.
        /// </summary>
        private bool HasValidInputSignals(ISignal calcSignal, HashSet<ISignal> excludeSignals)
        {
            ISignalOrigin calcSigOrigin = calcSignal.Origin;
            Raster rasterCalcSignal = calcSignal.Raster as Raster;

            bool retVal = true;
            // Starts true only for calculated rasters; otherwise one valid input signal on exactly
            // this raster must set it.
            bool hasValidRaster = rasterCalcSignal is not null && rasterCalcSignal.IsCalculatedRaster;
            foreach (SignalOrigin inputOrigin in SignalManager.GetInputOrigins(calcSigOrigin).OfType<SignalOrigin>())
            {
                var validInputSignals = inputOrigin.Signals.Except(excludeSignals)
                                                           .Where(sig => !inputOrigin.IsCalculated
                                                                            || HasValidInputSignals(sig, excludeSignals));

                if (!validInputSignals.Any())
                {
                    retVal = false;
                    break;
                }

                if (validInputSignals.Any(sig => sig.Raster == rasterCalcSignal))
                {
                    hasValidRaster = true;
                }

            }

            return retVal & hasValidRaster;
        }

        /// <summary>
        /// Works through a queue of clients, starting with the signal's direct clients.
        /// Variable-access clients and manually configured recorders are always affected. Triggers
        /// are affected only when every signal of the origin they watch is being deleted. A
        /// calculated-variable client is affected when its signal would lose all valid inputs. That
        /// signal then counts as deleted and its own clients are queued for the same checks.
        /// </summary>
        public List<ISignalEventsClient> AffectedClients(ISignal signal,
                                                         IEnumerable<ISignal> signalsToDelete)
        {
            var result = new List<ISignalEventsClient>();

            if (signal.Clients is not null)
            {
                HashSet<ISignal> deletedSignals = null;

                // Records which origin each trigger watches. For triggers found later in the queue
                // this becomes the calculated origin they hang off.
                var originPerTriggerClient = new Dictionary<ISignalEventsClient, ISignalOrigin>();
                foreach (var c in signal.Clients
                                        .Where(client => client.Type == SignalClientType.Trigger))
                {
                    originPerTriggerClient[c] = signal.Origin;
                }

                var backlog = new Queue<ISignalEventsClient>(signal.Clients);

                while (backlog.Any())
                {
                    var client = backlog.Dequeue();

                    if (client.Type == SignalClientType.Recorder)
                    {
                        if (client is IRecorder recorder && !recorder.AutomaticSignalConfigurationEnabled)
                        {
                            result.Add(client);
                        }
                    }

                    if (client.Type == SignalClientType.Trigger)
                    {
                        // Built only when a trigger or calculated variable needs it; calculated
                        // signals found to be orphaned are added to it later.
                        deletedSignals ??= new HashSet<ISignal>(signalsToDelete);

                        var transitiveOrigin = originPerTriggerClient[client];
                        if (!transitiveOrigin.Signals.Except(deletedSignals).Any())
                        {
                            result.Add(client);
                        }
                    }

                    if (client.Type == SignalClientType.VariableAccess)
                    {
                        result.Add(client);
                    }

                    if (client.Type == SignalClientType.CalculatedVariable)
                    {
                        deletedSignals ??= new HashSet<ISignal>(signalsToDelete);

                        var calcSignal = GetCalculatedSignal(client);
                        // Checking membership first means each calculated signal is processed at
                        // most once, which also stops cycles from re-queuing its clients.
                        if (!deletedSignals.Contains(calcSignal) && !HasValidInputSignals(calcSignal, deletedSignals))
                        {
                            result.Add(client);
                            deletedSignals.Add(calcSignal);
                            foreach (ISignalEventsClient subclient in calcSignal.Clients)
                            {
                                backlog.Enqueue(subclient);

                                if (subclient.Type == SignalClientType.Trigger)
                                    originPerTriggerClient[subclient] = calcSignal.Origin;
                            }
                        }
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Inverse of TranslateToMPPath. It expects a uniqueName shaped "&lt;description file
        /// name&gt;/&lt;rest&gt;" when the platform is a multi-processor platform. For example,
        /// (parent, "model/Speed") becomes ("Sub1", "Speed") when Sub1's description file is
        /// model.xml. Without a matching platform or sub-platform nothing changes and the result is
        /// false.
        /// </summary>
        internal bool TranslateFromMpPath(ref string platformName, ref string uniqueName, bool usePlatformDisplayName)
        {
            var nameProvider = ServiceAccess.GetService<IPlatformNameProvider>();
            bool success = false;
            // When usePlatformDisplayName is set, both the incoming and the outgoing platform name
            // are display names; otherwise both are ids.
            string requestedPlatformId = usePlatformDisplayName ? nameProvider.GetPlatformID(platformName) : platformName;
            var mpPlatform = Acquisition.Platforms.FirstOrDefault(p => p.Name == requestedPlatformId) as MpPlatform;
            if (mpPlatform is not null)
            {
                var index = uniqueName.IndexOf('/');
                var varDesc = uniqueName.Substring(0, index);

                var subPlatform = mpPlatform.Platforms.FirstOrDefault(p => IO.Path.GetFileNameWithoutExtension(p.VariableDescriptionFileName) == varDesc);
                if (subPlatform is not null)
                {
                    platformName = usePlatformDisplayName ? subPlatform.DisplayName : subPlatform.Name;
                    uniqueName = uniqueName.Substring(index + 1);
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Missing parts come back as empty strings rather than null. Success needs a platform and
        /// a unique name, while the raster may be empty.
        /// </summary>
        internal static bool SplitIdentificationString(string identificationString, out string platformName, out string rasterName, out string uniqueName)
        {
            var identifierSerializer = Types.Utilities.ServiceAccess.GetService<IVariablesManagement>().IdentifierSerializer;

            platformName = identifierSerializer.ExtractExperimentPlatform(identificationString) ?? string.Empty;

            rasterName = identifierSerializer.ExtractRaster(identificationString) ?? string.Empty;

            uniqueName = identifierSerializer.ExtractUniqueName(identificationString) ?? string.Empty;

            return (platformName != string.Empty && uniqueName != string.Empty);
        }

        private void CreateSignals(IEnumerable<ISignalOrigin> origins, IRaster raster)
        {
            // Origins are processed in ascending InputDependencyComparer order.
            origins = new List<ISignalOrigin>(origins.OrderBy(orig => orig, new InputDependencyComparer()));
            // Maps each input origin to the calculated origins that consume it, so their available
            // rasters can be refreshed once a new input signal exists.
            var consumingOrigins = new Dictionary<ISignalOrigin, HashSet<ISignalOrigin>>();
            foreach (var origin in SignalManager.SignalOrigins.Where(o => o.IsCalculated))
            {
                foreach (var inputOrigin in SignalManager.GetInputOrigins(origin))
                {
                    if (!consumingOrigins.TryGetValue(inputOrigin, out var consumers))
                    {
                        consumers = new HashSet<ISignalOrigin>();
                        consumingOrigins.Add(inputOrigin, consumers);
                    }

                    consumers.Add(origin);
                }
            }

            BeginVoScope();
            {
                foreach (ISignalOriginInternal origin in origins)
                {
                    var r = raster;
                    // A raster group is narrowed to its member on the origin's platform or raster
                    // source platform. Without such a member the origin is skipped.
                    if (raster is IRasterGroup group)
                        r = group.Rasters.FirstOrDefault(r => r.Platform == origin.Platform || r.Platform == origin.RasterSourcePlatform);
                    if (r is not null && IsValidRaster(origin, r))
                    {
                        SignalManager.GetSignal(origin.RasterContainer.Name, r.Name, origin.DisplayName, false, true);
                        if (consumingOrigins.TryGetValue(origin, out var consumers))
                        {
                            // Refreshes each consumer of the origin just given a signal. A
                            // consumer handled later in this loop then sees rasters that were not
                            // available to it before.
                            foreach (var consumer in consumers.OfType<ISignalOriginInternal>())
                            {
                                consumer.UpdateAvailableRasters();
                            }
                        }
                    }
                }
                EndVoScope();
            }
        }

        /// <summary>
        /// Moves one signal to the raster, together with the calculated signals that would lose
        /// their last valid input. These are processed in InputDependencyComparer order, and each
        /// origin's available rasters are refreshed before its replacement signal is fetched.
        /// Unlike SwitchSignals, the raster's own name is used directly without resolving a group.
        /// </summary>
        public void SwitchSignal(ISignal signal, IRaster raster)
        {
            IEnumerable<ISignal> calcsToSwitch = ConflictingCalculatedSignals(signal, raster);
            foreach (ISignal signalToSwitch in new[] { signal }.Concat(calcsToSwitch).OrderBy(sig => sig.Origin, new InputDependencyComparer()))
            {
                SignalOrigin origin = signalToSwitch.Origin as SignalOrigin;
                origin.UpdateAvailableRasters();
                var newSignal = SignalManager.GetSignal(origin.RasterContainer.Name, raster.Name, origin.DisplayName, false, false);
                (signalToSwitch as ISignalModification)?.Replace(newSignal);
            }
            SignalManager.UpdateCalculatedVariables();
        }

        /// <summary>
        /// Gathers the signals of the origins that are not on the target raster, plus the
        /// calculated signals that would conflict. Their distinct origins are switched in
        /// dependency order inside a scope. Origins for which no valid concrete raster exists keep
        /// their current signals.
        /// </summary>
        private void SwitchSignals(IEnumerable<ISignalOrigin> origins, IRaster raster)
        {
            List<ISignal> signalsToSwitch = origins.SelectMany(orig => orig.Signals).Where(sig => sig.Raster != raster).ToList();
            IEnumerable<ISignal> calcsToSwitch = signalsToSwitch.SelectMany(sig => ConflictingCalculatedSignals(sig, raster));
            List<ISignalOrigin> sortedOrigins
                = new List<ISignalOrigin>(signalsToSwitch.Concat(calcsToSwitch).Select(sig => sig.Origin)
                                                         .Distinct()
                                                         .OrderBy(orig => orig, new InputDependencyComparer()));

            BeginVoScope();
            foreach (SignalOrigin origin in sortedOrigins.OfType<SignalOrigin>())
            {
                IRaster r = raster;
                if (raster is IRasterGroup)
                {
                    r = (raster as IRasterGroup).Rasters.FirstOrDefault(r => r.Platform == origin.Platform || r.Platform == origin.RasterSourcePlatform);
                }
                origin.UpdateAvailableRasters();
                if (r is not null && IsValidRaster(origin, r))
                {
                    var signalsToSwitchForOrigin = origin.Signals.Where(sig =>
                    {
                        // Comparing the signal's group, when it has one, keeps signals already on
                        // any member of the target group from being replaced.
                        IRaster group = ((IRasterInternal)sig.Raster).Group;
                        return (group ?? sig.Raster) != raster;
                    }).ToList();
                    // One new signal per origin replaces all of that origin's signals that need
                    // switching.
                    ISignal newSignal = SignalManager.GetSignal(origin.RasterContainer.Name, r.Name, origin.DisplayName, false, false);
                    foreach (var signal in signalsToSwitchForOrigin.OfType<ISignalModification>())
                        signal.Replace(newSignal);
                }
            }
            EndVoScope();
        }

        /// <summary>
        /// Only variable identifiers taken from the drag data are used; raster choice is left to
        /// the signal manager's CreateSignals.
        /// </summary>
        public void InsertDraggedVariables(object clipboardObject, string rasterContainerName, string rasterName)
        {
            var variables = GetDraggedVariables(clipboardObject).Select(si => si.VariableIdentifier).ToList();

            SignalManager.CreateSignals(variables, rasterContainerName, rasterName);
        }

        /// <summary>
        /// Marks the whole experiment modified, and also the raster container when the signal's
        /// raster is internal and has one.
        /// </summary>
        internal static void MarkExperimentModified(ISignal sig)
        {
            ProjectExperiment.Instance.SetExperimentModified();

            (sig.Raster as IRasterInternal)?.RasterContainer?.SetModified();
        }

        void IMeasurementConfigurationMC3Access.ConfigureRecorder(IRecorder recorder, string streamFilePath, long formatId)
        {
            // Exactly one format id is accepted; any other value is rejected with a COMException
            // carrying the message text.
            if (formatId != 9476)
                throw new COMException(MessageHandlerAccess.MessageHandler.SubmitMessage(new InvalidMC3FormatID(), null, null).GetMessageText());

            if (string.Empty == streamFilePath)
                throw new COMException(MessageHandlerAccess.MessageHandler.SubmitMessage(new MC3NoStreamFile(), null, null).GetMessageText());

            if (!IO.Path.HasExtension(streamFilePath))
                throw new COMException(MessageHandlerAccess.MessageHandler.SubmitMessage(new MC3NoValidRecordingFile(), null, null).GetMessageText());

            // The recorder is made temporary, and every automatic step is switched off, so only
            // the settings derived from the path below apply.
            recorder.IsTemporary = true;
            recorder.AutomaticSignalConfigurationEnabled = false;
            recorder.StorageInformation.AddToExperimentEnabled = false;
            recorder.StorageInformation.OpenInMeasurementDataPoolEnabled = false;
            recorder.StorageInformation.AutomaticNamingEnabled = false;
            recorder.StorageInformation.AutomaticExportEnabled = false;
            recorder.StorageInformation.AutomaticSaveDialogEnabled = false;
            // The comparison ignores case. When the path already ends in the recording extension,
            // that extension is dropped from the prefix; otherwise the full file name, extension
            // included, becomes the prefix.
            if (string.Compare(IO.Path.GetExtension(streamFilePath), recorder.StorageInformation.RecordingFileExtension, true) == 0)
            {
                recorder.StorageInformation.FileNamePrefix = IO.Path.GetFileNameWithoutExtension(streamFilePath);
            }
            else
            {
                recorder.StorageInformation.FileNamePrefix = IO.Path.GetFileName(streamFilePath);
            }

            // If the file the recorder would write differs from the requested path, automatic
            // export is enabled. It writes to the requested folder, with trailing separators
            // trimmed, under the requested base name, using the file type that matches the
            // requested extension.
            var fullStreamFilePath = RecorderStorageInformation.MakeAbsoluteMeasurementPath(recorder.StorageInformation.FileNamePreview);
            if (string.Compare(streamFilePath, fullStreamFilePath, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                recorder.StorageInformation.AutomaticExportEnabled = true;
                var dirName = IO.Path.GetDirectoryName(streamFilePath);
                if (dirName is not null)
                {
                    dirName = dirName.TrimEnd(new char[] { '/', '\\' });
                    recorder.StorageInformation.AutomaticExportFolder = dirName;
                }
                recorder.StorageInformation.AutomaticExportFileNamePrefix = IO.Path.GetFileNameWithoutExtension(streamFilePath);
                var extension = IO.Path.GetExtension(streamFilePath);
                if (extension is not null)
                {
                    extension = extension.TrimStart('.');
                    recorder.StorageInformation.AutomaticExportFileType = FileTypeHelper.GetDescriptionForExtension(extension);
                }
            }
        }

        /// <summary>
        /// Clears any start or stop condition that still refers to the removed trigger rule.
        /// </summary>
        public void OnTriggerRuleRemoved(string name)
        {
            foreach (Recorder rec in Recorders)
            {
                if (rec.StartCondition.SelectedTriggerRule == name)
                    rec.StartCondition.SelectedTriggerRule = string.Empty;

                if (rec.StopCondition.SelectedTriggerRule == name)
                    rec.StopCondition.SelectedTriggerRule = string.Empty;
            }
        }

        /// <summary>
        /// Adds a new property page bound to the shared GeneralProperties for each request.
        /// </summary>
        public void PageRequested(object sender, PageRequestedEventArgs e)
        {
            var settingsControl = new ConfigurationPropertyPage(GeneralProperties);
            e.AddPage(GeneralProperties, settingsControl);
        }

        /// <summary>
        /// Only drag event arguments are understood; any other object yields an empty sequence.
        /// </summary>
        internal static IEnumerable<SignalIdentifier> GetDraggedVariables(object clipboardObject)
        {
            var vms = Types.Utilities.ServiceAccess.GetService<IVariablesManagement>();

            if (clipboardObject is System.Windows.DragEventArgs dragEventArgs)
            {
                var variables = vms.DataObjectConverter.ToSignalIdentifier(dragEventArgs.Data);

                foreach (var signalIdentifier in variables)
                    yield return signalIdentifier;
            }
        }

        /// <summary>
        /// Round-trips the variable through its identifier and URI form to get the unique name used
        /// in messages.
        /// </summary>
        internal static string GetUniqueName(IVariable variable)
        {
            var vms = Types.Utilities.ServiceAccess.GetService<IVariablesManagement>();
            var varId = vms.IdentifierConverter.FromVariable(variable);
            var varUri = vms.VariableUriSerializer.Serialize(varId);

            return vms.VariableUriSerializer.ExtractUniqueName(varUri);
        }

        /// <summary>
        /// The legacy overloads unwrap the identifier's Identifer member and call the
        /// SignalIdentifier overloads below.
        /// </summary>
        public ISignal GetSignal(ILegacySignalIdentifier identifier)
        {
            return GetSignal(identifier.Identifer);
        }

        public ISignal GetTemporarySignal(ILegacySignalIdentifier identifier)
        {
            return GetTemporarySignal(identifier.Identifer);
        }

        public ISignal FindSignal(ILegacySignalIdentifier identifier)
        {
            return FindSignal(identifier.Identifer);
        }

        public ISignal GetSignalMultiRaster(ILegacySignalIdentifier identifier)
        {
            return GetSignalMultiRaster(identifier.Identifer);
        }

        /// <summary>
        /// Each SignalIdentifier overload resolves the platform with GetPlatform and passes the
        /// identifier on. Plain and multi-raster requests use identical flags.
        /// </summary>
        public ISignal GetSignal(SignalIdentifier identifier)
        {
            return SignalManager.GetSignal(GetPlatform(identifier.VariableIdentifier), identifier, false, true);
        }

        public ISignal GetTemporarySignal(SignalIdentifier identifier)
        {
            return SignalManager.GetSignal(GetPlatform(identifier.VariableIdentifier), identifier, true, true);
        }

        public ISignal GetSignalMultiRaster(SignalIdentifier identifier)
        {
            return SignalManager.GetSignal(GetPlatform(identifier.VariableIdentifier), identifier, false, true);
        }

        public ISignal FindSignal(SignalIdentifier identifier)
        {
            return SignalManager.FindSignal(GetPlatform(identifier.VariableIdentifier), identifier);
        }

        /// <summary>
        /// Calculated variables map to the calculated-variables platform. Mapped variables map
        /// through their platform name, and all others through PlatformId. A multi-processor
        /// platform is then narrowed to the sub-platform whose description file name equals the
        /// identifier's container part name. Any step without a match gives null.
        /// </summary>
        internal Platform GetPlatform(VariableIdentifier identifier)
        {
            var platforms = (Platforms)Acquisition.Platforms;

            Platform platform;
            if (identifier.IsCalculatedVariable)
            {
                platform = platforms.CalculatedVariablesPlatform;
            }
            else if (identifier.VariableMappingName is not null)
            {
                string platformName = GetPlatformName(identifier);

                platform = platforms.AllPlatforms.FirstOrDefault(p => p.Name == platformName);
            }
            else
            {
                platform = platforms.AllPlatforms.FirstOrDefault(p => p.Name == identifier.PlatformId);
            }

            if (platform is MpPlatform mpPlatform)
            {
                platform = mpPlatform.Platforms.FirstOrDefault(p => p.VariableDescriptionFileName == identifier.VariableDescriptionContainerPartName);
            }
            return platform;
        }

        /// <summary>
        /// Call this before changes that are not allowed while measuring; it throws a COMException
        /// with the submitted message text.
        /// </summary>
        internal void ThrowExceptionWhileMeasuring()
        {
            if (Acquisition.IsMeasuring)
                throw new COMException(MessageHandlerAccess.MessageHandler.SubmitMessage(new InvalidOperationWhileMeasuring(), null, null).GetMessageText());
        }
    }
}
