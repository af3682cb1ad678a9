/*
 * Manages one measurement recording: it holds a collection of signals, tracks which signal origins
 * count as recorded, and passes start, trigger and stop commands to a recorder service. That
 * service is created and initialized in the constructor and destroyed in Dispose. The constructor
 * subscribes to platform and raster collection changes, to the global SignalAdded event, and to
 * property changes of the signal collection and of the start and stop conditions. Dispose undoes
 * these subscriptions in a fixed order. Signals arrive through AddSignal from drag-and-drop,
 * automatic configuration, import, replacement or reactivation. They leave through RemoveSignal
 * when removed, replaced, orphaned by a deleted platform, or parked in an inactive list by
 * deactivation. Each State change is turned into property-change notifications for every property
 * whose value or editability depends on it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using torneTec.Common;
using torneTec.Common.Automation;
using torneTec.Common.Core;
using torneTec.Common.DataTypes;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.Common.Serialization;
using torneTec.Common.Types.Serialization;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.DSSerializeLib3;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.Automation;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

using DragDropEffects = torneTec.Common.MeasurementConfiguration.DragDropEffects;
using IRecorder = torneTec.Common.MeasurementConfiguration.IRecorder;
using MessageType = torneTec.Common.MessageHandler.MessageType;

namespace torneTec.MeasurementConfiguration.Manager.Recording
{
    /// <summary>
    /// This class encapsulates a single measurement recording process for one or more signals. It has a name property, 
    /// the global behavior of a recorder is specified like automatic recording with simulation start, 
    /// signals that should be recorded are encapsulated in the signals property and 
    /// provides methods to start and stop measurements both from a client application or API clients like Automation
    /// </summary>
    internal class Recorder : PropertyChangedBase, IRecorder, IRecorderStateReceiver, ISignalEventsClient, IDropSupport, IPropertyProvider, IDisposable, IContextMenuCreator, IUniqueKey
    {
        /// <summary>
        /// Origins this recorder marks as recorded; GetOriginRecorded answers from it. AddSignal
        /// adds to it. RemoveSignal drops an origin only when no signal of that origin still lists
        /// this recorder as a client, and Deactivate empties it.
        /// </summary>
        private readonly HashSet<ISignalOrigin> recordedOrigins = new HashSet<ISignalOrigin>();

        /// <summary>
        /// Backs the Key property; the constructor seeds it with the uniqueKey argument.
        /// </summary>
        private readonly UniqueKeyProvider keyProvider = new();
        
        /// <summary>
        /// Created in the constructor with AutoDispose turned off and never replaced, so handlers
        /// registered on it stay valid for the recorder's lifetime.
        /// </summary>
        private readonly Signals signals;
        private string name;

        /// <summary>
        /// Both condition objects receive this recorder. Their TriggerDelay and TimeLimit changes
        /// feed ProgressBarMaximum, and the State setter refreshes their Can* properties.
        /// </summary>
        private readonly IRecorderStartCondition startCondition;
        private readonly IRecorderStopCondition stopCondition;
        private readonly IRecorderStorageInformation storageInformation;
        /// <summary>
        /// Kept so that Dispose unregisters from the same platform collection the constructor
        /// registered on.
        /// </summary>
        private readonly IPlatforms platforms;

        /// <summary>
        /// Computed once in OnDragEnter and returned unchanged by OnDragLeave and OnDragOver until
        /// the next drag enters.
        /// </summary>
        private DragDropEffects effect;

        private bool automaticSignalConfigurationEnabled;
        private bool startAudioSignalEnabled;
        private bool stopAudioSignalEnabled;

#pragma warning disable S4487
        /// <summary>
        /// Snapshot of the signals held while the recorder is inactive. Deactivate fills it,
        /// Activate rebuilds signals from it and then clears it, and GetSignalInfos returns it
        /// directly while IsActive is false.
        /// </summary>
        private readonly List<SignalInfo> deactivatedList = new();
#pragma warning restore S4487

        /// <summary>
        /// Nullable because Dispose destroys the service and sets this to null; OnRastersChanged
        /// checks for null before forwarding.
        /// </summary>
        private IRecorderService? recorderService;
        /// <summary>
        /// The fields below back the device-state properties, which are written from outside and
        /// raise notifications on every set.
        /// </summary>
        private int currentRecordingCycle;
        private double elapsedTime;
        private double remainingTime;
        private RecorderState state;
        private bool isTriggered;
        private bool isActive;
        private bool writeToFileEnabled;
        private bool measurementTimestampsEnabled;

        /// <summary>
        /// The storage id within the SectionTreeStorage where the SectionTreeStorage of this Recorder instance is stored.
        /// This information is will be used to serialize the data of this Recorder instance.
        /// </summary>
        /// <remarks>
        /// You can set this property to a negative value if you do not want this Recorder instance to serialize its data.
        /// </remarks>
        [Browsable(false)]
        public int SectionTreeStorageId { get; set; }

        /// <summary>
        /// The AutomationObject is the entry point for controlling the measurement recording process with torneTec Automation products.
        /// </summary>
        [Browsable(false)]
        public MainRecorderAutomation AutomationObject { get; set; }

        #region CTOR

        /// <summary>
        /// Default Ctor
        /// </summary>
        /// <param name="acquisition">The main acquisition instance that controls the measurement</param>
        public Recorder(Acquisition acquisition, ulong uniqueKey = 0)
        {
            // The default uniqueKey of 0 is stored as is; no other key is generated here.
            Key = uniqueKey;
            
            // A new recorder starts active and writing to file, with measurement timestamps off.
            isActive = true;
            writeToFileEnabled = true;
            measurementTimestampsEnabled = false;
            
            platforms = acquisition.Platforms;

            // Passing this lets each condition refer back to its owning recorder.
            startCondition = new RecorderStartCondition(acquisition, this);
            stopCondition = new RecorderStopCondition(acquisition, this);
            storageInformation = new RecorderStorageInformation();

            AutomationObject = new MainRecorderAutomation(this);

            // AutoDispose is off, so removing a signal from this collection is not expected to
            // dispose it. Other recorders and displays may still use the same signal.
            signals = new Signals { AutoDispose = false };

            // control desk data management access for getting a recorder service instance to control the server recorder
            recorderService = MeasurementSignalList.Instance.MeasureDataManagementAccess.CreateRecorderService(this);

            // Initialize runs before any event is wired, so raster notifications forwarded by
            // OnRastersChanged always reach an initialized service.
            recorderService.Initialize();

            // The same platform filter used here is repeated in OnPlatformsChanged and Dispose.
            // All three must stay identical, or a raster subscription would be left registered or
            // removed twice.
            platforms.RegisterCollectionChanged(OnPlatformsChanged);

            foreach (var platform in platforms.OfType<Platform>())
            {
                // MpPlatform and CalculatedVariablesPlatform instances are skipped for raster
                // tracking. MpPlatform children are tracked through their nested Platforms
                // collection in OnPlatformsChanged instead.
                if (platform is not MpPlatform and not CalculatedVariablesPlatform)
                {
                    platform.Rasters.RegisterCollectionChanged(OnRastersChanged);
                }
            }

            // A global event; without the unsubscription in Dispose, a disposed recorder would
            // keep collecting signals.
            MeasurementSignalList.Instance.SignalAdded += OnSignalAdded;

            // CanBeStarted depends on the signal count, so any change to the collection must
            // re-raise it.
            Signals.RegisterPropertyChanged(OnSignalsPropertyChanged);
            startCondition.RegisterPropertyChanged(OnStartConditionPropertyChanged);
            stopCondition.RegisterPropertyChanged(OnStopConditionPropertyChanged);
        }

        #endregion CTOR

        #region Public methods

        /// <summary>
        /// Builds a deferred query, so when active it reflects the signals at the time the caller
        /// enumerates. Each current signal becomes a SignalInfo whose Recorded flag comes from
        /// recordedOrigins and whose Active flag is true. When inactive, the stored snapshot list
        /// itself is returned.
        /// </summary>
        public IEnumerable<SignalInfo> GetSignalInfos()
        {
            var infos = from ISignalInternal sig in signals
                        select new SignalInfo(sig) { Recorded = GetOriginRecorded(sig.Origin), Active = true };

            return IsActive ? infos : deactivatedList;
        }

        /// <summary>
        /// The start and stop conditions are checked independently, so a trigger rule used by both
        /// is renamed in both. Names that do not match are left untouched.
        /// </summary>
        public void NotifyHostTriggerRuleNameChanged(string oldName, string newName)
        {
            if (StartCondition.SelectedTriggerRule == oldName)
            {
                StartCondition.SelectedTriggerRule = newName;
            }

            if (StopCondition.SelectedTriggerRule == oldName)
            {
                StopCondition.SelectedTriggerRule = newName;
            }
        }

        /// <summary>
        /// The snapshot must be taken before RemoveAllSignals, because it reads both the signal
        /// collection and each origin's recorded flag. Both are gone afterwards.
        /// </summary>
        private void Deactivate()
        {
            foreach (var info in
                from ISignalInternal sig in signals
                select new SignalInfo(sig) { Recorded = GetOriginRecorded(sig.Origin), Active = true })
            {
                AddInactiveSignal(info);
            }

            // Signal removal is bracketed as one platform connection modification rather than one
            // per signal.
            ConnectionModificationNotifier.Instance.StartModification(ConnectionModificationType.Platform);
            RemoveAllSignals();
            ConnectionModificationNotifier.Instance.EndModification(ConnectionModificationType.Platform);
            // Clearing at the end drops any origin that RemoveSignal kept because another signal
            // of it still named this recorder as a client.
            recordedOrigins.Clear();
        }

        /// <summary>
        /// Recreates signals from the snapshot taken by Deactivate, then discards the snapshot.
        /// </summary>
        private void Activate()
        {
            var manager = MeasurementSignalList.Instance.SignalManager;
            // All snapshot signals are created in one call first, so the lookups below can find
            // them by platform, raster and variable name.
            manager.CreateSignals(deactivatedList);

            foreach (SignalInfo info in deactivatedList)
            {
                var signal = manager.FindSignal(info.PlatformName, info.RasterName, info.VariableName);
                // A snapshot entry whose signal cannot be found is skipped and lost, because the
                // list is cleared afterwards.
                if (signal != null)
                {
                    // The saved recorded flag is restored before adding. AddSignal marks the
                    // origin recorded again whenever it actually adds the signal, so a saved false
                    // survives only where AddSignal skips the signal.
                    SetOriginRecorded(signal.Origin, info.Recorded);
                    AddSignal(signal);
                }
            }

            deactivatedList.Clear();
        }

        /// <summary>
        /// Duplicates are rejected through List.Contains, which compares with SignalInfo's Equals.
        /// Repeated deactivation of the same signals therefore does not grow the list.
        /// </summary>
        public void AddInactiveSignal(SignalInfo info)
        {
            if (!deactivatedList.Contains(info))
            {
                deactivatedList.Add(info);
            }
        }

        /// <summary>
        /// Iterates over a copy, because RemoveSignal removes from signals while the loop runs.
        /// </summary>
        public void RemoveAllSignals()
        {
            foreach (ISignal signal in new List<ISignal>(signals))
            {
                RemoveSignal(signal);
            }
        }

        #endregion PublicMethods

        #region Priavte Methods/Events

        /// <summary>
        /// Adds a signal only if it is not present yet and its variable passes IsRecordable. The
        /// signal's removing and replacing events are then subscribed so the recorder follows the
        /// signal's lifetime, and its origin is marked as recorded.
        /// </summary>
        public void AddSignal(ISignalInternal signal, bool addLookupDependencies = true)
        {
            if (!signals.Contains(signal) && IsRecordable(signal.Origin.Variable))
            {
                signals.Add(signal);
                if (signal is ISignalEvents evts)
                {
                    evts.SignalRemoving += OnSignalRemoving;
                    evts.SignalReplacing += OnSignalReplacing;
                }

                SetOriginRecorded(signal.Origin, true);

                ProjectExperiment.Instance.SetExperimentModified();

                ISignalOriginInternal? signalOrigin = signal.Origin;
                // Lookup dependencies are skipped when the caller opts out, when there is no
                // origin, or while the serializer is configuring a platform. For example, adding a
                // lookup signal with one dependency variable converts that variable to an
                // identifier, fetches its signal and adds it too.
                if (addLookupDependencies && signalOrigin != null && !MeasurementSignalList.Instance.Serializer.ConfiguringPlatform)
                {
                    IVariablesManagement variableManagementService = ServiceAccess.GetService<IVariablesManagement>();
                    foreach (IVariable lookupVariable in MeasurementSignalList.GetLookupDependencyVariables(signalOrigin.Variable))
                    {
                        var signalIdentifier = new SignalIdentifier(variableManagementService.IdentifierConverter.FromVariable(lookupVariable));

                        var dependencySignal = MeasurementSignalList.Instance.GetSignal(signalIdentifier);

                        // The recursive call uses the default addLookupDependencies of true, so
                        // dependencies of dependencies are followed. The Contains check stops a
                        // signal that is already present from being processed again.
                        AddSignal(dependencySignal);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the identifier to a variable through the variables management service. An
        /// identifier that does not resolve counts as not recordable; a resolved variable is judged
        /// by the IVariable overload.
        /// </summary>
        public static bool IsRecordable(SignalIdentifier signalIdentifier)
        {
            IVariableIdentifierConverter variableIdConverter = ServiceAccess.GetService<IVariablesManagement>().IdentifierConverter;
            if (variableIdConverter.TryResolve(signalIdentifier.VariableIdentifier, out IVariable variable))
            {
                return Recorder.IsRecordable(variable);
            }

            return false;
        }

        /// <summary>
        /// Keeps subscriptions and signals in step with platform additions and removals, including
        /// platforms nested inside an MpPlatform.
        /// </summary>
        private void OnPlatformsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (var mp in e.NewItems.OfType<MpPlatform>())
                {
                    // Nested platform collections use this same handler, so platforms added inside
                    // an MpPlatform are subscribed the same way as top-level ones.
                    mp.Platforms.CollectionChanged += OnPlatformsChanged;
                }

                foreach (Platform platform in e.NewItems)
                {
                    if (platform is not MpPlatform and not CalculatedVariablesPlatform)
                    {
                        platform.Rasters.CollectionChanged += OnRastersChanged;
                    }
                }
            }

            // For each removed platform, its subscriptions are undone and every signal whose
            // raster belongs to it is removed.
            if (e.OldItems != null)
            {
                // Remove signals from the deleted platform
                foreach (Platform oldPlatform in e.OldItems)
                {
                    // Workaround: clean event handlers. 
                    if (oldPlatform is MpPlatform mp)
                    {
                        mp.Platforms.CollectionChanged -= OnPlatformsChanged;
                    }

                    if (oldPlatform is not MpPlatform and not CalculatedVariablesPlatform)
                    {
                        oldPlatform.Rasters.CollectionChanged -= OnRastersChanged;
                    }

                    // Walks backwards by index because RemoveSignal shrinks Signals, which would
                    // shift the items not yet visited in a forward loop.
                    for (int i = Signals.Count - 1; i >= 0; i--)
                    {
                        ISignal signal = Signals[i];
                        if (signal.Raster.Platform == oldPlatform)
                        {
                            RemoveSignal(signal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Forwards each added raster, then each removed raster, to the recorder service. Once
        /// Dispose has cleared the service, the notifications are ignored.
        /// </summary>
        public void OnRastersChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (recorderService != null)
            {
                if (e.NewItems != null)
                {
                    foreach (IRaster raster in e.NewItems)
                    {
                        recorderService.RasterAdded(raster);
                    }
                }

                if (e.OldItems != null)
                {
                    foreach (IRaster raster in e.OldItems)
                    {
                        recorderService.RasterRemoved(raster);
                    }
                }
            }
        }

        #endregion Priavte Methods/Events

        #region Handling dependencyproperties

        /// <summary>
        /// Any property change of the signal collection re-raises CanBeStarted, which depends on
        /// the signal count.
        /// </summary>
        private void OnSignalsPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged("CanBeStarted");
        }

        /// <summary>
        /// ProgressBarMaximum is TimeLimit minus TriggerDelay, so a change to either condition
        /// property must re-raise it.
        /// </summary>
        private void OnStartConditionPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TriggerDelay")
            {
                RaisePropertyChanged("ProgressBarMaximum");
            }
        }

        private void OnStopConditionPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "TimeLimit")
            {
                RaisePropertyChanged("ProgressBarMaximum");
            }
        }       

        // If signals are coming in (e.g. by calculating a calculated variable ) then add them to the RecordedSignalList if they are recordable 
        private void OnSignalAdded(ISignal? signal, bool temporary)
        {
            // Automatic addition requires all of the following: a signal buffer; no platform
            // configuration in progress; automatic configuration enabled; a recordable variable;
            // and a non-temporary signal. A null signal fails at the first test.
            if (signal?.SignalBuffer != null
                && !MeasurementSignalList.Instance.Serializer.ConfiguringPlatform
                && AutomaticSignalConfigurationEnabled
                && Recorder.IsRecordable(((ISignalOriginInternal)signal.Origin).Variable)
                && !temporary)
            {
                AddSignal(signal);
            }
        }

        /// <summary>
        /// Removal from elsewhere is mirrored here; RemoveSignal also unsubscribes both signal
        /// events.
        /// </summary>
        private void OnSignalRemoving(ISignal sender) => RemoveSignal(sender);

        /// <summary>
        /// The old signal is removed first so its events are unhooked. The new one is then added
        /// through the public overload, which subscribes it and marks its origin as recorded.
        /// </summary>
        private void OnSignalReplacing(ISignal sender, ISignal newSignal)
        {
            RemoveSignal(sender);
            AddSignal(newSignal);
        }

        #endregion Handling dependencyproperties

        #region Properties

        [Browsable(false)]
        public Signals Signals => signals;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERNAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERNAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [SortOrder(800)]
        [HelpIDAttribute(343932983)]
        public virtual string Name
        {
            // DisplayName returns the same field, which is why the setter raises both names.
            get => name;
            set
            {
                // Don't allow duplicate names when saving is not enabled.
                if (!SaveMeasurementBufferEnabled && Name != value && MeasurementSignalList.Instance.Recorders.Any<Recorder>(r => r.Name == value))
                {
                    // Under automation the rejection becomes an ArgumentOutOfRangeException
                    // carrying the submitted message's text. Otherwise the assignment is silently
                    // ignored.
                    if (AutomationFlag.IsAutomated)
                    {
                        throw new ArgumentOutOfRangeException(MessageHandlerAccess.MessageHandler.SubmitMessage(new RecorderWithSameName(value)).GetMessageText());
                    }

                    return;
                }
               
                name = value;
                RaisePropertyChanged("DisplayName");
                RaisePropertyChanged("Name");

                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERACTIVE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERACTIVE", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [DependencyInvokeBinding("State", RecorderState.Connected)]
        [SortOrder(750)]
        [HelpIDAttribute(343932988)]
        public bool IsActive
        {
            // Toggles the recorder by moving its signals between the live collection and the
            // inactive snapshot.
            get => isActive;
            set
            {
                // Under automation, changing this outside the Connected state throws.
                // Non-automated callers are not stopped here.
                if (State != RecorderState.Connected && AutomationFlag.IsAutomated)
                {
                    throw new InvalidOperationException();
                }

                // Only a real change does work, so setting the same value twice does not
                // deactivate twice.
                if (isActive != value)
                {
                    // The flag is updated before the signals move. CanBeStarted reads IsActive, so
                    // it already reflects the new value if it is re-evaluated during the move.
                    isActive = value;
                    if (isActive)
                    {
                        Activate();
                    }
                    else
                    {
                        Deactivate();
                    }

                    RaisePropertyChanged("IsActive");

                    ProjectExperiment.Instance.SetExperimentModified();
                }
            }
        }

        #endregion Properties

        #region IRecorder interface members

        ISignals IRecorder.Signals => Signals;

        object IRecorder.AutomationObject => AutomationObject;

        void IRecorder.FireResultReady(int clientId, object buffer)
        {
            // A buffer that is not an IXaDataEventBuffer is passed on as null.
            AutomationObject.FireResultReady(clientId, buffer as IXaDataEventBuffer);
        }

        void IRecorder.FireBufferOverflow(int clientId, object buffer)
        {
            AutomationObject.FireBufferOverflow(clientId, buffer as IXaDataEventBuffer);
        }

        void IRecorder.SendEventSourceDeleting()
        {
            // Dispose sets AutomationObject to null, so each of these forwarding calls checks it
            // first.
            if (AutomationObject != null)
            {
                AutomationObject.SendEventSourceDeleting();
            }
        }

        void IRecorder.SendEventSourceClosing()
        {
            if (AutomationObject != null)
            {
                AutomationObject.SendEventSourceClosing();
            }
        }

        void IRecorder.SendNameChanged()
        {
            if (AutomationObject != null)
            {
                AutomationObject.SendNameChanged();
            }
        }

        #endregion IRecorder interface members

        #region IRecorder interface implementation

        /// <summary>
        /// Always asks for lookup dependencies and hands the signal on as ISignalInternal.
        /// </summary>
        public void AddSignal(ISignal signal) => AddSignal(signal as ISignalInternal, true);

        /// <summary>
        /// Detaches a signal and updates the recorded set. The experiment is marked modified even
        /// if the signal was not in the collection.
        /// </summary>
        public void RemoveSignal(ISignal signal)
        {
            signals.Remove(signal as ISignalInternal);

            if (signal is ISignalEvents evts)
            {
                evts.SignalReplacing -= OnSignalReplacing;
                evts.SignalRemoving -= OnSignalRemoving;
            }

            var origin = signal.Origin;
            // An origin stays marked as recorded while any of its signals still lists this
            // recorder as a client. Only the last such signal leaving clears the mark.
            if (!origin.Signals.Any(sig => sig.Clients.Contains(this)))
            {
                recordedOrigins.Remove(origin);
            }

            ProjectExperiment.Instance.SetExperimentModified();
        }

        /// <summary>
        /// The service returns a status code. The message handler processes it, and only 0 counts
        /// as success; the same pattern applies to the three commands below.
        /// </summary>
        public bool StartNow(bool overwrite = false)
        {
            var result = recorderService.StartNow(overwrite);
            MessageHandlerAccess.HandleStack(result);

            return result == 0;
        }

        public bool StartTriggered(bool overwrite = false)
        {
            var result = recorderService.StartTriggered(overwrite);
            MessageHandlerAccess.HandleStack(result);

            return result == 0;
        }

        public bool InvokeStartTrigger()
        {
            var result = recorderService.InvokeStartTrigger();
            MessageHandlerAccess.HandleStack(result);

            return result == 0;
        }

        public bool StopNow(bool overwrite = false)
        {
            var result = recorderService.StopNow(overwrite);
            MessageHandlerAccess.HandleStack(result);

            return result == 0;
        }

        /// <summary>
        /// Returns null after Dispose has destroyed the service.
        /// </summary>
        [Browsable(false)]
        public IRecorderService RecorderService => recorderService;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTORAGEINFORMATION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTORAGEINFORMATION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpIDAttribute(343932976)]
        [SortOrder(300)]
        public virtual IRecorderStorageInformation StorageInformation => storageInformation;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTARTCONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTARTCONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpIDAttribute(343932977)]
        [SortOrder(200)]
        public IRecorderStartCondition StartCondition => startCondition;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTOPCONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTOPCONDITION", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpIDAttribute(343932978)]
        [SortOrder(100)]
        public IRecorderStopCondition StopCondition => stopCondition;

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDER_AUTOMATICADDMEASUREDSIGNALS", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDER_AUTOMATICADDMEASUREDSIGNALS", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpIDAttribute(343932969)]
        [SortOrder(700)]
        public bool AutomaticSignalConfigurationEnabled
        {
            // OnSignalAdded consults this flag before adding incoming signals automatically. The
            // setter notifies and marks the experiment modified even when the value does not
            // change.
            get => automaticSignalConfigurationEnabled;
            set
            {
                automaticSignalConfigurationEnabled = value;
                RaisePropertyChanged("AutomaticSignalConfigurationEnabled");

                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_WRITETOFFILEENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_WRITETOFFILEENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [DependencyInvokeBinding("State", RecorderState.Connected)]
        [SortOrder(660)]
        [HelpIDAttribute(343932991)]
        public bool WriteToFileEnabled
        {
            get => writeToFileEnabled;
            set
            {
                // Uses the same automation guard as IsActive: changing it outside Connected throws
                // only when automated.
                if (State != RecorderState.Connected && AutomationFlag.IsAutomated)
                {
                    throw new InvalidOperationException();
                }

                writeToFileEnabled = value;

                RaisePropertyChanged("WriteToFileEnabled");

                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_MEASUREMENTTIMESTAMPSENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_MEASUREMENTTIMESTAMPSENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [DependencyInvokeBinding("State", RecorderState.Connected)]
        [SortOrder(640)]
        [HelpIDAttribute(343932992)]
        public virtual bool MeasurementTimestampsEnabled
        {
            get => measurementTimestampsEnabled;
            set
            {
                // Same automation guard as WriteToFileEnabled.
                if (State != RecorderState.Connected && AutomationFlag.IsAutomated)
                {
                    throw new InvalidOperationException();
                }

                measurementTimestampsEnabled = value;
                RaisePropertyChangedCaller();

                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTARTCONDITION_AUDIOSIGNALENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTARTCONDITION_AUDIOSIGNALENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpIDAttribute(343932947)]
        [SortOrder(600)]
        public bool StartAudioSignalEnabled
        {
            // A plain flag that notifies and marks the experiment modified on every set.
            get => startAudioSignalEnabled;
            set
            {
                startAudioSignalEnabled = value;
                RaisePropertyChanged("StartAudioSignalEnabled");

                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_RECORDERSTOPCONDITION_AUDIOSIGNALENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_RECORDERSTOPCONDITION_AUDIOSIGNALENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RECORDER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpIDAttribute(343932940)]
        [SortOrder(500)]
        public bool StopAudioSignalEnabled
        {
            get => stopAudioSignalEnabled;
            set
            {
                stopAudioSignalEnabled = value;
                RaisePropertyChanged("StopAudioSignalEnabled");

                ProjectExperiment.Instance.SetExperimentModified();
            }
        }

        /// <summary>
        /// Independent of Temporary, which always returns false.
        /// </summary>
        [Browsable(false)]
        public bool IsTemporary { get; set; }

        /// <summary>
        /// False in this class. It decides whether duplicate names are rejected and whether Dispose
        /// raises the recorder-removing event.
        /// </summary>
        [Browsable(false)]
        public virtual bool SaveMeasurementBufferEnabled => false;

        [Browsable(false)]
        public string[] FilesToBeOverwritten
        {
            // Lists files in the experiment's storage directory for this extension that the next
            // recording would overwrite.
            get
            {
                List<string> files = new List<string>();

                // Check if at least one of the files that will be created would overwrite an existing one.
                bool isParameterSweepModeActive = StorageInformation.AutomaticNamingEnabled;
                int minimunDigits = StorageInformation.AutomaticNamingMinimunDigits;
                // The last index the recording cycles will use. With start 95 and 10 cycles it is
                // 104. With 0 cycles it falls below the start index, so no numbered file can be in
                // range.
                int lastAutomaticNamingIndex = StorageInformation.AutomaticNamingStartIndex + StartCondition.RecordingCycleCount - 1;
                // Bounds the digit count of the numbered group. With 2 minimum digits and last
                // index 104, numbers of 2 to 3 digits are matched.
                int maximumLength = Math.Max(lastAutomaticNamingIndex.ToString().Length, minimunDigits);

                string automaticNamingPattern = isParameterSweepModeActive ? $@"(\d{{{minimunDigits},{maximumLength}}})" : string.Empty;

                // The prefix is escaped in full. The backslash before the extension escapes only
                // its first character, such as a leading dot. Without automatic naming, only the
                // exact prefix-plus-extension name matches.
                Regex reg = new Regex($@"^{Regex.Escape(StorageInformation.FileNamePrefix ?? string.Empty)}{automaticNamingPattern}\{StorageInformation.RecordingFileExtension}$");
                foreach (string file in Directory.GetFiles(ProjectExperiment.Instance.GetExperimentStorageDirectory(StorageInformation.RecordingFileExtension)))
                {
                    string? name = Path.GetFileName(file);
                    if (name != null)
                    {
                        Match match = reg.Match(name);
                        if (match.Success)
                        {
                            if (isParameterSweepModeActive && match.Groups.Count == 2)
                            {
                                if (int.TryParse(match.Groups[1].Value, out int currentNumber))
                                {
                                    // Continuing the example, numbers 95 to 104 are in range.
                                    if (StorageInformation.AutomaticNamingStartIndex <= currentNumber && currentNumber <= lastAutomaticNamingIndex)
                                    {
                                        // Rejects numbers padded beyond the minimum. With 2
                                        // minimum digits, '099' is skipped because 99 has only 2
                                        // digits, while '99' and '100' are kept.
                                        if ((StorageInformation.AutomaticNamingMinimunDigits >= match.Groups[1].Value.Length) ||
                                            (currentNumber.ToString().Length >= match.Groups[1].Value.Length))
                                        {
                                            files.Add(file);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                files.Add(file);
                            }
                        }
                    }
                }

                return files.ToArray();
            }
        }

        /// <summary>
        /// HashSet semantics make marking twice, or unmarking an absent origin, harmless. Only
        /// concrete SignalOrigin instances get an IsRecorded notification; other origin types just
        /// change the set.
        /// </summary>
        public void SetOriginRecorded(ISignalOrigin origin, bool recorded)
        {
            if (recorded)
            {
                recordedOrigins.Add(origin);
            }
            else
            {
                recordedOrigins.Remove(origin);
            }

            if (origin is SignalOrigin signalOrigin)
            {
                signalOrigin.RaisePropertyChanged("IsRecorded");
            }
        }

        public bool GetOriginRecorded(ISignalOrigin origin) => recordedOrigins.Contains(origin);

        /// <summary>
        /// Removes this recorder from the global recorder list.
        /// </summary>
        public void Remove() => MeasurementSignalList.Instance.Recorders.Remove(this);

        /// <summary>
        /// The dialog suggests the display name as file name. Cancelling does nothing, and the
        /// status code of the export is discarded.
        /// </summary>
        public void Export()
        {
            var dlg = new SaveFileDialog
            {
                Filter = Serializer.FilterXml,
                FileName = DisplayName
            };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                Export(dlg.FileName);
            }
        }

        /// <summary>
        /// Builds a "Recorder" section through the shared serializer and writes it to the given
        /// path. Returns 0 on success, or the first non-zero status from opening or closing the
        /// stream. The section is not written if opening fails.
        /// </summary>
        public int Export(string fullPath)
        {
            var section = new SectionTreeStorage("Recorder");
            MeasurementSignalList.Instance.Serializer.CreateRecorderSection(this, section);

            XMLSerialize serialize = new XMLSerializeClass();
            int result = serialize.OpenStream(StreamMode.Write, fullPath);
            if (result == 0)
            {
                section.Serialize(serialize);
                result = serialize.CloseStream();
            }

            return result;
        }

        // opens a file dialog to select a file that will be imported
        public void ImportSignals()
        {
            var dlg = new OpenFileDialog { Filter = Serializer.FilterXml };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // A non-null message returned from the import is displayed to the user.
                var message = ImportSignals(dlg.FileName);

                if (message != null)
                {
                    MessageHandlerAccess.MessageHandler.DisplayMessages(message, message, torneTec.MeasurementConfiguration.Properties.Resources.stringDisplayModuleName);
                }
            }
        }

        /// <summary>
        /// Reads the file into a "Recorder" section. Only its "SignalList" subsection is used, and
        /// it is handed to the serializer, which adds the signals to this recorder. Returns null
        /// when nothing needed reporting, including when the file has no SignalList section.
        /// </summary>
        public IMessage? ImportSignals(string fullPath)
        {
            IMessage? message = null;

            try
            {
                SectionTreeStorage section = new SectionTreeStorage("Recorder");

                XMLSerialize serialize = new XMLSerializeClass();
                int result = serialize.OpenStream(StreamMode.Read, fullPath);
                if (result == 0)
                {
                    section.Deserialize(serialize);
                    result = serialize.CloseStream();

                    if (result == 0)
                    {
                        Serializer serializer = MeasurementSignalList.Instance.Serializer;
                        var signalList = section.FindSection("SignalList");
                        if (signalList != null)
                        {
                            // A message from deserialization is displayed here and also kept as
                            // the return value, unless a later failure replaces it.
                            message = serializer.DeserializeRecorderSignals(this, signalList.SubSections);
                            if (message != null)
                            {
                                MessageHandlerAccess.MessageHandler.DisplayMessages(message, message, torneTec.MeasurementConfiguration.Properties.Resources.stringDisplayModuleName);
                            }
                        }
                    }
                }

                // Any non-zero open or close status, or any exception, replaces the message with
                // an ImportRecorder message for this path.
                if (result != 0)
                {
                    message = MessageHandlerAccess.MessageHandler.SubmitMessage(new ImportRecorder(fullPath));
                }
            }
            catch (Exception)
            {
                message = MessageHandlerAccess.MessageHandler.SubmitMessage(new ImportRecorder(fullPath));
            }

            return message;
        }

        #endregion IRecorder interface implementation

        #region signal interface implementation

        /// <summary>
        /// The recorder's Name field, unchanged.
        /// </summary>
        [Browsable(false)]
        public string DisplayName => name;

        [Browsable(false)]
        public SignalClientType Type => SignalClientType.Controller;

        [Browsable(false)]
        public bool Temporary => false;

        #endregion signal interface implementation

        #region target item signal client members

        public DragDropEffects OnDragEnter(object sender, object args)
        {
            // Reset on every enter, so an earlier Link cannot leak into a new drag.
            effect = DragDropEffects.None;
            if (ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive())
            {
                var signalIdentifiers = MeasurementSignalList.GetDraggedVariables(args);
                // The Any check is needed because All on an empty sequence is true. Link requires
                // the Connected state and every dragged variable to be recordable.
                if (State == RecorderState.Connected && signalIdentifiers.Any() && signalIdentifiers.All(IsRecordable))
                {
                    effect = DragDropEffects.Link;
                }
            }

            return effect;
        }

        public DragDropEffects OnDragLeave(object sender, object args) => effect;

        public DragDropEffects OnDragOver(object sender, object args) => effect;

        /// <summary>
        /// Adds each dragged variable's signal, creating signals that do not yet exist.
        /// Recordability is checked again by AddSignal.
        /// </summary>
        public void OnDrop(object sender, object args)
        {
            var restart = false;
            foreach (var identifier in MeasurementSignalList.GetDraggedVariables(args))
            {
                MeasurementSignalList.Instance.GetPlatformName(identifier.VariableIdentifier);
                var signal = MeasurementSignalList.Instance.FindSignal(identifier);
                if (signal == null)
                {
                    signal = MeasurementSignalList.Instance.GetSignal(identifier);
                    // Creating a new signal means the measurement must be restarted to deliver it;
                    // the user is asked once, after all variables are handled.
                    restart = true;
                }

                AddSignal(signal as ISignalInternal);
            }

            if (restart)
            {
                MeasurementSignalList.Instance.AskRestartMeasuring();
            }
        }

        #endregion target item signal client members

        #region IPropertyProvider members

        object IPropertyProvider.PropertyObject => this;

        #endregion IPropertyProvider members

        #region Recorder device properties

        [Browsable(false)]
        public int CurrentRecordingCycle
        {
            // Written from outside while recording; like the two time properties below, it
            // notifies on every set.
            get => currentRecordingCycle;
            set
            {
                currentRecordingCycle = value;
                RaisePropertyChanged("CurrentRecordingCycle");
            }
        }

        [Browsable(false)]
        public double ElapsedTime
        {
            get => elapsedTime;
            set
            {
                elapsedTime = value;
                RaisePropertyChanged("ElapsedTime");
            }
        }

        [Browsable(false)]
        public double RemainingTime
        {
            get => remainingTime;
            set
            {
                remainingTime = value;
                RaisePropertyChanged("RemainingTime");
            }
        }

        /// <summary>
        /// Stores the recording state
        /// </summary>
        [Browsable(false)]
        public RecorderState State
        {
            // Other properties depend on State: the automation guards, the Connected binding
            // attributes and the Can* checks. The setter re-raises all of them, plus the condition
            // objects' Can* properties when they are the concrete condition classes.
            get => state;
            set
            {
                state = value;

                RaisePropertyChanged("State");
                RaisePropertyChanged("IsActive");
                RaisePropertyChanged("WriteToFileEnabled");
                RaisePropertyChanged("MeasurementTimestampsEnabled");
                RaisePropertyChanged("RemainingTime");
                RaisePropertyChanged("CanBeStarted");
                RaisePropertyChanged("CanStartTriggerBeInvoked");
                RaisePropertyChanged("CanBeStopped");

                if (startCondition is RecorderStartCondition sc)
                {
                    sc.RaisePropertyChanged("CanEnable");
                    sc.RaisePropertyChanged("CanSelectTriggerRule");
                }

                if (stopCondition is RecorderStopCondition sc2)
                {
                    sc2.RaisePropertyChanged("CanChangeType");
                    sc2.RaisePropertyChanged("CanSelectTriggerRule");
                    sc2.RaisePropertyChanged("CanSetTimeLimit");
                }
            }
        }

        /// <summary>
        /// May be used by applications, holds information whether a special condition for measurement recordings triggering is valid.
        /// </summary>
        [Browsable(false)]
        public bool IsTriggered
        {
            // IsTimeLimitActive combines this flag with the stop type, so it is re-raised too.
            get => isTriggered;
            set
            {
                isTriggered = value;
                RaisePropertyChanged("IsTriggered");
                RaisePropertyChanged(nameof(IsTimeLimitActive));
            }
        }

        /// <summary>
        /// Requires the recorder to be active, connected and holding at least one signal.
        /// </summary>
        [Browsable(false)]
        public bool CanBeStarted => IsActive && State == RecorderState.Connected && signals.Count > 0;

        [Browsable(false)]
        public bool CanStartTriggerBeInvoked => RecorderState.Ready == State;

        [Browsable(false)]
        public bool CanBeStopped => RecorderState.Connected != State;

        #endregion Recorder device properties

        #region IDisposable Members

        /// <summary>
        /// Tears down in order. The removing event is raised first, while AutomationObject is still
        /// set, and only when SaveMeasurementBufferEnabled is false. Then the event handlers are
        /// unhooked, so no new signals arrive during teardown. The conditions are disposed and all
        /// signals removed. The service is destroyed, and the automation object is disconnected
        /// last.
        /// </summary>
        public void Dispose()
        {
            if (!SaveMeasurementBufferEnabled)
            {
                MeasurementSignalList.Instance.EventsInvoker?.InvokeMeasurementRecorderRemoving(AutomationObject);
            }

            Signals.UnregisterPropertyChanged(OnSignalsPropertyChanged);

            // Uses the same platform filter as the constructor, so exactly the raster
            // subscriptions made there are removed.
            foreach (Platform platform in platforms.OfType<Platform>())
            {
                if (platform is not MpPlatform and not CalculatedVariablesPlatform)
                {
                    platform.Rasters.UnregisterCollectionChanged(OnRastersChanged);
                }
            }

            // unregister platform events
            platforms.UnregisterCollectionChanged(OnPlatformsChanged);

            MeasurementSignalList.Instance.SignalAdded -= OnSignalAdded;

            if (startCondition is IDisposable sc)
            {
                sc.Dispose();
            }

            if (stopCondition is IDisposable sc2)
            {
                sc2.Dispose();
            }

            ConnectionModificationNotifier.Instance.StartModification(ConnectionModificationType.Platform);
            // Removal is bracketed as one platform modification, as in Deactivate.
            RemoveAllSignals();
            ConnectionModificationNotifier.Instance.EndModification(ConnectionModificationType.Platform);

            if (recorderService != null)
            {
                recorderService.Destroy();
                recorderService = null;
            }

            AutomationObject.Disconnect();
            // After this the IRecorder forwarding methods skip their calls, because each checks
            // for null.
            AutomationObject = null;
        }

        #endregion IDisposable Members

        /// <summary>
        /// True only when the stop type is TimeLimit and the recorder is triggered.
        /// </summary>
        [Browsable(false)]
        public bool IsTimeLimitActive => StopCondition.Type == RecorderStopType.TimeLimit && IsTriggered;

        /// <summary>
        /// For example, a time limit of 10 and a trigger delay of 2 give a maximum of 8.
        /// </summary>
        [Browsable(false)]
        public double ProgressBarMaximum => StopCondition.TimeLimit - StartCondition.TriggerDelay;

        public void CreateContextMenu(IExtensibleMenuItems items) => RecorderContextMenu.Create(items, this);

        /// <summary>
        /// Recordable variables are scalars, arrays whose elements are scalar, shared calibratable
        /// axes, and lookup or calculated variables. Anything else, including arrays of non-scalar
        /// elements, is rejected.
        /// </summary>
        public static bool IsRecordable(IVariable variable) =>
            variable is IScalarVariable
            || (variable is IArrayVariable av && av.TypeInfo.ElementTypeInfo is IScalarTypeInformation)
            || ((variable is ICalibratableAxis ca) && ca.IsShared)
            || variable is ILookupVariable or ICalculatedVariable;

   
        private static readonly VariableCharacteristic[] RecordableTypes = [
            VariableCharacteristic.Array,
            VariableCharacteristic.Scalar,
            VariableCharacteristic.ValueInAxisContainer
        ];

        /// <summary>
        /// The setter is internal, so only this assembly can change the key after construction.
        /// </summary>
        [Browsable(false)]
        public ulong Key
        {
            get => keyProvider.Key;
            internal set => keyProvider.Key = value;
        }
    }
}
