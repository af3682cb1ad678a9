/*
 * MpPlatform is a platform made of sub-platforms. It forwards raster, capability and polling
 * changes to each sub-platform, and keeps group rasters on itself that gather same-named rasters
 * from the sub-platforms. Adding a sub-platform attaches it, then builds its rasters from the
 * raster service's groups and files each one into a matching group here. Within a triggered group,
 * every member ends up with the group's start and stop triggers. Removal clears each
 * sub-platform's loggers and rasters before the sub-platform is removed and disposed.
 */
using torneTec.Common.DataTypes;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.QueryContainers;
using torneTec.ControlDesk.DataLogging;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.DataLogging;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Manager {
    internal class MpPlatform : Platform {
        /// <summary>
        /// Sub-platforms owned by this platform; each is disposed when removed through
        /// RemoveSubPlatform or when this platform is disposed.
        /// </summary>
        private readonly ObservableCollection<Platform> platforms;

        #region Constructur
        public MpPlatform(string name, Platforms parent, RasterCapabilities rasterCapabilities, torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterService rasterService, torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IAddRemoveRaster additionalRasterProvider) : base(name, parent, rasterCapabilities, rasterService, additionalRasterProvider) {
            this.platforms = new ObservableCollection<Platform>();
        }
        #endregion

        [BrowsableAttribute(false)]
        public override IRaster DefaultRaster {
            // For a group value, each sub-platform gets the member raster whose Platform is that
            // sub-platform, or null if the group has none for it. A non-group value leaves the
            // sub-platform defaults unchanged.
            set {
                if (value is IRasterGroup group) {
                    foreach (Platform subPlatform in this.platforms) {
                        subPlatform.DefaultRaster = group.Rasters.FirstOrDefault(r => r.Platform == subPlatform);
                    }
                }
                base.DefaultRaster = value;
            }
        }
        [BrowsableAttribute(false)]
        public ObservableCollection<Platform> Platforms => this.platforms;
        

        #region MpPlatformInternals
        /// <summary>
        /// Flattened from the sub-platforms in collection order; duplicates are kept and this
        /// platform adds no ids of its own.
        /// </summary>
        [BrowsableAttribute(false)]
        internal override IEnumerable<string> PlatformIds => this.Platforms.SelectMany(p => p.PlatformIds);
        #endregion

        #region MpPlatformMethods
        public Platform AddSubPlatform(string subPlatformName, torneTec.Common.BasicVarDesc.IVDVariableDescription varDesc) {
            // The sub-platform has a null parent and a null additional raster provider, but shares
            // this platform's capabilities and raster service.
            var newSubPlatform = new Platform(subPlatformName, null, RasterCapabilities, RasterService, null);
            // Only the file name of the item at index 0 is stored, without its directory.
            var varDescFileName = Path.GetFileName(varDesc.RelatedFiles.Item(0).FilePathName);
            newSubPlatform.VariableDescriptionFileName = varDescFileName;
            newSubPlatform.ParentPlatform = this;
            newSubPlatform.Triggers = this.Triggers;

            // The sub-platform is added before its rasters exist, so collection listeners see it
            // while it is still empty.
            this.Platforms.Add(newSubPlatform);

            var platformObject = Common.Types.Utilities.ServiceAccess.GetService<InterfaceDefinitions.PlatformManagement.IExperimentPlatformAccess>().GetPlatform(newSubPlatform.Name);

            // If the lookup by name finds nothing, PlatformObject keeps its constructed value.
            if (platformObject != null) {
                newSubPlatform.PlatformObject = platformObject;
            }

            AddSubPlatformRasters(newSubPlatform, varDesc);

            return newSubPlatform;
        }
        public override void Remove() {
            // ToList takes a snapshot, because RemoveSubPlatform removes items from Platforms and
            // changing a collection while enumerating it throws.
            foreach (var subPlatform in this.Platforms.ToList()) {
                // The order is loggers first, then rasters, then removal and disposal of the
                // sub-platform.
                MeasurementSignalList.Instance.SignalManager.RemoveDataLoggers(subPlatform);
                this.RemoveAllSubPlatformRasters(subPlatform);
                this.RemoveSubPlatform(subPlatform);
            }
            base.Remove();
        }
        #endregion

        #region PlatformInternals
        protected override void RemoveAllRasters() {
            this.RemoveTriggers();

            // Sub-platform rasters are cleared first, so no group member remains listed on a
            // sub-platform.
            foreach (var subPlatform in this.Platforms) {
                subPlatform.HardwarePollingRasters.Clear();
                subPlatform.Rasters.Clear();
            }


            // The loop runs backwards so that Remove does not shift indices not yet visited. The
            // member collection is read before the group is removed, then emptied; the null check
            // skips groups whose Rasters is not a RastersCollection.
            for (var i = this.Rasters.Count - 1; i >= 0; i--) {
                if (this.Rasters[i] is RasterGroup rg) {
                    var triggeredRasterCollection = rg.Rasters as RastersCollection;

                    this.Rasters.Remove(rg);
                    triggeredRasterCollection?.RemoveAll();
                }
            }
            // This catches entries that are not RasterGroup instances.
            this.Rasters.Clear();
            this.HardwarePollingRasters.Clear();
        }
        public void RemoveAllSubPlatformRasters(Platform subPlatform) {
            subPlatform.HardwarePollingRasters.Clear();
            subPlatform.Rasters.Clear();
        }
        public void RemoveSubPlatform(Platform subPlatform) {
            this.Platforms.Remove(subPlatform);
            subPlatform.Dispose();
        }
        public override bool SetRasterCapabilities(RasterCapabilities capabilities) {
            // Only the base result is returned; results from the sub-platforms are ignored.
            var result = base.SetRasterCapabilities(capabilities);
            foreach (var subPlatform in this.Platforms) {
                subPlatform.SetRasterCapabilities(capabilities);
            }
            return result;
        }
        /// <summary>
        /// The logger name is a new GUID string and it starts with no members.
        /// </summary>
        public override IDataLogger AddDataLogger() => AddDataLogger(Guid.NewGuid().ToString() ,new Dictionary<string, string>());
        public IDataLogger AddDataLogger(string name, Dictionary<string, string> members) {
            // The logger receives the returned service and provider pair, not this platform's own
            // RasterService.
            var (rasterServiceCopy, addRasterProviderCopy)=this.RasterService.WithReplacedAdditionalRasterProvider();

            var newLogger = new MpDataLogger(this, name, members, rasterServiceCopy, addRasterProviderCopy);
            // The display name is generated before the logger joins DataLoggers.
            newLogger.GenerateDisplayName();
            DataLoggers.Add(newLogger);
            return newLogger;
        }
        public override void Dispose() {
            foreach (var subPlatform in this.platforms) {
                subPlatform.Dispose();
            }
            this.platforms.Clear();
            base.Dispose();
        }
        public override IRaster? InsertHardwarePollingRaster(string rasterName) {
            var raster = base.InsertHardwarePollingRaster(rasterName);
            // Sub-platforms get the raster only when the base insert succeeded; their return
            // values are ignored.
            if (raster != null) {

                foreach (var platform in this.platforms) {
                    platform.InsertHardwarePollingRaster(rasterName);
                }

            }
            return raster;
        }
        private void AddSubPlatformRasters(Platform platform, torneTec.Common.BasicVarDesc.IVDVariableDescription varDesc) {
            var varDescName = varDesc.Information.Name;
            // Raster groups are sorted with RasterGroupComparer, flattened, and filtered to
            // rasters whose Part name equals the variable description's name.
            var rasterShown = RasterService.Groups.Result.OrderBy(group => group, new RasterGroupComparer()).SelectMany(group => group.Rasters)
                .Where(raster => raster.Part.Name == varDescName);
            foreach (var raster in rasterShown) {
                var rasterTypes = RasterContainer.AcquisitionTypesMapping[raster.AcquisitionType];
                // Only polled types inherit this platform's capabilities; every other type starts
                // with None.
                var defaultCapabilities = RasterCapabilities.None;
                if (rasterTypes == RasterTypes.PolledSamples || rasterTypes == RasterTypes.PolledDuration) {
                    defaultCapabilities = this.RasterCapabilities;
                }

                var rasterName = raster.Name;
                // A missing cycle time becomes -1.
                var rasterCycleTime = raster.CycleTime?? -1;
                IRaster? newRaster = null;
                switch (rasterTypes) {
                    case RasterTypes.HardwarePolling:
                        // Hardware polling rasters are created only when PlatformObject implements
                        // IPlatformCalibration; otherwise newRaster stays null.
                        if (this.PlatformObject is InterfaceDefinitions.PlatformManagement.IPlatformCalibration) {
                            newRaster = platform.AddRaster(rasterName, rasterCycleTime, defaultCapabilities, rasterTypes);
                            AddRasterToRasterGroup(newRaster);
                        }
                        break;
                    case RasterTypes.EventDriven:
                        newRaster = platform.AddRaster(rasterName, rasterCycleTime, defaultCapabilities, rasterTypes);
                        AddRasterToRasterGroup(newRaster);
                        break;
                    case RasterTypes.PolledSamples:
                    case RasterTypes.PolledDuration:
                        // With None capabilities a polled raster is added as a plain raster.
                        // Otherwise it is created as a triggered raster, and its stored settings
                        // are deserialized under this platform's name.
                        if (defaultCapabilities == RasterCapabilities.None) {
                            newRaster = platform.AddRaster(rasterName, rasterCycleTime, defaultCapabilities, rasterTypes);
                            AddRasterToRasterGroup(newRaster);
                        }
                        else {
                            newRaster = platform.Rasters.AddTriggeredRaster(rasterName, platform, rasterTypes, rasterCycleTime);
                            var triggeredRaster = (TriggeredRaster)newRaster;
                            MeasurementSignalList.Instance.Serializer.DeserializeTriggeredRaster(this.Name, triggeredRaster);
                            AddRasterToRasterGroup(newRaster);
                        }
                        break;
                }

                // This runs for every raster, including types that created nothing, in which case
                // null is passed.
                MeasurementSignalList.Instance.Serializer.DeserializeRaster(this.Name, newRaster as IRasterInternal);
            }
        }
        private void AddRasterToRasterGroup(IRaster raster) {
            // Triggered rasters are grouped by name in a TriggeredRasterGroup inside Rasters,
            // whatever their type.
            if(raster is ITriggeredRaster triggeredRaster) {

                var rasterGroup = this.Rasters.OfType<TriggeredRasterGroup>()
                                   .FirstOrDefault(group => group.Name == raster.Name);
                if (rasterGroup == null) {
                    rasterGroup = new TriggeredRasterGroup(this);
                    rasterGroup.Add(raster);
                    this.Rasters.Add(rasterGroup);

                    // Triggers are created only when missing. The start trigger is a unique
                    // platform trigger; the stop trigger depends on the type, and other types keep
                    // a null stop trigger.
                    if (triggeredRaster.StartTrigger == null) {
                        triggeredRaster.StartTrigger= this.Triggers.AddUniquePlatformTrigger();
                    }
                    if (triggeredRaster.StopTrigger == null) {
                        if (triggeredRaster.Type == RasterTypes.PolledDuration) {
                            triggeredRaster.StopTrigger=((DurationTriggers)MeasurementSignalList.Instance.DurationTriggers).AddUniqueDurationTrigger(raster);
                        }

                        if (triggeredRaster.Type == RasterTypes.PolledSamples) {
                            triggeredRaster.StopTrigger=((SampleCountTriggers)MeasurementSignalList.Instance.SampleCountTriggers).AddUniqueSampleCountTrigger();
                        }
                    }
                    // The new group takes its triggers from its first raster.
                    rasterGroup.StartTrigger = triggeredRaster.StartTrigger;
                    rasterGroup.StopTrigger = triggeredRaster.StopTrigger;
                }
                else {
                    // Later rasters are overwritten with the group's triggers, so same-named
                    // rasters across sub-platforms start and stop together.
                    triggeredRaster.StartTrigger = rasterGroup.StartTrigger;
                    triggeredRaster.StopTrigger = rasterGroup.StopTrigger;
                    rasterGroup.Add(raster);
                }
                return;
            }

            // Hardware polling rasters are grouped in HardwarePollingRasters and all others in
            // Rasters, matched by name.
            var rasters = raster.Type == RasterTypes.HardwarePolling ? this.HardwarePollingRasters : this.Rasters;
            var targetGroup = rasters.OfType<RasterGroup>()
                               .FirstOrDefault(group => group.Name == raster.Name);

            if (targetGroup == null) {
                targetGroup = new RasterGroup(this);
                targetGroup.Add(raster);
                rasters.Add(targetGroup);
                return;
            }
            targetGroup.Add(raster);


        }
        public override DragDropEffects OnDragEnter(object sender, object args) {
            this.Effect = DragDropEffects.None;
            // Effect is None while the lambda compares against it. Any sub-platform that returns
            // something other than None turns the result into Move; for example, answers of None
            // and Copy give Move.
            if (this.platforms.Any(p =>!(p.OnDragEnter(sender, args) == this.Effect))){
                this.Effect=DragDropEffects.Move;
            }
            return this.Effect;
        }

        public override IAdditionalRaster AddAdditionalRasterInternal(string name, ITriggeredRaster baseRaster) {
            // The unique name is made from the raster as passed, before it is unwrapped.
            name = this.CreateUniqueAdditionalRasterName(name, baseRaster);

            // An additional raster is replaced by its original, so the new group is always built
            // on the original triggered raster.
            if(baseRaster is IAdditionalRaster) {
                baseRaster =((IAdditionalRaster)baseRaster).OriginalRaster as ITriggeredRaster;
            }
            RegisterAdditionalRaster(name, baseRaster.Name);

            var newGroup = new AdditionalTriggeredRasterGroup(this, baseRaster);
            // Each triggered member gets an additional raster in its own container without
            // triggers; default triggers are then created once for the whole group.
            foreach(var raster in (baseRaster as IRasterGroup).Rasters.OfType<ITriggeredRasterInternal>()) {
                var newRaster = (raster.RasterContainer as RasterContainer).AddAdditionalRasterWithoutTriggers(name, raster);

                newGroup.Add(newRaster);
            }
            CreateDefaultTriggersForRaster(newGroup);
            this.Rasters.Add(newGroup);

            var maximumRasters = MeasurementSignalList.Instance.GeneralProperties.MaximumNumberOfDisplayedRasters;
            // With a maximum of 4 and 4 rasters already displayed, the group is kept in Rasters
            // but not displayed.
            if (this.DisplayedRasters.Count()< maximumRasters) {
                this.DisplayedRastersCollection.Add(newGroup);
            }

            // Available rasters are refreshed before the experiment and this platform are marked
            // modified.
            MeasurementSignalList.Instance.SignalManager.UpdateAvailableRasters();

            ProjectExperiment.Instance.SetExperimentModified();
            this.SetModified();

            return newGroup;
        }
        public void UpdateToolTips() {
            // Each raster is cast to PropertyChangedBase and raises a ToolTip change.
            foreach (var raster in this.Rasters) {
                ((PropertyChangedBase)raster).RaisePropertyChanged("ToolTip");
            }
        }
        #endregion
    }
}
