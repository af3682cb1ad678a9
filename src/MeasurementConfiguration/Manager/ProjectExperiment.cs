/*
 * Links the measurement configuration to the experiment load and close sequences and to the
 * project manager, through one lazily created instance. The constructor subscribes eight handlers
 * to the load and close sequences, and Dispose detaches the same eight. Load preparation raises
 * the serializer's ExperimentLoading flag and post-load clears it. Close preparation raises
 * ExperimentClosing, clears experiment storage and resets acquisition settings, and post-close
 * clears the flag. SetExperimentModified checks both flags, so changes made while an experiment is
 * loading or closing do not mark it modified. SaveExperimentInformation and
 * ReadExperimentInformation hand the experiment stream to the measurement signal list.
 */
using System;

using torneTec.Common.Types.Utilities;
using torneTec.ControlDeskSequenceController.Enums;
using torneTec.ControlDeskSequenceController.Interfaces;
using torneTec.ProjectExperimentInternalLib5;

using DataTypes = torneTec.Common.DataTypes;

namespace torneTec.MeasurementConfiguration.Manager
{
    internal class ProjectExperiment : ICSCClientIdentity, IDSProjectExperimentSupport, IDisposable
    {
        #region Properties

        /// <summary>
        /// Creates the instance on first read and caches it in the static field. After Destroy, the
        /// next read builds a new instance, which resolves the services and subscribes to the
        /// sequences again.
        /// </summary>
        internal static ProjectExperiment Instance
        {
            
            get
            {
                ProjectExperiment singleInstance = instance ?? new ProjectExperiment();
                instance = singleInstance;
                return singleInstance;
            }
        }
        private static ProjectExperiment instance;

