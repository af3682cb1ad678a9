/*
 * Wraps a signal origin as one row of a variables list, exposing its name, type and usage images,
 * active state and per-raster selection state. Property changes raised by the origin are mapped
 * onto the row's own property names so bindings refresh. For each raster container the row lazily
 * builds a RastersConfiguration, which keeps one RasterConfiguration cell per displayed raster and
 * tracks selected rasters that are not displayed. Toggling a cell asks the owning list view to add
 * or remove signals. Rows, containers and cells subscribe to events in their constructors and
 * unsubscribe only in Dispose, so every instance must be disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.Imaging;

using torneTec.Common.DataTypes;
using torneTec.Common.ManagedResources;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types;
using torneTec.Common.Types.ExtensionMethods;
using torneTec.Common.Types.ImagingExtension;
using torneTec.Common.Types.Utilities;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using IPlatform = torneTec.Common.MeasurementConfiguration.IPlatform;
using ISignalOrigin = torneTec.Common.MeasurementConfiguration.ISignalOrigin;

namespace torneTec.MeasurementConfiguration.Control
{
    internal class VariableInfo : PropertyChangedBase, IDisposable
    {
        #region Fields
        /// <summary>
        /// Image per variable characteristic; a characteristic without an entry yields a null
        /// TypeImage rather than an exception.
        /// </summary>
        private static readonly Dictionary<VariableCharacteristic, BitmapSource> TypeBitmaps;
        /// <summary>
        /// VariableUsage.None maps to null, so unused variables show no connection image.
        /// </summary>
        private static readonly Dictionary<VariableUsage, BitmapSource> UsageBitmaps;
        /// <summary>
        /// Sort function per list column; GetComparer throws KeyNotFoundException for a column
        /// missing from this table.
        /// </summary>
        private static readonly Dictionary<ColumnTypes, CompareVarFunc> Comparers;
        private readonly IPlatform platform;
        /// <summary>
        /// At most one RastersConfiguration per container, created on first request and disposed
        /// together with the row.
        /// </summary>
        private readonly Dictionary<IRasterContainer, RastersConfiguration> rastersConfigurations = new Dictionary<IRasterContainer, RastersConfiguration>();
        /// <summary>
        /// Assigned once in the static constructor and shared by all rows.
        /// </summary>
        private static IMeasurementConfigurationServicesInternal configurationServices;
        #endregion

        #region Types
        /// <summary>
        /// The declared order matters: the Connected comparer subtracts these integer values (None
        /// 0, Measured 1, Visualized 2).
        /// </summary>
        private enum VariableUsage
        {
            None,
            Measured,
            Visualized
        }
        #endregion

        #region Properties
        /// <summary>
        /// Owning list view; activation and signal add/remove requests are delegated to it.
        /// </summary>
        protected VariablesListView ListView { get; private set; }

        protected ISignalOrigin Origin { get; }

        public ISignalOrigin SignalOrigin
        {
            get { return this.Origin; }
        }

        public IPlatform Platform
        {
            get { return this.platform; }
        }
        
        public string PlatformName
        {
            get { return this.platform.Name; }
        }

        public string DisplayName
        {
            get { return this.Origin.DisplayName; }
        }

        public BitmapSource ConnectionImage
        {
            // Recomputed on every read from the origin's current state; OnSignalsChanged raises
            // this property when IsConnected changes.
            get
            {
                VariableUsage usage;

                usage = this.GetVariableUsage();
                return UsageBitmaps[usage];
            }
        }

        public bool IsActive
        {
            get { return this.Origin.Active; }
            // The setter does not touch the origin directly; the list view applies the change, and
            // the getter reflects it once the origin raises Active.
            set { this.ListView.SetActiveState(this, value); }
        }
        
        public bool IsValid
        {
            get { return this.SignalOrigin.IsValid; }
        }

        public BitmapSource TypeImage
        {
            get
            {
                BitmapSource bitmap;

                // TryGetValue leaves bitmap null when the characteristic has no image.
                TypeBitmaps.TryGetValue(this.Origin.Characteristic, out bitmap);
                return bitmap;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns null when no entry is cached and the origin cannot be configured for the
        /// container's platform; null is not cached, so a later call checks support again.
        /// </summary>
        public RastersConfiguration GetRastersConfiguration(IRasterContainer rasterContainer)
        {
            RastersConfiguration rasters;

            if (!rastersConfigurations.TryGetValue(rasterContainer, out rasters))
            {
                if (this.CanConfigureRasters(rasterContainer.Platform))
                {
                    rasters = new RastersConfiguration(this, rasterContainer);
                    rastersConfigurations[rasterContainer] = rasters;
                }
            }
            return rasters;
        }

        public bool CanConfigureRasters(IPlatform p)
        {
            return configurationServices.IsPlatformSupported(this.Origin, p);
        }

        public static IComparer<VariableInfo> GetComparer(ColumnTypes type, bool ascending)
        {
            IComparer<VariableInfo> comparer;
            CompareVarFunc func;

            // Example: ColumnTypes.Active compares v2 minus v1 activity, so an active row (1)
            // against an inactive one (0) gives 0 - 1 = -1 before the ascending flag is applied by
            // the wrapper.
            func = Comparers[type];
            comparer = new ComparerWrapper(func, ascending);
            return comparer;
        }

        public static IComparer<VariableInfo> GetRasterComparer(IRaster sortRaster, bool ascending)
        {
            IComparer<VariableInfo> comparer;

            // Rows are ordered by three keys in turn: raster selected, raster possible, row
            // active. Each key is computed as v2 minus v1, so true comes first. Example: v1
            // selected (1) and v2 not (0) gives 0 - 1 = -1, placing v1 first; only a tie moves on
            // to the next key.
            comparer = new ComparerWrapper((v1, v2) =>
            {
                int rasterFactor1;
                int rasterFactor2;
                int rasterCompare;

                rasterFactor1 = v1.IsRasterSelected(sortRaster).ToInt();
                rasterFactor2 = v2.IsRasterSelected(sortRaster).ToInt();
                rasterCompare = rasterFactor2 - rasterFactor1;
                if (rasterCompare == 0)
                {
                    int possibleFactor1;
                    int possibleFactor2;

                    possibleFactor1 = v1.IsRasterPossible(sortRaster).ToInt();
                    possibleFactor2 = v2.IsRasterPossible(sortRaster).ToInt();
                    rasterCompare = possibleFactor2 - possibleFactor1;
                }
                if (rasterCompare == 0)
                {
                    int activeFactor1;
                    int activeFactor2;

                    activeFactor1 = v1.IsActive.ToInt();
                    activeFactor2 = v2.IsActive.ToInt();
                    rasterCompare = activeFactor2 - activeFactor1;
                }
                return rasterCompare;
            }, ascending);
            return comparer;
        }

        /// <summary>
        /// RaisePropertyChanged is called with no name here;
        /// RastersConfiguration.OnVariableInfoChanged treats an empty name as a request to refresh
        /// all of its cells.
        /// </summary>
        public void UpdateAvailableRasters()
        {
            this.RaisePropertyChanged();
        }

        /// <summary>
        /// "Clients" refreshes the whole row because tooltips and usage depend on it. Active and
        /// IsConnected are renamed to the row's IsActive and ConnectionImage. Any other name is
        /// forwarded unchanged, which matches row properties such as DisplayName and IsValid.
        /// </summary>
        private void OnSignalsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Clients")
            {
                this.RaisePropertyChanged();
            }
            else if (e.PropertyName == nameof(ISignalOrigin.Active))
            {
                this.RaisePropertyChanged(nameof(this.IsActive));
            }
            else if (e.PropertyName == nameof(ISignalOrigin.IsConnected))
            {
                this.RaisePropertyChanged(nameof(this.ConnectionImage));
            }
            else
            {
                this.RaisePropertyChanged(e.PropertyName);
            }
        }

        /// <summary>
        /// A raster group is resolved to the member whose platform is either this row's platform or
        /// the origin's raster source platform, and becomes null when no member matches; any
        /// non-group raster passes through unchanged. The cast throws InvalidCastException if the
        /// origin does not implement ISignalOriginInternal.
        /// </summary>
        protected IRaster GetPlatformRaster(IRaster raster)
        {
            if (raster is IRasterGroup group)
            {
                ISignalOriginInternal originInternal;
                IPlatform rasterSourcePlatform;

                originInternal = (ISignalOriginInternal)this.Origin;
                rasterSourcePlatform = originInternal.RasterSourcePlatform;
                raster = group.Rasters.FirstOrDefault(r => r.Platform == this.platform || r.Platform == rasterSourcePlatform);
            }
            return raster;
        }

        /// <summary>
        /// Yields null unless the resolved raster carries one of the origin's signals and that
        /// signal has at least one client.
        /// </summary>
        protected virtual string GetToolTip(IRaster raster)
        {
            string tooltip;

            raster = this.GetPlatformRaster(raster);
            tooltip = null;
            if (this.IsRasterSelected(raster))
            {
                ISignal signal;

                // IsRasterSelected has just found a signal on this raster, so First finds a match.
                signal = this.Origin.Signals.First(sig => sig.Raster == raster);
                if (signal.Clients.Length > 0)
                {
                    tooltip = configurationServices.GetConsumersToolTip(signal);
                }
            }
            return tooltip;
        }

        /// <summary>
        /// Resolves groups first, so the services check the platform-specific raster.
        /// </summary>
        protected virtual bool IsRasterPossible(IRaster raster)
        {
            raster = this.GetPlatformRaster(raster);
            return configurationServices.IsValidRaster(this.Origin, raster);
        }

        /// <summary>
        /// Visualized wins when the origin is connected or any signal is visualized; otherwise any
        /// signal at all means Measured, and no signals means None.
        /// </summary>
        private VariableUsage GetVariableUsage()
        {
            ISignalOrigin origin;

            origin = this.Origin;
            if (origin.IsConnected || origin.Signals.Any(signal => signal.Usage.IsVisualized))
            {
                return VariableUsage.Visualized;
            }
            else if (origin.Signals.Any())
            {
                return VariableUsage.Measured;
            }
            else
            {
                return VariableUsage.None;
            }
        }

        /// <summary>
        /// Selected means at least one of the origin's signals uses the resolved raster.
        /// </summary>
        protected virtual bool IsRasterSelected(IRaster raster)
        {
            raster = this.GetPlatformRaster(raster);
            return this.Origin.Signals.Any(sig => sig.Raster == raster);
        }

        /// <summary>
        /// Returns null when the origin has no signals.
        /// </summary>
        public ISignal GetDefaultSignal()
        {
            return this.Origin.Signals.FirstOrDefault();
        }

        /// <summary>
        /// Disposing each configuration detaches its handlers; the origin handler is removed last,
        /// after which the row stops forwarding origin changes.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (RastersConfiguration rasterConfigurator in rastersConfigurations.Values)
            {
                rasterConfigurator.Dispose();
            }
            rastersConfigurations.Clear();
            this.Origin.UnregisterPropertyChanged(this.OnSignalsChanged);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Runs once before the first use of VariableInfo; it builds the lookup tables and fetches
        /// the configuration services that all instance methods use.
        /// </summary>
        static VariableInfo()
        {
            TypeBitmaps = new Dictionary<VariableCharacteristic, BitmapSource>()
            {
                { VariableCharacteristic.Parameter, Resource.Parameter_Type.CreateBitmapSource() },
                { VariableCharacteristic.Curve, Resource.Curve_Type.CreateBitmapSource() },
                { VariableCharacteristic.Map, Resource.Map_Type.CreateBitmapSource() },
                { VariableCharacteristic.Cuboid, Resource.Cuboid_Type.CreateBitmapSource() },
                { VariableCharacteristic.ValueBlock, Resource.ValueBlock_Type.CreateBitmapSource() },
                { VariableCharacteristic.String, Resource.String_Type.CreateBitmapSource() },
                { VariableCharacteristic.AxisPoints, Resource.AxisPoints_Type.CreateBitmapSource() },
                { VariableCharacteristic.Measurement, Resource.Measurement_Type.CreateBitmapSource() },
                { VariableCharacteristic.Calculated, Resource.Calculated_Type.CreateBitmapSource() },
                { VariableCharacteristic.MeasurementArray, Resource.MeasurementArray_Type.CreateBitmapSource() }
            };
            UsageBitmaps = new Dictionary<VariableUsage, BitmapSource>()
            {
                { VariableUsage.None, null },
                { VariableUsage.Measured, Resource.ChainYellow.CreateBitmapSource() },
                { VariableUsage.Visualized, Resource.ChainRed.CreateBitmapSource() }
            };
            Comparers = new Dictionary<ColumnTypes, CompareVarFunc>()
            {
                { ColumnTypes.Type, (v1, v2) => (int)v1.Origin.Characteristic - (int)v2.Origin.Characteristic},
                { ColumnTypes.Connected, (v1, v2) => (int)v2.GetVariableUsage() - (int)v1.GetVariableUsage()},
                { ColumnTypes.Active, (v1, v2) => v2.IsActive.ToInt() - v1.IsActive.ToInt() },
                { ColumnTypes.Name, (v1, v2) => string.Compare(v1.DisplayName, v2.DisplayName, StringComparison.CurrentCulture) },
                { ColumnTypes.Platform, (v1, v2) => string.Compare(v1.Platform.DisplayName, v2.Platform.DisplayName, StringComparison.CurrentCulture) },
                { ColumnTypes.Recorded, (v1, v2) => ((VariableInfoRec)v2).IsRecorded.ToInt() - ((VariableInfoRec)v1).IsRecorded.ToInt()}
            };
            configurationServices = ServiceAccess.GetService<IMeasurementConfigurationServicesInternal>();
        }

        /// <summary>
        /// Subscribes to the origin immediately; Dispose must be called to remove the handler.
        /// </summary>
        public VariableInfo(ISignalOrigin origin, IPlatform platform, VariablesListView listView)
        {
            this.platform = platform;
            this.Origin = origin;
            this.ListView = listView;
            this.Origin.RegisterPropertyChanged(this.OnSignalsChanged);
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// Per-container view of one row: the displayed rasters as checkbox cells, plus an
        /// aggregate entry for rasters that carry signals but are not displayed.
        /// </summary>
        internal class RastersConfiguration : PropertyChangedBase, IDisposable
        {
            #region Fields
            private readonly IRasterContainer rasterContainer;
            private readonly VariableInfo vi;
            /// <summary>
            /// Lazy LINQ query, re-evaluated on every enumeration, so it always reflects the
            /// current signals and displayed rasters.
            /// </summary>
            private readonly IEnumerable<IRaster> otherRasters;
            private readonly System.Collections.ObjectModel.ObservableCollection<RasterConfiguration> rasterConfigurations;
            /// <summary>
            /// Remembers the single hidden raster so that its name and toggle survive after
            /// deselecting it empties otherRasters; cleared when several are hidden or the
            /// displayed rasters change.
            /// </summary>
            private IRaster latestSelectedOtherRaster;
            #endregion

            #region Properties
            public IEnumerable<RasterConfiguration> DisplayedRasters
            {
                get { return this.rasterConfigurations; }
            }

            public bool PlatformHasDisplayedRasters
            {
                get { return this.rasterContainer.DisplayedRasters.Any(); }
            }

            /// <summary>
            /// One hidden raster is stored and its short name is returned. Several hidden rasters
            /// clear the stored raster and are joined, e.g. "A, B". With none hidden, the
            /// remembered raster's name is returned, or an empty string if nothing is remembered.
            /// </summary>
            public string OtherRastersNames
            {
                get
                {
                    if (this.otherRasters.Count() == 1)
                    {
                        this.latestSelectedOtherRaster = this.otherRasters.First();
                    }
                    if (this.otherRasters.Count() > 1)
                    {
                        this.latestSelectedOtherRaster = null;
                    }
                    return this.latestSelectedOtherRaster != null? this.latestSelectedOtherRaster.ShortName : string.Join(", ", this.otherRasters.Select(raster => raster.ShortName));
                }
            }

            /// <summary>
            /// Depends on the side effect of OtherRastersNames updating the remembered raster.
            /// </summary>
            public bool DisplayCheckbox
            {
                get { return !string.IsNullOrEmpty(this.OtherRastersNames); }
            }
            
            public bool HasOtherRasters
            {
                get
                {
                    return this.otherRasters.Any();
                }
                // With several hidden rasters the value is ignored and the selection dialog opens.
                // Otherwise the single hidden raster, or the remembered one once the query is
                // empty, is toggled through a temporary cell that is disposed straight away.
                set
                {
                    if (this.otherRasters.Count() > 1)
                    {
                        this.ConfigureSignalsExecute();
                    }
                    else
                    {
                        IRaster rasterToOperate = this.otherRasters.FirstOrDefault() ?? this.latestSelectedOtherRaster;
                        using (RasterConfiguration cfg = new RasterConfiguration(this.vi, rasterToOperate))
                        {
                            cfg.RasterSelected = value;
                        }
                    }
                }
            }

            public bool SignalsConfigurationAllowed
            {
                get
                {
                    // False when every raster of the container is already displayed, since the
                    // dialog would then offer nothing beyond the visible cells.
                    if (this.rasterContainer.DisplayedRasters.Count() == this.rasterContainer.Rasters.Count)
                    {
                        return false;
                    }
                    
                    return true;
                }
            }

            public DelegateCommand ConfigureSignalsCommand
            {
                // A new command object is returned on every read.
                get { return new DelegateCommand(ConfigureSignalsExecute); }
            }

            public VariableInfo VariableInfo
            {
                get { return this.vi; }
            }
            #endregion

            #region Methods
            /// <summary>
            /// Keeps rasters of the container's platform. For a calculated-variables platform it
            /// keeps only zero-order-hold or filtered-hold rasters; for any other platform it
            /// excludes them, because the two booleans must be equal.
            /// </summary>
            private bool RasterFilter(IRaster raster)
            {
                bool platformFilter;
                bool calculatedVariablesFilter;
                bool measurementVariableFilter;

                platformFilter = raster.Platform == this.rasterContainer.Platform;
                calculatedVariablesFilter = this.rasterContainer.Platform is ICalculatedVariablesPlatform;
                RasterTypes type = this.vi.GetPlatformRaster(raster).Type;
                measurementVariableFilter = type == RasterTypes.ZeroOrderHoldRaster || type == RasterTypes.FilteredHoldRaster;
                return platformFilter && calculatedVariablesFilter == measurementVariableFilter;
            }

            /// <summary>
            /// Replaces every cell when the displayed rasters change; the old cells are disposed
            /// first so that their signal handlers are removed.
            /// </summary>
            private void OnDisplayRastersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                if (this.vi.Origin != null)
                {
                    foreach (RasterConfiguration rasterConfiguration in this.rasterConfigurations)
                    {
                        rasterConfiguration.Dispose();
                    }
                    this.rasterConfigurations.Clear();
                    foreach (RasterConfiguration rasterConfiguration in this.rasterContainer.DisplayedRasters.Select(raster => new RasterConfiguration(this.vi, raster)))
                    {
                        this.rasterConfigurations.Add(rasterConfiguration);
                    }
                    this.latestSelectedOtherRaster = null;
                    RaisePropertyChanged();
                }
            }

            /// <summary>
            /// A change in signals can alter the hidden-raster set, so every property derived from
            /// otherRasters is raised again.
            /// </summary>
            private void OnSignalsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                this.RaisePropertyChanged(nameof(this.HasOtherRasters));
                this.RaisePropertyChanged(nameof(this.OtherRastersNames));
                this.RaisePropertyChanged(nameof(this.DisplayCheckbox));
                this.RaisePropertyChanged(nameof(this.SignalsConfigurationAllowed));
            }

            /// <summary>
            /// A "RasterSource" change makes the list view rebuild its platform columns; an empty
            /// name, as raised by UpdateAvailableRasters, refreshes every cell.
            /// </summary>
            private void OnVariableInfoChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "RasterSource")
                {
                    this.vi.ListView.ResetPlatformColumns();
                }
                if (string.IsNullOrEmpty(e.PropertyName))
                {
                    foreach (var rasterConfiguration in this.rasterConfigurations)
                    {
                        rasterConfiguration.RaisePropertyChanged();
                    }
                }
            }

            private void ConfigureSignalsExecute()
            {
                this.VariableInfo.ListView.SelectedItem = null; //Workaround to disable bug of SelecteValue binding inside DataGrid
                // Temporary cells are built for each container raster that is both possible for
                // this origin and passes RasterFilter.
                List<RasterConfiguration> rasterConfigurations = this.rasterContainer.Rasters.AsEnumerable().Where(r => this.vi.IsRasterPossible(r) && RasterFilter(r)).Select(raster => new RasterConfiguration(this.vi, raster)).ToList();
                SelectUsedRasters selectRaster = new SelectUsedRasters(this.vi, rasterConfigurations);
                // Modal; the cells are disposed only after the dialog closes.
                selectRaster.ShowDialog();
                foreach (RasterConfiguration config in rasterConfigurations)
                {
                    config.Dispose();
                }
            }

            /// <summary>
            /// Removes the three handlers attached in the constructor, after disposing the current
            /// cells.
            /// </summary>
            public void Dispose()
            {
                foreach (RasterConfiguration rasterConfiguration in this.rasterConfigurations)
                {
                    rasterConfiguration.Dispose();
                }
                this.vi.Origin.Signals.UnregisterCollectionChanged(this.OnSignalsChanged);
                this.vi.UnregisterPropertyChanged(this.OnVariableInfoChanged);
                this.rasterContainer.DisplayedRasters.UnregisterCollectionChanged(this.OnDisplayRastersChanged);
            }
            #endregion

            #region Constructors
            /// <summary>
            /// Builds the initial cells from the displayed rasters and then subscribes to signal,
            /// row and displayed-raster changes.
            /// </summary>
            public RastersConfiguration(VariableInfo vi, IRasterContainer rasterContainer)
            {
                IEnumerable<IRaster> selectedRasters;

                this.vi = vi;
                this.rasterContainer = rasterContainer;
                selectedRasters = rasterContainer.Rasters.Where(this.vi.IsRasterSelected);
                this.otherRasters = selectedRasters.Except(this.rasterContainer.DisplayedRasters);
                this.rasterConfigurations = new System.Collections.ObjectModel.ObservableCollection<RasterConfiguration>(this.rasterContainer.DisplayedRasters.Select(raster => new RasterConfiguration(this.vi, raster)));
                this.vi.Origin.Signals.RegisterCollectionChanged(this.OnSignalsChanged);
                this.vi.RegisterPropertyChanged(this.OnVariableInfoChanged);
                this.rasterContainer.DisplayedRasters.RegisterCollectionChanged(this.OnDisplayRastersChanged);
            }
            #endregion
        }

        /// <summary>
        /// One checkbox cell: the selection state of one raster for one row.
        /// </summary>
        internal class RasterConfiguration : PropertyChangedBase, IDisposable
        {
            #region Fields
            private readonly IRaster raster;
            private readonly VariableInfo vi;
            #endregion

            #region Properties
            public IRaster Raster
            {
                get { return this.raster; }
            }

            public VariableInfo VariableInfo
            {
                get { return this.vi; }
            }
            #endregion

            #region Methods
            private void OnSignalsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                // Any change in the origin's signals can change whether this raster is selected.
                this.RaisePropertyChanged(nameof(this.RasterSelected));
            }
            #endregion

            #region Properties
            public bool RasterSelectionAllowed
            {
                get { return this.vi.IsRasterPossible(this.raster); }
            }

            public bool RasterSelected
            {
                get { return this.vi.IsRasterSelected(this.raster); }
                // Setting true asks the list view to add signals on this raster and false asks it
                // to remove them; the getter then reflects the result from the origin's signals.
                set
                {
                    bool selected;

                    selected = value;
                    // RemoveEmpty is switched off around the add or remove and switched back on
                    // afterwards.
                    this.vi.ListView.RemoveEmpty = false;
                    if (selected)
                    {
                        this.vi.ListView.AddSignals(this.raster, this.vi);
                    }
                    else
                    {
                        this.vi.ListView.RemoveSignals(this.raster, this.vi);
                    }
                    this.vi.ListView.RemoveEmpty = true;
                }
            }

            public string ToolTip
            {
                get { return this.vi.GetToolTip(this.raster); }
            }
            #endregion

            #region Constructors
            public RasterConfiguration(VariableInfo vi, IRaster raster)
            {
                this.vi = vi;
                this.raster = raster;
                // Subscribes on construction; the owner must call Dispose to detach.
                this.vi.Origin.Signals.RegisterCollectionChanged(this.OnSignalsChanged);
            }
            #endregion

            #region Methods
            public void Dispose()
            {
                this.vi.Origin.Signals.UnregisterCollectionChanged(this.OnSignalsChanged);
            }
            #endregion

        }
        #endregion
    }
}
