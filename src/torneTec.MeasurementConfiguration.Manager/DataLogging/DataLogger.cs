/*
 * Represents one data logger on an acquisition platform as a raster container. It registers itself
 * with the global signal manager when built, so name checks and origin lookups see it. It accepts
 * dropped variables only from its own platform, and AddRasters builds its rasters from the polled
 * and event-driven raster groups. Activation goes through the platform object's
 * IDataLoggingConfiguration: deactivate, prepare a template file with a temporary Recorder, then
 * finalize with an identity stamp. UniqueIdentifier is renewed on every change, and
 * UpdateLoadedState compares it with the IDs reported back to derive IsLoaded and IsActivated;
 * while activated, configuration is locked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.Common.Types;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.DataLogging;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Manager.Recording;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager.DataLogging
{
    internal class DataLogger
        : RasterContainer,
          IDataLogger,
          IDropSupport,
          IPropertyProvider,
          IContextMenuCreator,
          IDisposingProvider
    {
        /// <summary>
        /// Filled with a counter by GenerateDisplayName, giving names such as "DataLogger 1".
        /// </summary>
        private const string DataLoggerNamePattern = "DataLogger {0}";
        private const string BackupExtension = ".bak";

        /// <summary>
        /// When true, OnDragEnter refuses every drop and the property grid's Name becomes read-only
        /// through DataLoggerProperties.ConfigurationEnabled.
        /// </summary>
        [Browsable(false)]
        public bool IsUnknown { get; set; }

        [Browsable(false)]
        public override bool UseVO
        {
            get { return false; }
        }

        /// <summary>
        /// Filtered from the global signal manager on every access by reference equality with this
        /// container, so each enumeration re-scans all origins.
        /// </summary>
        [Browsable(false)]
        public virtual IEnumerable<ISignalOrigin> Origins
        {
            get
            {
                return MeasurementSignalList.Instance.SignalManager.SignalOrigins
                    .Where((orig) => orig.RasterContainer == this);
            }
        }

        [Browsable(false)] protected DragDropEffects Effect { get; set; }

        /// <summary>
        /// A GUID string in the default 36-character format; UpdateLoadedState matches it against
        /// the first 36 characters of the IDs reported by the platform.
        /// </summary>
        public string UniqueIdentifier { get; set; }

        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Parent starts null, so SetModified propagates no further until a parent is assigned.
        /// </summary>
        public DataLogger(
            IPlatform platform,
            string name,
            torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterService rasterService,
            IAddRemoveRaster additionalRasterProvider)
            : base(name, rasterService, additionalRasterProvider)
        {
            Platform = platform;
            IsLoaded = false;
            UniqueIdentifier = Guid.NewGuid().ToString();
            Parent = null;
            UseDefaultRasterForParameters = true;

            // Registering here puts this logger's own current DisplayName among the names that
            // CheckDisplayName and GenerateUnusedName treat as taken.
            MeasurementSignalList.Instance.SignalManager.AddDataLogger(this);
        }

        public DataLogger Parent { get; set; }

        /// <summary>
        /// A fresh GUID no longer matches any configuration already on the platform, so IsLoaded
        /// stays false until UpdateLoadedState sees the new ID; the change is then passed up the
        /// Parent chain.
        /// </summary>
        public override void SetModified()
        {
            UniqueIdentifier = Guid.NewGuid().ToString();
            IsLoaded = false;
            Parent?.SetModified();
        }

        /// <summary>
        /// Rejects null or empty names and any name already used by a registered logger, this one
        /// included, so re-entering the current name returns false; the comparison is
        /// case-sensitive.
        /// </summary>
        public bool CheckDisplayName(string displayName)
        {
            bool newNameAllowed = !string.IsNullOrEmpty(displayName);
            bool nameExists = MeasurementSignalList.Instance.SignalManager.DataLoggers
                .Any((dl) => dl.DisplayName == displayName);
            return newNameAllowed && !nameExists;
        }

        public void GenerateDisplayName()
        {
            DisplayName = GenerateUnusedName((i) => string.Format(DataLoggerNamePattern, i));
        }

        /// <summary>
        /// Lazily tries 1, 2, 3 and so on and returns the first name not in use; with "DataLogger
        /// 1" and "DataLogger 3" taken, the result is "DataLogger 2".
        /// </summary>
        public string GenerateUnusedName(Func<int, string> createName)
        {
            var usedNames = MeasurementSignalList.Instance.SignalManager.DataLoggers
                .Select((dl) => dl.DisplayName);

            return Enumerable.Range(1, int.MaxValue)
                .Select(createName)
                .Except(usedNames)
                .First();
        }

        /// <summary>
        /// Calculated variables are refused even when their platform name matches.
        /// </summary>
        public override bool AcceptsVariable(IVariable variable)
        {
            bool matchingPlatform = MeasurementSignalList.Instance.GetPlatformName(variable) ==
                                    Platform.Name;
            bool isCalculatedVariable = variable is ICalculatedVariable;
            return matchingPlatform && !isCalculatedVariable;
        }

        /// <summary>
        /// True once at least one active origin holds at least one signal.
        /// </summary>
        [Browsable(false)]
        public bool SignalsConfigured
        {
            get
            {
                return Origins
                    .Where((orig) => orig.Active && orig.Signals.Any())
                    .Any();
            }
        }

        /// <summary>
        /// If Platform is not the concrete Platform type, dataLoggingSupported stays false and
        /// activation is never offered.
        /// </summary>
        [Browsable(false)]
        public bool CanActivate
        {
            get
            {
                bool dataLoggingSupported = false;
                if (Platform is Platform)
                {
                    (Platform as Platform).CheckIfDataLoggingIsSupported(
                        out dataLoggingSupported,
                        out _,
                        out _);
                }

                var signalsConfigured = SignalsConfigured;
                return dataLoggingSupported && signalsConfigured;
            }
        }

        [Browsable(false)]
        public bool CanDeactivate
        {
            get { return CanActivate; }
        }

        /// <summary>
        /// Does nothing on success; on failure it shows a message only if the handler returns one
        /// from SubmitMessage.
        /// </summary>
        protected void DisplayActivateMessage(bool success)
        {
            if (!success)
            {
                var message = new Messages.DataLoggerActivateFailed(
                    Platform.DisplayName
                );

                var errorMessage =
                    MessageHandlerAccess.MessageHandler.SubmitMessage(message, null, null);

                if (errorMessage != null)
                {
                    MessageHandlerAccess.MessageHandler.DisplayMessages(
                        errorMessage,
                        null,
                        Properties.Resources.stringDisplayModuleName);
                }
            }
        }

        protected void DisplayDeactivateMessage(bool success)
        {
            if (!success)
            {
                var message = new Messages.DataLoggerDeactivateFailed(
                    Platform.DisplayName
                );

                var errorMessage =
                    MessageHandlerAccess.MessageHandler.SubmitMessage(message, null, null);

                if (errorMessage != null)
                {
                    MessageHandlerAccess.MessageHandler.DisplayMessages(
                        errorMessage,
                        null,
                        Properties.Resources.stringDisplayModuleName);
                }
            }
        }

        /// <summary>
        /// Runs the same support check as CanActivate, but also reports a message to the user when
        /// logging is unsupported.
        /// </summary>
        protected bool CheckDataLoggingSupported()
        {
            bool dataLoggingSupported = false;
            if (Platform is Platform)
            {
                (Platform as Platform).CheckIfDataLoggingIsSupported(
                    out dataLoggingSupported,
                    out _,
                    out _);
            }

            if (!dataLoggingSupported)
            {
                var loggingNotSupported = new Messages.DataLoggingNotSupported(
                    Platform.DisplayName
                );

                var errorMessage = MessageHandlerAccess.MessageHandler.SubmitMessage(
                    loggingNotSupported,
                    null,
                    null);

                if (errorMessage != null)
                {
                    MessageHandlerAccess.MessageHandler.DisplayMessages(
                        errorMessage,
                        null,
                        Properties.Resources.stringDisplayModuleName);
                }
            }
            return dataLoggingSupported;
        }

        /// <summary>
        /// Steps in order: support check, CheckRta, silent deactivation of any previous
        /// configuration, then prepare and finalize. The &amp;&amp; skips FinalizeActivate when
        /// preparation fails. The identifier check runs last, whatever the outcome.
        /// </summary>
        public virtual void Activate(bool onPlatform = true)
        {
            if (!CheckDataLoggingSupported())
                return;

            // Reaching this line requires CheckDataLoggingSupported to have passed, which needs
            // Platform to be a Platform, so the cast is not null here.
            if (!(Platform as Platform).CheckRta())
            {
                DisplayActivateMessage(false);
                return;
            }

            Deactivate(onPlatform, false);

            bool success = PrepareToActivate() && FinalizeActivate(onPlatform);

            DisplayActivateMessage(success);
            (Platform as Platform)?.CheckDataLoggerIdentifier();
        }

        /// <summary>
        /// Returns false when the platform object is not an IDataLoggingConfiguration or
        /// ConfigureDataLogger returns null. Otherwise a temporary Recorder collects every signal
        /// of this logger's origins and writes a template file. Success needs a non-negative
        /// result, at least one recorded file and PrepareToActivateDataLogger accepting the first
        /// file.
        /// </summary>
        internal bool PrepareToActivate()
        {
            bool success = false;
            var loggingConfiguration = (Platform as Platform)?.PlatformObject as IDataLoggingConfiguration;
            var dataLogger = loggingConfiguration?.ConfigureDataLogger(this);
            if (dataLogger != null)
            {
                using (Recorder recorder = new Recorder(MeasurementSignalList.Instance.Acquisition, 0))
                {
                    foreach (var signal in Origins.SelectMany((orig) => orig.Signals))
                    {
                        recorder.AddSignal(signal as ISignalInternal);
                    }
                    recorder.StorageInformation.AddToExperimentEnabled = false;
                    recorder.StorageInformation.AutomaticNamingEnabled = false;
                    recorder.AutomaticSignalConfigurationEnabled = true;
                    // The prefix is the file name of the platform's active variable description
                    // without its extension, so "Variables.xml" gives "Variables".
                    var filenamePrefix = Path.GetFileNameWithoutExtension(
                        ServiceAccess.GetService<IVariablesManagement>()
                            .ActiveExperiment
                            .GetActiveVariableDescriptionOfPlatform(Platform.Name)
                            .Name);
                    recorder.StorageInformation.FileNamePrefix = filenamePrefix;

                    int result = (recorder.RecorderService as torneTec.ControlDesk.MeasureDataManagementInterfaces.IDataLoggerService).CreateTemplateFile(dataLogger);

                    // The result code goes to the message handler before it is tested, so failures
                    // are reported even though this method only returns false.
                    MessageHandlerAccess.HandleStack(result);

                    var recordedFiles = recorder.RecorderService.LastRecordedFiles;
                    if (result >= 0 && recordedFiles.Length > 0)
                    {
                        string templateFilePath = recordedFiles[0];
                        success = loggingConfiguration.PrepareToActivateDataLogger(templateFilePath);
                    }

                    // Signals are taken off the recorder before the using block disposes it.
                    recorder.RemoveAllSignals();
                }
            }
            return success;
        }

        /// <summary>
        /// Detaches from the platform first; Dispose then removes the signals and raises Disposing.
        /// </summary>
        public virtual void Remove()
        {
            (Platform as Platform)?.RemoveDataLogger(this);
            Dispose();
        }

        /// <summary>
        /// Starts every data logger of the platform, not only this one; returns false when the
        /// platform has no logging configuration.
        /// </summary>
        internal bool Start()
        {
            bool success = false;
            var loggingConfiguration = (Platform as Platform)?.PlatformObject as IDataLoggingConfiguration;
            if(loggingConfiguration!=null)
            {
                success = loggingConfiguration.StartAllDataLoggers();
            }
            return success;
        }

        /// <summary>
        /// Like Start, it acts on all data loggers of the platform.
        /// </summary>
        internal bool Stop()
        {
            bool success = false;
            var loggingConfiguration = (Platform as Platform)?.PlatformObject as IDataLoggingConfiguration;
            if (loggingConfiguration != null)
            {
                success = loggingConfiguration.StopAllDataLoggers();
            }
            return success;
        }

        /// <summary>
        /// Always asks for a backup. Activate passes displayMessage false so that a failed clean-up
        /// does not report an error of its own. With no logging configuration, nothing is done or
        /// shown.
        /// </summary>
        internal void Deactivate(bool onPlatform = true, bool displayMessage = true)
        {
            bool backup = true;
            var mcPlatform = Platform as Platform;
            var loggingConfiguration = mcPlatform?.PlatformObject as IDataLoggingConfiguration;
            if (loggingConfiguration != null)
            {
                bool success = loggingConfiguration.DeactivateDataLogger(backup, onPlatform);
                if (displayMessage)
                {
                    DisplayDeactivateMessage(success);
                }

                mcPlatform.CheckDataLoggerIdentifier();
            }
        }

        /// <summary>
        /// Unlike PrepareToActivate, this returns true when no logging configuration exists. It
        /// marks the experiment as modified.
        /// </summary>
        internal bool FinalizeActivate(bool onPlatform = true)
        {
	        bool success = true;
            var loggingConfiguration = (Platform as Platform)?.PlatformObject as IDataLoggingConfiguration;
            if(loggingConfiguration != null)
            {
                ProjectExperiment.Instance.SetExperimentModified();
                // The stamp is the 36-character GUID followed by the name, for example the GUID
                // plus "DataLogger 1". UpdateLoadedState reads only the first 36 characters, so a
                // rename alone does not break the match.
                string uniqueIdentifierStamp = UniqueIdentifier + DisplayName;
                success = loggingConfiguration.FinalizeDataLoggerActivation(uniqueIdentifierStamp, onPlatform);
            }
	        return success;
        }

        /// <summary>
        /// Computes Effect once per drag. Copy needs configuration enabled (not activated), a known
        /// logger, at least one measurable variable and every variable accepted; an empty drag
        /// gives None. OnDragOver and OnDragLeave return this cached value.
        /// </summary>
        public virtual DragDropEffects OnDragEnter(object sender, object args)
        {
            Effect = DragDropEffects.None;

            var variables = MeasurementSignalList.GetDraggedVariables(args)
                .Select(si => si.VariableIdentifier)
                .ToArray();

            if (ConfigurationEnabled && !IsUnknown)
            {
                if (variables.Any(MeasurementSignalList.CanBeMeasured)
                    && variables.All(AcceptsVariable))
                {
                    Effect = DragDropEffects.Copy;
                }
            }

            return Effect;
        }

        public DragDropEffects OnDragOver(object sender, object args)
        {
            return Effect;
        }

        public DragDropEffects OnDragLeave(object sender, object args)
        {
            return Effect;
        }

        /// <summary>
        /// Effect is not checked again here; each dragged item is passed to the signal manager
        /// together with this logger.
        /// </summary>
        public virtual void OnDrop(object sender, object args)
        {
            foreach (var si in MeasurementSignalList.GetDraggedVariables(args))
            {
                MeasurementSignalList.Instance.SignalManager.GetSignal(this, si);
            }
        }

        /// <summary>
        /// Builds a new wrapper on each read, and each wrapper subscribes to this logger's
        /// PropertyChanged.
        /// </summary>
        [Browsable(false)]
        public object PropertyObject
        {
            get
            {
                return new DataLoggerProperties(this);
            }
        }

        /// <summary>
        /// Adds one triggered raster per polled or event-driven group, skipping additional raster
        /// groups. A missing cycle time becomes -1. Serialized settings are restored before the
        /// trigger checks, so saved triggers are kept and defaults only fill gaps: a unique
        /// platform start trigger and a disabled duration stop trigger.
        /// </summary>
        public void AddRasters()
        {
            var groups = RasterService.Groups.Result;

            var displayedRasters = DisplayedRasters as ObservableCollection<IRaster>;
            var loggerRasterTypes = new[] {
                AcquisitionType.PolledSamples,
                AcquisitionType.EventDriven };

            foreach (var group in groups
                .Where(r =>
                    loggerRasterTypes.Contains(r.AcquisitionType)
                    && !(r is IAdditionalRasterGroup)))
            {
                var cycleTime = group.CycleTime ?? -1;
                var raster = Rasters.AddTriggeredRaster(
                    group.Name,
                    this,
                    RasterContainer.AcquisitionTypesMapping[group.AcquisitionType],
                    cycleTime);
                displayedRasters.Add(raster);

                MeasurementSignalList.Instance.Serializer.DeserializeTriggeredRaster(Name, raster);

                var mcPlatform = (Platform)Platform;
                if(raster.StartTrigger == null)
                {
                    raster.StartTrigger = mcPlatform.Triggers.AddUniquePlatformTrigger();
                }
                if (raster.StopTrigger == null)
                {
                    raster.StopTrigger = ((DurationTriggers)MeasurementSignalList.Instance.DurationTriggers).AddUniqueDurationTrigger(raster);

                    raster.StopTrigger.Enabled = false;
                }
            }

            // Runs after the loop so the default raster and the displayed list take the newly
            // added rasters into account.
            EnsureDefaultRaster();

            AutoFillDisplayedRasters();
        }

        public void RemoveAllSignals()
        {
            // ToArray snapshots the signals so the sequence being enumerated is not altered while
            // each one is removed.
            foreach (var signal in Origins.SelectMany((orig) => orig.Signals).ToArray())
            {
                signal.Remove();
            }
        }

        /// <summary>
        /// IsLoaded requires the platform's configuration ID to begin with UniqueIdentifier.
        /// IsActivated is true when loaded, or else when the ID held by the RTA begins with it. The
        /// length checks keep Substring from throwing on IDs shorter than 36 characters.
        /// </summary>
        internal bool UpdateLoadedState(
            bool configurationOnPlatformAvailable, string configurationIdOnPlatform,
            bool configurationInRtaAvailable = false, string configurationIdInRta = "")
        {
            IsLoaded = configurationOnPlatformAvailable
                && configurationIdOnPlatform.Length >= 36
                && configurationIdOnPlatform.Substring(0, 36) == UniqueIdentifier;
            IsActivated = (IsLoaded ? IsLoaded :
                    configurationInRtaAvailable
                    && configurationIdInRta.Length >= 36
                    && configurationIdInRta.Substring(0, 36) == UniqueIdentifier);

            RaisePropertyChanged(nameof(IsLoaded));
            RaisePropertyChanged(nameof(IsActivated));
            // ConfigurationEnabled is raised too because it is derived from IsActivated.
            RaisePropertyChanged(nameof(ConfigurationEnabled));

            return IsActivated;
        }

        /// <summary>
        /// Only a platform name equal to Platform.DisplayName leads to a lookup; any other returns
        /// null.
        /// </summary>
        public virtual ISignalInternal AddSignal(string platform, string raster, string variable)
        {
            if (platform == Platform.DisplayName)
            {
                return MeasurementSignalList.Instance.SignalManager.GetSignal(
                    Name,
                    raster,
                    variable);
            }

            return null;
        }

        /// <summary>
        /// Property-grid view of a logger. Every change on the logger is forwarded with an empty
        /// property name, the INotifyPropertyChanged convention for all properties having changed.
        /// </summary>
        private class DataLoggerProperties : INotifyPropertyChanged
        {
            private DataLogger dataLogger;

            [Browsable(false)]
            public bool ConfigurationEnabled
            {
                get
                {
                    // Through DependencyInvokeBinding, this gates whether Name can be edited.
                    return !dataLogger.IsUnknown && dataLogger.ConfigurationEnabled;
                }
            }

            internal DataLoggerProperties(DataLogger dataLogger)
            {
                this.dataLogger = dataLogger;
                this.dataLogger.PropertyChanged += (s, e) => { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty)); };
            }

            [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_DATALOGGERNAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
            LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_DATALOGGERNAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
            LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_DATALOGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
            HelpID(343933019),
            DependencyInvokeBinding(nameof(ConfigurationEnabled), true)]
            public string Name
            {
                get
                {
                    return dataLogger.DisplayName;
                }
                // Invalid or duplicate names are dropped silently and the old name stays.
                set
                {
                    if (dataLogger.CheckDisplayName(value))
                    {
                        dataLogger.DisplayName = value;
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// The additional raster is registered with its base raster's name before the base class
        /// creates it.
        /// </summary>
        public override torneTec.Common.MeasurementConfiguration.IAdditionalRaster AddAdditionalRasterInternal(string rasterName, ITriggeredRaster baseRaster)
        {
            RegisterAdditionalRaster(rasterName, baseRaster.Name);
            return base.AddAdditionalRasterInternal(rasterName, baseRaster);
        }

        /// <summary>
        /// Configuration is editable only while the logger is not activated.
        /// </summary>
        public override bool ConfigurationEnabled
        {
            get
            {
                return !IsActivated;
            }
        }

        public bool IsActivated { get; private set; }

        public void CreateContextMenu(torneTec.Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            DataLoggerContextMenu.Create(items, this);
        }

        /// <summary>
        /// Signals are removed before Disposing fires and the base class disposes itself.
        /// </summary>
        public override void Dispose()
        {
            RemoveAllSignals();
            Disposing?.Invoke(this, new EventArgs());
            base.Dispose();
        }

        public event EventHandler Disposing;
    }
}