        /// <summary>
        /// Constant identity string reported through ICSCClientIdentity; it does not depend on any
        /// state.
        /// </summary>
        public string Name
        {
            get { return "MeasurementConfiguration"; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Resolves the sequence controller and the project manager from ServiceAccess, so both
        /// services must be registered before the first Instance read. Each sequence is cast with
        /// as and then dereferenced at once, so the controller has to return objects that implement
        /// the close and load event interfaces.
        /// </summary>
        private ProjectExperiment()
        {
            ISequenceController sequenceController = ServiceAccess.GetService<ISequenceController>();
            this.seqCloseExperiment = (sequenceController.GetSequence(SequenceTypes.CloseExperiment) as ICSCSequenceEventsCloseExperiment);
            this.seqCloseExperiment.PrepareCloseCalculatedVariableDescription += this.OnPrepareCloseCalculatedVariableDescription;
            this.seqCloseExperiment.PostCloseExperiment += this.OnPostCloseExperiment;
            this.seqCloseExperiment.CloseExperimentPreparation += this.OnCloseExperimentPreparation;
            this.seqLoadExperiment = (sequenceController.GetSequence(SequenceTypes.LoadExperiment) as ICSCSequenceEventsLoadExperiment);
            this.seqLoadExperiment.LoadExperiment += this.OnLoadExperiment;
            this.seqLoadExperiment.LoadExperimentPreparation += this.OnLoadExperimentPreparation;
            this.seqLoadExperiment.AddCalculatedVariableDescriptionRasterService += this.OnAddCalculatedVariableDescriptionRasterService;
            this.seqLoadExperiment.DeserializeMeasuredCalculatedVariables += this.OnDeserializeMeasuredCalculatedVariables;
            this.seqLoadExperiment.PostLoadExperiment += this.OnPostLoadExperiment;
            this.projectManager = (ServiceAccess.GetService<IDSProjectManager>());
        }

        private readonly IDSProjectManager projectManager;

        #endregion Constructor

        #region MessageHandling

        /// <summary>
        /// Restores the stored signals and recorder signals that belong to the calculated-variables
        /// platform, identified by its Name. That platform must already be present in the
        /// acquisition's platforms when this event fires, because its Name is read without a null
        /// check.
        /// </summary>
        private void OnDeserializeMeasuredCalculatedVariables(ICSCContext context)
        {
            Platforms platforms = (Platforms)(MeasurementSignalList.Instance.Acquisition.Platforms);
            Serializer serializer = MeasurementSignalList.Instance.Serializer;
            serializer.DeserializeSignals(platforms.CalculatedVariablesPlatform.Name);
            serializer.DeserializeRecorderSignals(platforms.CalculatedVariablesPlatform.Name);
        }

        /// <summary>
        /// Adds the calculated-variables platform and hands the result back to the load sequence as
        /// CalculatedVariablesRasterService; a context that is not a load context is ignored.
        /// </summary>
        private void OnAddCalculatedVariableDescriptionRasterService(ICSCContext context)
        {
            ICSCContextLoadExperiment current = context as ICSCContextLoadExperiment;
            if (current != null)
            {
                Platforms platforms = (Platforms)(MeasurementSignalList.Instance.Acquisition.Platforms);
                current.CalculatedVariablesRasterService = platforms.AddCalculatedVariablesPlatform();
            }
        }

        /// <summary>
        /// Creates the initial recorder only when the load builds a new experiment (IsCreating);
        /// any other load leaves the recorders untouched here.
        /// </summary>
        private void OnLoadExperiment(ICSCContext context)
        {
            ICSCContextLoadExperiment current = context as ICSCContextLoadExperiment;
            if (current != null && current.IsCreating)
            {
                MeasurementSignalList.Instance.Recorders.CreateInitialRecorder();
            }
        }

        /// <summary>
        /// Ends the loading phase begun in OnLoadExperimentPreparation, so SetExperimentModified
        /// reacts to changes again.
        /// </summary>
        private void OnPostLoadExperiment(ICSCContext context)
        {
            MeasurementSignalList.Instance.Serializer.ExperimentLoading = false;
        }

        /// <summary>
        /// Becomes true as soon as load preparation starts, not when loading completes, and is
        /// reset only in OnPostCloseExperiment.
        /// </summary>
        bool isExperimentLoaded = false;
        public bool IsExperimentLoaded
        {
            get { return isExperimentLoaded; }
            private set { isExperimentLoaded = value; }
        }

        private void OnLoadExperimentPreparation(ICSCContext context)
        {
            MeasurementSignalList.Instance.Serializer.ExperimentLoading = true;
            IsExperimentLoaded = true;
        }

        /// <summary>
        /// The closing flag is raised before storage is cleared and settings are reset, so if those
        /// steps report modifications, SetExperimentModified ignores them.
        /// </summary>
        private void OnCloseExperimentPreparation(ICSCContext ctx)
        {
            MeasurementSignalList.Instance.Serializer.ExperimentClosing = true;
            MeasurementSignalList.Instance.Serializer.ClearExperimentStorage();
            MeasurementSignalList.Instance.Acquisition.ResetSettings();
        }

        /// <summary>
        /// Removes the calculated-variables platform during close, undoing what
        /// OnAddCalculatedVariableDescriptionRasterService added on load.
        /// </summary>
        private void OnPrepareCloseCalculatedVariableDescription(ICSCContext context)
        {
            ((Platforms)(MeasurementSignalList.Instance.Acquisition.Platforms)).RemoveCalculatedVariablesPlatform();
        }

        /// <summary>
        /// Ends the closing phase and marks the experiment as no longer loaded.
        /// </summary>
        private void OnPostCloseExperiment(ICSCContext ctx)
        {
            MeasurementSignalList.Instance.Serializer.ExperimentClosing = false;
            this.IsExperimentLoaded = false;
        }



        #endregion MessageHandling

        #region FileAndExperimentHandling


        public IDSProject ActiveProject
        {
            get
            {
                return this.projectManager.GetActiveProject();
            }
        }

        /// <summary>
        /// Returns null when the project manager, the active project or the project's active
        /// experiment is missing.
        /// </summary>
        public IDSExperiment ActiveExperiment
        {
            get
            {
                IDSExperiment activeExperiment = null;
                IDSProject activeProject = this.projectManager?.GetActiveProject();
                if (activeProject != null)
                {
                    activeExperiment = activeProject.GetActiveExperiment();
                }
                return activeExperiment;
            }
        }

        /// <summary>
        /// Asks the active experiment for its storage path under the fixed key
        /// "MeasureDataManagement" with the given extension. With no active experiment it returns
        /// an empty string rather than null.
        /// </summary>
        public string GetExperimentStorageDirectory(string extension)
        {
            string subDirectory = string.Empty;
            IDSExperiment currentExperiment = ActiveExperiment;
            if (currentExperiment != null)
            {
                subDirectory = currentExperiment.GetStoragePath("MeasureDataManagement", extension, 0);
            }
            return subDirectory;
        }

        /// <summary>
        /// Flags the active experiment as modified by setting Modified to 1, but only when the
        /// experiment implements IDSNavigatorItem6. It does nothing while the serializer's loading
        /// or closing flag is set, or when the manager, project or experiment is null.
        /// </summary>
        public void SetExperimentModified()
        {
            if (!(MeasurementSignalList.Instance.Serializer.ExperimentLoading || MeasurementSignalList.Instance.Serializer.ExperimentClosing))
            {
                if (this.projectManager != null)
                {
                    IDSProject project = this.projectManager.GetActiveProject();
                    if (project != null)
                    {
                        IDSExperiment experiment = project.GetActiveExperiment();
                        if (experiment != null)
                        {
                            if (experiment is IDSNavigatorItem6)
                            {
                                (experiment as IDSNavigatorItem6).Modified = 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Of the interface members from here to the end of this region, only
        /// SaveExperimentInformation and ReadExperimentInformation do work. The rest return 0 or
        /// null, set their out parameters to null, or have empty bodies.
        /// </summary>
        public int CanHandleFile(string fileName, IDSNavigatorItem parentItem)
        {
            return 0;
        }

        public int InsertItem(IDSNavigatorItem item, IDSNavigatorItem parentItem, int flags)
        {
            return 0;
        }

        public int RemoveItem(IDSNavigatorItem item)
        {
            return 0;
        }

        public void ReloadItemData(IDSNavigatorItem item)
        {
        }

        public void ProvideCommands(IDSNavigatorItem item, out DataTypes.IStrings commands, out DataTypes.IStrings ids, out DataTypes.ILongs keys, out string Default)
        {
            commands = null;
            ids = null;
            keys = null;
            Default = null;
        }

        public void Command(IDSNavigatorItem item, string commandId)
        {
        }

        public DataTypes.IStrings QueryImplicitlyDependentFiles(IDSNavigatorItem item)
        {
            return null;
        }

        public void SaveItemData(IDSNavigatorItem item)
        {
        }

        public int ReleaseFileForExternalUse(string fileName)
        {
            return 0;
        }

        /// <summary>
        /// Writes the whole measurement signal list into the experiment stream;
        /// ReadExperimentInformation reads it back through Deserialize.
        /// </summary>
        public void SaveExperimentInformation(Common.Serialization.IDSSerialize stream)
        {
            MeasurementSignalList.Instance.Serialize(stream);
        }

        public void ReadExperimentInformation(Common.Serialization.IDSSerialize stream)
        {
            MeasurementSignalList.Instance.Deserialize(stream);
        }

        public void SaveProjectInformation(Common.Serialization.IDSSerialize stream)
        {
        }

        public void ReadProjectInformation(Common.Serialization.IDSSerialize stream)
        {
        }

        public void GetReportContentProviders(out DataTypes.IStrings displayNames, out DataTypes.IStrings settings)
        {
            displayNames = null;
            settings = null;
        }

        public string EditReportSettings(string displayName)
        {
            return null;
        }

        public void CreateReport(string displayName, IDSReportCollector reportStream)
        {
        }

        public void ProvideWizardPages(WizardType purpose, out DataTypes.IUnknowns ppgObjects, out DataTypes.ILongs priorities)
        {
            ppgObjects = null;
            priorities = null;
        }

        public void ProvideCommandsMultipleItems(DataTypes.IUnknowns items, out DataTypes.IStrings commands, out DataTypes.IStrings ids, out DataTypes.ILongs keys, out string Default)
        {
            commands = null;
            ids = null;
            keys = null;
            Default = null;
        }

        public void CommandMultipleItems(DataTypes.IUnknowns items, string commandId)
        {
        }

        #endregion FileAndExperimentHandling

        /// <summary>
        /// Disposes the cached instance, which detaches its sequence handlers, and clears the field
        /// so the next Instance read starts fresh. It does nothing when no instance exists.
        /// </summary>
        public static void Destroy()
        {
            if (instance != null)
            {
                instance.Dispose();
                instance = null;
            }
        }

        /// <summary>
        /// Kept so that Dispose can unsubscribe from the same sequence objects the constructor
        /// subscribed to.
        /// </summary>
        private readonly ICSCSequenceEventsCloseExperiment seqCloseExperiment;
        private readonly ICSCSequenceEventsLoadExperiment seqLoadExperiment;

        /// <summary>
        /// Detaches all eight handlers. If this is called directly rather than through Destroy, the
        /// static field still holds the disposed instance.
        /// </summary>
        public void Dispose()
        {
            this.seqCloseExperiment.CloseExperimentPreparation -= this.OnCloseExperimentPreparation;
            this.seqCloseExperiment.PrepareCloseCalculatedVariableDescription -= this.OnPrepareCloseCalculatedVariableDescription;
            this.seqCloseExperiment.PostCloseExperiment -= this.OnPostCloseExperiment;
            this.seqLoadExperiment.LoadExperimentPreparation -= this.OnLoadExperimentPreparation;
            this.seqLoadExperiment.LoadExperiment -= this.OnLoadExperiment;
            this.seqLoadExperiment.AddCalculatedVariableDescriptionRasterService -= this.OnAddCalculatedVariableDescriptionRasterService;
            this.seqLoadExperiment.DeserializeMeasuredCalculatedVariables -= this.OnDeserializeMeasuredCalculatedVariables;
            this.seqLoadExperiment.PostLoadExperiment -= this.OnPostLoadExperiment;
        }
    }
}
