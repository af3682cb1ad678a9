namespace torneTec.MeasurementConfiguration.Manager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Windows.Forms;

    using torneTec.Common.MeasurementConfiguration;
    using torneTec.Common.Types.Utilities;
    using torneTec.Common.Visualization;
    using torneTec.InterfaceDefinitions.PlatformManagement;
    using torneTec.MeasurementConfiguration.Helpers;
    using torneTec.MeasurementConfiguration.Manager.ContextMenus;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

    /// <summary>
    /// Defines a torneTec MicroPC platform configuration object for the measurement.
    /// </summary>
    internal class MPPlatform : Platform, IContextMenuProvider, IMPPlatformConfig
    {
        #region Class Members

        /// <summary>
        /// List of subplatforms for this MPPlatform.
        /// </summary>
        private ObservableCollection<Platform> platforms;

        /// <summary>
        /// List of raster information for this MPPlatform.
        /// </summary>
        private Collection<RasterInfo> rasterInfos;

        #endregion

        #region Class Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MPPlatform" /> class.
        /// </summary>
        /// <param name="name">Platform name</param>
        /// <param name="parent">Setup container for measuring file</param>
        /// <param name="rasterCapabilities">Type of rasters, which can be used on this platform.</param>
        public MPPlatform(string name, Platforms parent, RasterCapabilities rasterCapabilities)
            : base(name, parent, rasterCapabilities)
        {
            // Both lists start empty. Subplatforms are added through AddSubPlatform, and raster
            // records through AddRaster.
            this.platforms = new ObservableCollection<Platform>();
            this.rasterInfos = new Collection<RasterInfo>();
        }

        #endregion

        #region Class Properties
        /// <summary>
        /// Gets or sets the base raster (default raster) on this platform.
        /// </summary>
        [Browsable(false)]
        public override torneTec.Common.MeasurementConfiguration.IRaster DefaultRaster
        {
            set
            {
                // A group value gives each subplatform the member raster that belongs to it. A
                // subplatform with no member in the group gets null. This is done before the base
                // value is stored.
                RasterGroup rasterGroup = value as RasterGroup;
                if (rasterGroup != null)
                {
                    foreach (Platform subPlatform in this.platforms)
                    {
                        Platform parentPlatform = subPlatform;
                        IRasters rasters = rasterGroup.Rasters;
                        parentPlatform.DefaultRaster = rasters.FirstOrDefault(r => r.Platform == subPlatform);
                    }
                }

                base.DefaultRaster = value;
            }
        }

        /// <summary>
        /// Gets list of subplatforms for this MPPlatform.
        /// </summary>
        [Browsable(false)]
        public ObservableCollection<Platform> Platforms
        {
            // This returns the live collection. Adding to it directly skips the trigger, platform
            // object and raster setup done by AddSubPlatform.
            get
            {
                return this.platforms;
            }
        }

        /// <summary>
        /// Gets list of raster information for this MPPlatform.
        /// </summary>
        [Browsable(false)]
        public Collection<RasterInfo> RasterInfos
        {
            get
            {
                return this.rasterInfos;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds a subplatform to some list.
        /// </summary>
        /// <param name="subPlatformName">Name of the subplatform</param>
        public void AddSubPlatform(string subPlatformName)
        {
            // The subplatform has no Platforms parent; it is tied to this platform only through
            // ParentPlatform.
            Platform subPlatform = new Platform(subPlatformName, null, this.RasterCapabilities);
            subPlatform.ParentPlatform = this;
            // The subplatform shares this platform's Triggers instance rather than getting its
            // own, so triggers added through either one are visible to both.
            subPlatform.Triggers = this.Triggers;
            this.Platforms.Add(subPlatform);

            // PlatformObject is only assigned when the experiment knows a platform of this name;
            // otherwise the subplatform keeps its default.
            IExperimentPlatformAccess platformAccess = ServiceAccess.GetService<IExperimentPlatformAccess>();
            IPlatformObject platformObject = platformAccess.GetPlatform(subPlatform.Name);

            if (platformObject != null)
            {
                subPlatform.PlatformObject = platformObject;
            }

            // Rasters are replayed last, once the subplatform is in Platforms and has its
            // PlatformObject.
            this.AddSubPlatformRasters(subPlatform);
        }

        /// <summary>
        /// Adds a raster to this platform.
        /// </summary>
        /// <param name="rasterName">Name of new raster</param>
        /// <param name="samplingPeriod">Sampling period</param>
        /// <param name="capabilities">Capabilities of raster</param>
        /// <param name="type">Type of the raster</param>
        /// <returns>Newly created raster</returns>
        public override torneTec.Common.MeasurementConfiguration.IRaster AddRaster(string rasterName, double samplingPeriod, RasterCapabilities capabilities, torneTec.Common.DataTypes.RasterTypes type)
        {
            // Every call is recorded, whatever the type, so that subplatforms added later through
            // AddSubPlatform receive this raster. Subplatforms already in Platforms are not given
            // it here.
            this.rasterInfos.Add(new RasterInfo(rasterName, samplingPeriod, capabilities, type));

            Raster newRaster = null;

            // Only a polling raster is created on this platform itself, and only when its
            // PlatformObject implements IPlatformCalibration. In every other case the method
            // returns null.
            switch (type)
            {
                case torneTec.Common.DataTypes.RasterTypes.Polling:
                    IPlatformCalibration platformCalibration = this.PlatformObject as IPlatformCalibration;

                    if (platformCalibration != null)
                    {
                        newRaster = this.HardwarePollingRasters.AddRaster(rasterName, this, type, samplingPeriod);
                    }

                    break;
                default:
                    // nothing to do
                    break;
            }

            return newRaster;
        }

        /// <summary>
        /// Removes this platform from its parent.
        /// </summary>
        public override void Remove()
        {
            this.Parent.Remove(this);
        }

        /// <summary>
        /// Removes all rasters including the rasters of the subplatforms.
        /// </summary>
        public override void RemoveAllRasters()
        {
            foreach (Platform subPlatform in this.Platforms)
            {
                // Calculated rasters are unregistered from the calculated variables platform
                // before the lists that hold them are cleared.
                foreach (Raster raster in subPlatform.CalculatedRasters)
                {
                    this.Parent.CalculatedVariablesPlatform.RemoveCalculatedRaster(raster);
                }

                subPlatform.CalculatedRasters.Clear();
                subPlatform.HardwarePollingRasters.Clear();
                subPlatform.Rasters.Clear();
            }
            // The loop runs backwards because entries are removed while indexing. Each entry is
            // treated as a RasterGroup, and it is removed before its member rasters are.
            for (int rasterIndex = this.Rasters.Count - 1; rasterIndex >= 0; rasterIndex--)
            {
                RasterGroup rasterToRemove = this.Rasters[rasterIndex] as RasterGroup;
                RastersCollection rasters = rasterToRemove.Rasters as RastersCollection;
                this.Rasters.Remove(rasterToRemove);
                rasters.RemoveAll();
            }
            // rasterInfos is left intact, so subplatforms added afterwards still receive the
            // recorded rasters.
            this.Rasters.Clear();
            
            this.HardwarePollingRasters.Clear();
            this.CalculatedRasters.Clear();
        }

        /// <summary>
        /// Removes all rasters of one single subplatform.
        /// </summary>
        /// <param name="subPlatformName">Name of the subplatform</param>
        public void RemoveAllSubPlatformRasters(string subPlatformName)
        {
            // subPlatformName must name an existing subplatform. The raster groups on this
            // platform are not changed here.
            Platform subPlatform = Platforms.FirstOrDefault(p => p.Name == subPlatformName);

            foreach (Raster raster in subPlatform.CalculatedRasters)
            {
                this.Parent.CalculatedVariablesPlatform.RemoveCalculatedRaster(raster);
            }

            subPlatform.CalculatedRasters.Clear();
            subPlatform.HardwarePollingRasters.Clear();
            subPlatform.Rasters.Clear();
        }

        /// <summary>
        /// Removes a single subplatform.
        /// </summary>
        /// <param name="subPlatformName">Name of the subplatform</param>
        public void RemoveSubPlatform(string subPlatformName)
        {
            // subPlatformName must name an existing subplatform. It is taken out of the collection
            // before it is disposed.
            Platform subPlatform = Platforms.FirstOrDefault(p => p.Name == subPlatformName);
            this.Platforms.Remove(subPlatform);
            subPlatform.Dispose();
        }

        /// <summary>
        /// Releases all managed and unmanaged resources held by an instance of this class.
        /// </summary>
        public override void Dispose()
        {
            // Subplatforms are disposed before the list is cleared and before the base releases
            // this platform.
            foreach (Platform subplatform in this.platforms)
            {
                subplatform.Dispose();
            }

            this.platforms.Clear();
            base.Dispose();
        }
        #endregion

        #region IContextMenuProvider Members

        /// <summary>
        /// Gets the <see cref="ContextMenuStrip" /> of this instance.
        /// </summary>
        [Browsable(false)]
        public override ContextMenuStrip ContextMenu
        {
            get
            {
                ContextMenuStrip result = null;

                // This counts groups whose first member is a polling raster, which means polling
                // rasters already shown in the configuration. The menu is offered only while some
                // of the hardware polling rasters are still ungrouped; otherwise the result is
                // null.
                int groupCount =
                    (from tempRasterGroup in this.Rasters.OfType<RasterGroup>().Cast<RasterGroup>()
                     where (tempRasterGroup.Rasters.Item(0) as Raster).Type == torneTec.Common.DataTypes.RasterTypes.Polling
                     select tempRasterGroup).Count();

                // Each subplatform has a list of rasters which indicates which rasters are available.
                // The corresponding subplatform added to the measurement configuration also has a list of rasters which indicates which rasters are available.
                // If a raster cannot be added to a subplatform, the raster does not get added to the list of the subplatform in measurement configuration and therefor is not available in the ContextMenu.
                // The number of polling rasters in the measurement configuration has to be equal to the number of polling rasters of the subplatforms.
                if (this.HardwarePollingRasters.Count != 0 &&
                    groupCount != this.HardwarePollingRasters.Count)
                {
                    // Create menu for add/remove polling rasters
                    PlatformContextMenu contextMenu = new PlatformContextMenu(this);
                    result = contextMenu;

                    // The choices come from the first subplatform only, so at least one
                    // subplatform must exist here. They are its hardware polling rasters not yet
                    // in its Rasters, shortest sampling period first.
                    var pollingRasters =
                        (from r in this.Platforms[0].HardwarePollingRasters.Except(this.Platforms[0].Rasters)
                         orderby r.SamplingPeriod ascending
                         select r).ToList();

                    foreach (IRasterInternal hwPollRaster in pollingRasters)
                    {
                        ToolStripMenuItem hardwarePollingMenuItem = new ToolStripMenuItem(hwPollRaster.Name);
                        contextMenu.MenuItemAddHWPolling.DropDownItems.Add(hardwarePollingMenuItem);
                        hardwarePollingMenuItem.Click += new EventHandler(this.OnMenuAddHardwarePollingRaster);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Handles the add hardware polling raster menu item event.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        private void OnMenuAddHardwarePollingRaster(object sender, EventArgs e)
        {
            // The item text is the raster name, and ToolStripItem.ToString returns that text.
            string rasterName = sender.ToString();
            this.InsertHardwarePollingRaster(rasterName);
        }

        /// <summary>
        /// Inserts the hardware polling raster.
        /// </summary>
        /// <param name="rasterName">Name of the raster</param>
        /// <returns>Inserted hardware polling raster</returns>
        public override Raster InsertHardwarePollingRaster(string rasterName)
        {
            Raster newRaster = null;

            // Add new Hardware Polling Rasters
            RasterGroup rasterGroup = new RasterGroup(this);
            // Each subplatform overwrites insertAfter, so the group goes at the index of the new
            // raster in the last subplatform's Rasters. Example: with two subplatforms where the
            // raster lands at index 3 and then at index 2, the group is inserted at index 2.
            int insertAfter = 0;

            foreach (Platform subplatform in this.Platforms)
            {
                newRaster = subplatform.InsertHardwarePollingRaster(rasterName);
                insertAfter = subplatform.Rasters.IndexOf(newRaster);
                rasterGroup.Add(newRaster);
            }

            this.Rasters.Insert(insertAfter, rasterGroup);

            ProjectExperiment.SetExperimentModified();
            // This returns the last subplatform's raster. With no subplatforms it returns null,
            // and an empty group is inserted at index 0.
            return newRaster;
        }
        #endregion

        /// <summary>
        /// Adds all raster necessary to the subplatforms of this MPPlatform.
        /// </summary>
        /// <param name="platform">Object of subplatform</param>
        private void AddSubPlatformRasters(Platform platform)
        {
            foreach (RasterInfo rasterInfo in this.rasterInfos)
            {
                Raster returnedRaster = null;

                switch (rasterInfo.Type)
                {
                    case torneTec.Common.DataTypes.RasterTypes.Calculated:
                    case torneTec.Common.DataTypes.RasterTypes.BaseCalculated:
                        // Calculated rasters stay per subplatform, but each is also registered
                        // with the calculated variables platform. RemoveAllRasters and
                        // RemoveAllSubPlatformRasters undo that registration.
                        returnedRaster = platform.CalculatedRasters.AddRaster(rasterInfo.RasterName, platform, rasterInfo.Type, rasterInfo.SamplingPeriod);
                        this.Parent.CalculatedVariablesPlatform.AddCalculatedRaster(returnedRaster);
                        break;
                    case torneTec.Common.DataTypes.RasterTypes.Polling:
                        // This checks the calibration interface on this MPPlatform's
                        // PlatformObject, not on the subplatform's. Polling rasters are not
                        // grouped here; InsertHardwarePollingRaster builds their groups.
                        IPlatformCalibration platformCalibration = this.PlatformObject as IPlatformCalibration;

                        if (platformCalibration != null)
                        {
                            // Create raster in MesConf
                            returnedRaster = platform.AddRaster(rasterInfo.RasterName, rasterInfo.SamplingPeriod, rasterInfo.Capabilities, rasterInfo.Type) as Raster;
                            MeasurementSignalList.Instance.Serializer.DeserializeHardwarePollingRaster(this.Name, returnedRaster, platform);
                        }

                        break;
                    case torneTec.Common.DataTypes.RasterTypes.Base:
                        returnedRaster = platform.AddRaster(rasterInfo.RasterName, rasterInfo.SamplingPeriod, rasterInfo.Capabilities, rasterInfo.Type) as Raster;
                        this.AddRasterToRasterGroup(returnedRaster);
                        break;
                    case torneTec.Common.DataTypes.RasterTypes.Swtimer:
                    case torneTec.Common.DataTypes.RasterTypes.Untimed:
                        if (rasterInfo.Capabilities == RasterCapabilities.None)
                        {
                            returnedRaster = platform.AddRaster(rasterInfo.RasterName, rasterInfo.SamplingPeriod, rasterInfo.Capabilities, rasterInfo.Type) as Raster;
                            this.AddRasterToRasterGroup(returnedRaster);
                        }
                        else
                        {
                            returnedRaster = platform.Rasters.AddTriggeredRaster(rasterInfo.RasterName, platform, rasterInfo.Type, rasterInfo.SamplingPeriod);
                            TriggeredRaster raster = (TriggeredRaster)returnedRaster;
                            // Triggers are deserialized before grouping so that
                            // AddRasterToRasterGroup keeps them instead of creating new ones.
                            MeasurementSignalList.Instance.Serializer.DeserializeTriggeredRaster(this.Name, raster);
                            this.AddRasterToRasterGroup(returnedRaster);
                        }

                        break;
                    default:
                        break;
                }
                
                // This runs for every recorded entry, after the type-specific setup.
                MeasurementSignalList.Instance.Serializer.DeserializeRaster(this.Name, returnedRaster);
            }
        }

        /// <summary>
        /// Adds a new a raster to the list of rasters on the MPPlatform (RasterGroup),
        /// and it also assigns triggers to the raster.
        /// </summary>
        /// <param name="raster">Raster of a subplatform</param>
        private void AddRasterToRasterGroup(Raster raster)
        {
            // Groups are matched by raster name, so rasters of the same name on different
            // subplatforms share one group. The first raster of a name creates the group and
            // supplies its triggers.
            if (raster is TriggeredRaster)
            {
                TriggeredRaster triggered = raster as TriggeredRaster;

                TriggeredRasterGroup group = this.Rasters.FirstOrDefault(existing => existing.Name == raster.Name) as TriggeredRasterGroup;

                if (group == null)
                {
                    group = new TriggeredRasterGroup(this);
                    group.Add(raster);
                    this.Rasters.Add(group);

                    // Triggers are only created when none were deserialized, so stored triggers
                    // survive a reload. A Swtimer raster gets a duration stop trigger and an
                    // Untimed raster a sample count stop trigger.
                    if (triggered.StartTrigger == null)
                    {
                        triggered.StartTrigger = this.Triggers.AddUniquePlatformTrigger();
                    }

                    if (triggered.StopTrigger == null)
                    {
                        if (triggered.Type == torneTec.Common.DataTypes.RasterTypes.Swtimer)
                        {
                            triggered.StopTrigger = ((DurationTriggers)MeasurementSignalList.Instance.DurationTriggers).AddUniqueDurationTrigger(raster);
                        }

                        if (triggered.Type == torneTec.Common.DataTypes.RasterTypes.Untimed)
                        {
                            triggered.StopTrigger = ((SampleCountTriggers)MeasurementSignalList.Instance.SampleCountTriggers).AddUniqueSampleCountTrigger();
                        }
                    }

                    group.StartTrigger = triggered.StartTrigger;
                    group.StopTrigger = triggered.StopTrigger;
                }
                else
                {
                    group.Add(raster);
                    // Later members keep their own triggers and take the group's only where theirs
                    // are null.
                    if (triggered.StartTrigger == null)
                    {
                        triggered.StartTrigger = group.StartTrigger;
                    }

                    if (triggered.StopTrigger == null)
                    {
                        triggered.StopTrigger = group.StopTrigger;
                    }
                }
            }
            else
            {
                RasterGroup group = this.Rasters.FirstOrDefault(existing => existing.Name == raster.Name) as RasterGroup;
                if (group == null)
                {
                    group = new RasterGroup(this);
                    group.Add(raster);
                    this.Rasters.Add(group);
                }
                else
                {
                    group.Add(raster);
                }
            }
        }

        /// <summary>
        /// Called by a drop source, in order to determine which drop operation would occur.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="args">Event arguments</param>
        /// <returns>Returns a value indicating what drop operation would occur </returns>
        public override torneTec.Common.MeasurementConfiguration.DragDropEffects OnDragEnter(object sender, object args)
        {
            this.Effect = torneTec.Common.MeasurementConfiguration.DragDropEffects.None;
            // The result is Copy if any subplatform reports an effect other than None. With no
            // subplatforms it stays None. Any stops at the first accepting subplatform, so the
            // remaining ones are not asked.
            if (this.platforms.Any(p => !(p.OnDragEnter(sender, args) == this.Effect)))
            {
                this.Effect = torneTec.Common.MeasurementConfiguration.DragDropEffects.Copy;
            }

            return this.Effect;
        }

        /// <summary>
        /// Adds a additional raster to existing raster.
        /// </summary>
        /// <param name="name">Name of the AdditionalRaster</param>
        /// <param name="baseRaster">The raster which will be the base for the new one</param>
        /// <returns>Returns a IAdditionalRaster object which represents the new created additional raster</returns>
        public override IAdditionalRaster AddAdditionalRasterInternal(string name, ITriggeredRaster baseRaster)
        {
            // The unique name is built from the raster as passed, before it is resolved to its
            // original below.
            name = this.CreateUniqueAdditionalRasterName(name, baseRaster);

            // An additional raster is replaced by its original, so the new group is always derived
            // from an original raster.
            if (baseRaster is IAdditionalRaster)
            {
                baseRaster = (baseRaster as IAdditionalRaster).OriginalRaster as ITriggeredRaster;
            }

            AdditionalTriggeredRasterGroup rasterGroup = new AdditionalTriggeredRasterGroup(this, baseRaster);

            // baseRaster must be a raster group. Each member gets an additional raster on its own
            // subplatform, and default triggers are then created once for the whole group.
            foreach (ITriggeredRasterInternal rasterToAdd in (baseRaster as IRasterGroup).Rasters)
            {
                Platform platform = rasterToAdd.Platform as Platform;
                ITriggeredRasterInternal newTriggeredRaster = platform.AddAdditionalRasterWithoutTriggers(name, rasterToAdd);
                rasterGroup.Add(newTriggeredRaster);
            }

            this.CreateDefaultTriggersForRaster(rasterGroup);

            this.Rasters.Add(rasterGroup);
            ProjectExperiment.SetExperimentModified();
            return rasterGroup;
        }

        #region Class RasterInfo
        /// <summary>
        /// Defines a raster information object.
        /// </summary>
        internal class RasterInfo
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="RasterInfo" /> class.
            /// </summary>
            /// <param name="rasterName">Raster name</param>
            /// <param name="samplingPeriod">Raster sampling period</param>
            /// <param name="capabilities">Raster capabilities</param>
            /// <param name="type">Raster type</param>
            public RasterInfo(string rasterName, double samplingPeriod, RasterCapabilities capabilities, torneTec.Common.DataTypes.RasterTypes type)
            {
                // This holds the AddRaster arguments unchanged, so they can be replayed for each
                // subplatform added later.
                this.RasterName = rasterName;
                this.SamplingPeriod = samplingPeriod;
                this.Capabilities = capabilities;
                this.Type = type;
            }

            /// <summary>
            /// Gets or sets raster name.
            /// </summary>
            public string RasterName { get; set; }

            /// <summary>
            /// Gets or sets raster sampling period.
            /// </summary>
            public double SamplingPeriod { get; set; }

            /// <summary>
            /// Gets or sets raster capabilities.
            /// </summary>
            public RasterCapabilities Capabilities { get; set; }

            /// <summary>
            /// Gets or sets raster type
            /// </summary>
            public torneTec.Common.DataTypes.RasterTypes Type { get; set; }
        }
        #endregion
    }
}
