#pragma warning restore CS1591
#pragma warning disable CA1305
#pragma warning disable CA1307
#pragma warning disable CA1310

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using torneTec.Common.DataTypes;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.RasterService;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.Common.VariableFramework.RasterService.Provider.AdditionalRasterProvider;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDesk.Windows.Dialogs.InputDialog;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;
using VariableDescriptionModel = torneTec.Common.VariableFramework.VariableDescriptionModel;

namespace torneTec.MeasurementConfiguration.Manager
{
    [SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling",
        Justification = "Accesses almost all elements of the configurations model. Implementation changed.")]
    internal abstract class RasterContainer : PropertyChangedBase, IRasterContainer
    {
        /// <summary>
        /// For these platform types AutoFillDisplayedRasters leaves DisplayedRasters empty.
        /// </summary>
        private static readonly PfmPlatformType[] HideRastersForPlatform =
        {
            PfmPlatformType.AutomotivePlatform,
        };

        /// <summary>
        /// Only these four acquisition types have a raster type. Indexing with any other value
        /// throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<AcquisitionType, RasterTypes> AcquisitionTypesMapping = new Dictionary<AcquisitionType, RasterTypes>()
        {
            { AcquisitionType.EventDriven, RasterTypes.EventDriven },
            { AcquisitionType.PolledDuration, RasterTypes.PolledDuration },
            { AcquisitionType.PolledSamples, RasterTypes.PolledSamples },
            { AcquisitionType.HardwarePolling, RasterTypes.HardwarePolling },
        };

        #region private fields

        /// <summary>
        /// Used to filter the rasters depending on the selected automotive platform.
        /// The filtering depends on the selected automotive platform when the <see cref="Platform"/> is an automotive one.
        /// </summary>
        private readonly Rasters rasters;

        private readonly Rasters hardwarePollingRasters;
        private readonly ObservableCollection<IRaster> displayedRasters;
        private string displayName;
        private IPlatform platform;
        private IRaster defaultRaster;
        private bool useDefaultRasterForParameters;
        private IAddRemoveRaster additionalRasterProvider;

        #endregion

        #region protected constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="RasterContainer"/> class.
        /// </summary>
        /// <param name="name">The value for the name property.</param>
        /// <param name="rasterService">This raster service is used to retrieve raster information of the current platform.</param>
        /// <param name="additionalRasterProvider">The additional raster service.</param>
        public RasterContainer(string name, IRasterService rasterService, IAddRemoveRaster additionalRasterProvider)
        {
            this.Name = name;
            this.RasterService = rasterService;
            this.additionalRasterProvider = additionalRasterProvider;
            this.rasters = new Rasters();
            this.hardwarePollingRasters = new Rasters();
            this.displayedRasters = new ObservableCollection<IRaster>();
#pragma warning disable CA2000 // Memory leak at Dispose() of base object, but Raster objects will never be disposed.
            // The singleton keeps a reference to this instance until Dispose unregisters it, so an
            // undisposed container stays reachable.
            MeasurementSignalList.Instance.GeneralProperties.RegisterPropertyChanged(this.OnGeneralPropertiesChanged);
#pragma warning restore CA2000
        }

        #endregion

        torneTec.Common.MeasurementConfiguration.IRasters IRasterContainer.Rasters => this.Rasters;

        torneTec.Common.MeasurementConfiguration.IRasters IRasterContainer.HardwarePollingRasters => this.HardwarePollingRasters;

        #region protected methods

        /// <summary>
        /// Method is used to check if this container accepts a variable to use it as point or result.
        /// </summary>
        /// <param name="variable">The variable that should be tested.</param>
        /// <returns>True if the variable can be used as point or result else false.</returns>
        public abstract bool AcceptsVariable(VariableDescriptionModel.IVariable variable);

        #endregion

        #region public properties

        /// <summary>
        /// Gets a boolean indicating whether the configuration is enabled or not.
        /// It's disabled if the model is being read from a variable range header.
        /// </summary>
        [Browsable(false)]
        public virtual bool ConfigurationEnabled => true;

        /// <summary>
        /// Marks the container and everything under it as modified.
        /// </summary>
        /// <remarks>
        /// This isn't just <see cref="SetModified"/>, because that's too expensive for mass operations (e.g. acquiring
        /// variables from variable browsers), and the Save operation doesn't need to parent containers (Platforms,
        /// MPPlatform) to be set modified: only the actual leaves where the modification happened.
        /// </remarks>
        public virtual void SetModified()
        {
        }

        /// <summary>
        /// Gets all Rasters of this container accessible for hardware polling.
        /// </summary>
        [Browsable(false)]
        public Rasters HardwarePollingRasters => this.hardwarePollingRasters;

        /// <summary>
        /// Gets a value indicating whether the platform's variables end with "_VO".
        /// </summary>
        [Browsable(false)]
        public virtual bool UseVO => true;

        /// <summary>
        /// Gets or sets the name of the container.
        /// This name will be internally used to identify the container within the configuration.
        /// </summary>
        [Browsable(false)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name that is used for displaying platforms or mp platform within the user interface.
        /// These names will be used within the signal list to categorize the signals.
        /// </summary>
        [Browsable(false)]
        public string DisplayName
        {
            get => this.displayName;
            set
            {
                // Equal values neither raise a change nor mark the container modified.
                if (this.displayName != value)
                {
                    this.displayName = value;
                    this.RaisePropertyChangedCaller();
                    this.SetModified();
                }
            }
        }

        /// <summary>
        /// Gets the platform that is associated with this container.
        /// </summary>
        [Browsable(false)]
        public IPlatform Platform
        {
            get => this.platform;
            protected set => this.platform = value;
        }

        /// <summary>
        /// Gets or sets the default raster for the current platform or set of platforms.
        /// </summary>
        [Browsable(false)]
        public virtual IRaster DefaultRaster
        {
            get => this.defaultRaster;
            set
            {
                // The field is set before notifying so IsDefaultRaster reads the new value. Every
                // raster and group is notified because the previous default is not tracked, and
                // assigning the same value notifies again.
                this.defaultRaster = value;
                foreach (Raster raster in this.Rasters.OfType<Raster>())
                {
                    raster.RaisePropertyChanged(nameof(Raster.IsDefaultRaster));
                }

                foreach (RasterGroup group in this.Rasters.OfType<RasterGroup>())
                {
                    group.RaisePropertyChanged(nameof(RasterGroup.IsDefaultRaster));
                }
            }
        }

        /// <summary>
        /// Gets the rasters being shown by default.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<IRaster> DisplayedRasters => this.displayedRasters;

        /// <summary>
        /// A new container starts with the filtered view.
        /// </summary>
        private bool filteredRastersView = true;

        /// <summary>
        /// Gets or sets the value indicating whether current platform is represented as a filtered list of rasters or full list.
        /// </summary>
        [Browsable(false)]
        public bool FilteredRastersView
        {
            get => this.filteredRastersView;
            set
            {
                if (this.filteredRastersView != value)
                {
                    this.filteredRastersView = value;
                    this.RaisePropertyChangedCaller();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the default raster should be used for creating new signals.
        /// For automation and safety, this property never gets persisted.
        /// </summary>
        [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_PLATFORM_USEDEFAULTRASTERFORPARAMS", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_PLATFORM_USEDEFAULTRASTERFORPARAMS", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_PLATFORM", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
        [HelpID(343932998)]
        public bool UseDefaultRasterForParameters
        {
            get => this.useDefaultRasterForParameters;
            set
            {
                if (this.useDefaultRasterForParameters != value)
                {
                    // The flag goes to child platforms before this container raises its own
                    // change. Every child must be a Platform, or the loop cast throws.
                    if (this.Platform is MpPlatform mpPlatform)
                    {
                        // If we are on an MpPlatform we propagate the flag information to the individual platforms
                        foreach (Platform plt in mpPlatform.Platforms)
                        {
                            plt.UseDefaultRasterForParameters = value;
                        }
                    }

                    this.useDefaultRasterForParameters = value;
                    this.RaisePropertyChangedCaller();
                }
            }
        }

        /// <summary>
        /// Gets all Rasters of this container.
        /// </summary>
        [Browsable(false)]
        public Rasters Rasters => this.rasters;

        [Browsable(false)]
        internal ObservableCollection<IRaster> DisplayedRastersCollection => this.displayedRasters;

        [Browsable(false)]
        public IRasterService RasterService { get; }

        #endregion

        /// <summary>
        /// Method is used to check if this container accepts a variable to use it as point or result.
        /// </summary>
        /// <param name="variableIdentifier">The variable that should be tested.</param>
        /// <returns>True if the variable can be used as point or result else false.</returns>
        public bool AcceptsVariable(VariableIdentifier variableIdentifier)
        {
            // An identifier that cannot be resolved yields false without reaching the abstract
            // overload.
            return ServiceAccess.GetService<IVariablesManagement>().IdentifierConverter.TryResolve(ref variableIdentifier, out VariableDescriptionModel.IVariable resolvedVariable)
                   && this.AcceptsVariable(resolvedVariable);
        }

        /// <summary>
        /// Automatically filters current raster list to display only those rasters that cover previously selected
        /// signals.
        /// </summary>
        public virtual void AutoFillDisplayedRasters()
        {
            // Clearing first makes a repeated call replace the list instead of appending to it.
            this.DisplayedRastersCollection.Clear();

            // For Automotive platform, the filtering is defined based on AutomotivePlatform.ValidRasterFilter, already applied to Rasters.
            // The rule applied above may result in an empty list of Rasters. Thus we don't perform AutoFill.
            if (!HideRastersForPlatform.Contains(((Platform)this.Platform).PlatformObject.ProvidedPlatformType))
            {
                int maxCount = MeasurementSignalList.Instance.GeneralProperties.MaximumNumberOfDisplayedRasters;
                // Rasters are taken in collection order: with a limit of 5 and 8 rasters, the
                // first 5 are shown. A limit of zero or less shows none.
                foreach (IRaster raster in this.Rasters.AsEnumerable<IRasterInternal>().Take(maxCount))
                {
                    this.DisplayedRastersCollection.Add(raster);
                }
            }
        }

        private void OnGeneralPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the display limit is handled. Lowering it trims from the end, so the earliest
            // entries stay; raising it does not add rasters back.
            if (e.PropertyName == nameof(MeasurementConfigurationProperties.MaximumNumberOfDisplayedRasters))
            {
                int newMaxCount = MeasurementSignalList.Instance.GeneralProperties.MaximumNumberOfDisplayedRasters;
                while (this.displayedRasters.Count > newMaxCount)
                {
                    this.displayedRasters.RemoveAt(this.displayedRasters.Count - 1);
                }
            }
        }

        /// <summary>
        /// Makes the current DefaultRaster the default raster again, after removing redundancies.
        /// </summary>
        public void EnsureDefaultRaster()
        {
            IEnumerable<IRasterInternal> rasters = this.rasters;
            // A default still in Rasters is kept. Otherwise the raster named like the global
            // default is chosen, or null if none matches. Without a global default, the stale
            // value is kept.
            if (!rasters.Contains(this.DefaultRaster))
            {
                var globalDefault = this.RasterService.GlobalDefault;
                if (globalDefault.HasValue)
                {
                    this.DefaultRaster = rasters.FirstOrDefault(r => r.Name == globalDefault.Result.Name);
                }
            }
        }

        /// <summary>
        /// Get a unique name for a new additional raster.
        /// </summary>
        /// <param name="platformName">Desired name for the additional raster. If zero length, the original raster is used: e.g. RD.</param>
        /// <param name="raster">Ther raster that will be extended with an additional raster. E.g., RD.</param>
        /// <returns>A unique name allowed for the additional raster. If the desired name is set and if the raster list does not contain this name, this name is returned as is. E.g. RD Additional.</returns>
        public string CreateUniqueAdditionalRasterName(string platformName, IRaster raster)
        {
            // A null name throws here. An empty name becomes the raster's name plus " Additional".
            // A taken name is replaced by the raster's name, not the desired one, plus a counter:
            // for raster RD with "Fast" and "RD Additional 1" both taken, the result is "RD
            // Additional 2".
            if (platformName.Length == 0)
            {
                platformName = raster.Name + " Additional";
            }

            // make sure we do not use the same name two times!
            int value = 1;
            // Uniqueness is checked only against Rasters, not HardwarePollingRasters.
            while (this.Rasters.Contains(platformName))
            {
                platformName = raster.Name + " Additional " + value.ToString(CultureInfo.InvariantCulture);
                value++;
            }

            return platformName;
        }

        /// <summary>
        /// Adds an additional raster without creating triggers.
        /// </summary>
        /// <param name="rasterName">Name of the additional raster.</param>
        /// <param name="baseRaster">The base raster.</param>
        /// <returns>The <see cref="IAdditionalRaster"/>.</returns>
        public AdditionalTriggeredRaster AddAdditionalRasterWithoutTriggers(string rasterName, ITriggeredRaster baseRaster)
        {
            // The name is made unique before the base is unwrapped, so an empty name passed with
            // additional raster "RD Additional" yields "RD Additional Additional".
            rasterName = this.CreateUniqueAdditionalRasterName(rasterName, baseRaster);

            // Only one level is unwrapped, so a new raster is built on the original of an
            // additional raster rather than chained onto it.
            if (baseRaster is IAdditionalRaster)
            {
                baseRaster = ((IAdditionalRaster)baseRaster).OriginalRaster as ITriggeredRaster;
            }

            AdditionalTriggeredRaster newAdditionalRaster = new AdditionalTriggeredRaster(rasterName, baseRaster as TriggeredRaster);

            // This only adds the raster to Rasters. Triggers, display, the available-raster
            // refresh and the modified flags are left to the caller.
            this.Rasters.Add(newAdditionalRaster);
            return newAdditionalRaster;
        }

        /// <summary>
        /// Register an AdditionalRaster into the central RasterService.
        /// The AdditionalRaster is derived from the already existing RasterGroup named nameOriginal.
        /// The new Raster has the name nameAdditional.
        /// </summary>
        /// <param name="nameAdditional">Name of the new AdditionalRaster.</param>
        /// <param name="nameOriginal">Name of the RasterGroup.</param>
        protected void RegisterAdditionalRaster(string nameAdditional, string nameOriginal)
        {
            torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup group = this.RasterService.GetRasterGroup(nameOriginal).Result;
            // A missing original group registers nothing and reports no error.
            if (group != null)
            {
                AdditionalRasterGroup additionalRasterGroup = new AdditionalRasterGroup(nameAdditional, group);
                this.additionalRasterProvider.AddAdditionalRasterGroup(additionalRasterGroup);
            }
        }

        /// <summary>
        /// Unregister the AdditionalRaster from the central RasterService.
        /// _Call_ this method, if you delete the AdditionalRaster from the set of rasters.
        /// </summary>
        /// <param name="name">The name of the AdditionalRaster.</param>
        public void UnregisterAdditionalRaster(string name)
        {
            // A null RasterService, or a group that is not an additional group, leaves nothing to
            // unregister.
            if (this.RasterService?.GetRasterGroup(name).Result is IAdditionalRasterGroup groupToUnregister)
            {
                this.additionalRasterProvider.RemoveAdditionalRasterGroup(groupToUnregister);
            }
        }

        /// <summary>
        /// Adds an <see cref="IAdditionalRaster" />.
        /// </summary>
        /// <param name="rasterName">Name of the additional raster.</param>
        /// <param name="baseRaster">The base raster.</param>
        /// <returns>The <see cref="IAdditionalRaster"/> that is created.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Argument validation is done by already called members")]
        public virtual IAdditionalRaster AddAdditionalRasterInternal(string rasterName, ITriggeredRaster baseRaster)
        {
            // The order matters. The raster is named, added to Rasters and given triggers before
            // it is displayed and before the signal manager refreshes, so that refresh already
            // sees it.
            AdditionalTriggeredRaster newAdditionalRaster = this.AddAdditionalRasterWithoutTriggers(rasterName, baseRaster);

            this.CreateDefaultTriggersForRaster(newAdditionalRaster);

            int maximumCount = MeasurementSignalList.Instance.GeneralProperties.MaximumNumberOfDisplayedRasters;
            // Past the display limit the raster is only in Rasters, not in DisplayedRasters.
            if (this.DisplayedRasters.Count() < maximumCount)
            {
                this.DisplayedRastersCollection.Add(newAdditionalRaster);
            }

            MeasurementSignalList.Instance.SignalManager.UpdateAvailableRasters();

            ProjectExperiment.Instance.SetExperimentModified();
            this.SetModified();

            return newAdditionalRaster;
        }

        /// <summary>
        /// Adds an <see cref="IAdditionalRaster"/>.
        /// </summary>
        /// <param name="rasterName">Name of the additional raster.</param>
        /// <param name="baseRaster">The base raster.</param>
        /// <returns>The <see cref="IAdditionalRaster"/> that is created.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Argument validation is done by already called members")]
        public IAdditionalRaster AddAdditionalRaster(string rasterName, ITriggeredRaster baseRaster)
        {
            IAdditionalRaster additionalRaster = null;
            // The suggestion is made unique against Rasters. The dialog also rejects names of
            // hardware polling rasters, and the trimmed input goes through the unique-name step
            // again.
            rasterName = this.CreateUniqueAdditionalRasterName(rasterName, baseRaster);
            List<string> rasterNames = this.Rasters.OfType<IRaster>().Concat(this.HardwarePollingRasters).Select(raster => raster.Name).ToList();

            UniqueNameValidationProvider uniqueNameValidationProvider = new UniqueNameValidationProvider(rasterNames, Resources.stringAddAdditionalRasterProvideNewName, Resources.stringAddAdditionalRasterNameAlreadyExists);
            InputDialogViewModel viewModel = new InputDialogViewModel(Resources.stringAddAdditionalRasterRenameDialogCaption, Resources.stringAddAdditionalRasterRenameDialogDescription, rasterName, uniqueNameValidationProvider);
            Window window = new InputDialogView(viewModel);

            // The owner keeps the modal dialog above the main window. Application.Current must
            // exist.
            window.Owner = Application.Current.MainWindow;

            // ShowDialog returns a nullable bool, and both false and null count as cancel, so null
            // is returned and nothing is added.
            if (window.ShowDialog() is true)
            {
                additionalRaster = this.AddAdditionalRasterInternal(viewModel.Value.Trim(), baseRaster);
            }

            return additionalRaster;
        }

        /// <summary>
        /// Performs a default trigger initialization for a raster. The start trigger is set to the existing platform trigger.
        /// For triggered rasters, a new duration trigger is created if needed. A sample count trigger is automatically used.
        /// If configuring is called as platform import, the method does nothing.
        /// </summary>
        /// <param name="raster">The raster the triggers should be created and applied to.</param>
        public void CreateDefaultTriggersForRaster(ITriggeredRaster raster)
        {
            Platform platform = this.platform as Platform;
            // During platform configuration by the serializer, and for containers whose platform
            // is not a Platform, existing triggers are left untouched.
            if (!MeasurementSignalList.Instance.Serializer.ConfiguringPlatform && platform != null)
            {
                raster.StartTrigger = platform.Triggers.AddUniquePlatformTrigger();

                // Sample-count rasters stop on a sample count trigger. All other types stop on a
                // duration trigger created for this raster.
                if (raster.Type == RasterTypes.PeriodicSampleCount)
                {
                    raster.StopTrigger = ((SampleCountTriggers)MeasurementSignalList.Instance.SampleCountTriggers).AddUniqueSampleCountTrigger();
                }
                else
                {
                    raster.StopTrigger = ((DurationTriggers)MeasurementSignalList.Instance.DurationTriggers).AddUniqueDurationTrigger(raster);
                }
            }
        }

        /// <summary>
        /// Releases all memory used by this instance.
        /// </summary>
        /// <remarks>
        /// The instance is no longer usable after this method is called.
        /// </remarks>
        public virtual void Dispose()
        {
            // Unregistering first stops limit changes from reaching a container that is being torn
            // down.
            MeasurementSignalList.Instance.GeneralProperties.UnregisterPropertyChanged(this.OnGeneralPropertiesChanged);

            // Unregister the event handler that all triggers have to traffic lights
            foreach (ITriggeredRaster triggeredRaster in this.Rasters.OfType<ITriggeredRaster>())
            {
                // Triggers are cleared while the rasters are still in the collection, before Clear
                // drops the only enumeration of them.
                triggeredRaster.StartTrigger = null;
                triggeredRaster.StopTrigger = null;
            }

            // Both collections are cleared and disposed, so the container cannot be used
            // afterwards.
            this.rasters.Clear();
            this.rasters.Dispose();
            this.hardwarePollingRasters.Clear();
            this.hardwarePollingRasters.Dispose();
        }
    }
}
