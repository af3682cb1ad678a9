/*
 * Shows one row per signal origin for the current working context (a raster, a platform, the
 * acquisition, a recorder or a data logger), and lets the user add, remove, activate and record
 * signals through the measurement configuration services. Init must run first: it connects the
 * view to the acquisition, to each platform's raster collection and to the configuration events.
 * DisplaySignals then chooses the origins and raster containers for WorkingContext, and
 * FillControl rebuilds the columns, the origin-to-row dictionary and the row collection before
 * sorting. The event handlers keep the origins dictionary and the coll collection in step, and
 * subscribe or unsubscribe each origin's Removed event as rows come and go. The sort column and
 * direction are also written to the acquisition, so a refill or a finished configuration restores
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using torneTec.Common.DataTypes;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types;
using torneTec.Common.Types.ExtensionMethods.EnumerableExtension;
using torneTec.Common.Types.ExtensionMethods.ListExtension;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.DataLogging;
using torneTec.ControlDesk.Infrastructure.ApplicationMessaging;
using torneTec.ControlDesk.MeasurementConfiguration.Infrastructure.Util;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Manager.Recording;
using DragDropEffects = System.Windows.DragDropEffects;


namespace torneTec.MeasurementConfiguration.Control {
    /// <summary>
    /// Raises PropertyChanged for Variables, RowColorAlternate and EditingAllowed so that bindings
    /// in the view's templates refresh. Each row container is a VariablesListViewItem that holds a
    /// reference back to this view.
    /// </summary>
    internal class VariablesListView : ListView, INotifyPropertyChanged {
        private static IMeasurementConfigurationServicesInternal configurationServices;
        /// <summary>
        /// The service is fetched on first use and cached in a static field shared by every
        /// instance. If the lookup returns null, the next access tries again, because ??= only
        /// assigns while the field is null.
        /// </summary>
        private static IMeasurementConfigurationServicesInternal ConfigurationServices =>
            configurationServices ??= ServiceAccess.GetService<IMeasurementConfigurationServicesInternal>();

        IRecorder selectedRecorder;

        public IRecorder SelectedRecorder {
            get => selectedRecorder;
            // Handlers move from the old recorder to the new one, so only the current recorder
            // notifies this view. Assigning null, as DisplaySignals does first, detaches the view
            // completely.
            private set {
                if (selectedRecorder != null) {
                    selectedRecorder.Signals.UnregisterCollectionChanged(OnRecorderSignalsCollectionChanged);
                    selectedRecorder.UnregisterPropertyChanged(OnPropertyChanged);
                }
                selectedRecorder = value;
                if (selectedRecorder != null) {
                    selectedRecorder.Signals.RegisterCollectionChanged(OnRecorderSignalsCollectionChanged);
                    selectedRecorder.RegisterPropertyChanged(OnPropertyChanged);
                }
            }
        }

        IRasterContainer selectedRasterContainer;

        public IRasterContainer SelectedRasterContainer {
            get => selectedRasterContainer;
            // Same handover pattern as SelectedRecorder. OnPropertyChanged only reacts to
            // ConfigurationEnabled from this container.
            private set {
                selectedRasterContainer?.UnregisterPropertyChanged(OnPropertyChanged);
                selectedRasterContainer = value;
                selectedRasterContainer?.RegisterPropertyChanged(OnPropertyChanged);
            }
        }

        /// <summary>
        /// Non-null only when the working context is a data logger. The signal list context menu
        /// then leaves out the recorder submenus.
        /// </summary>
        public IDataLogger SelectedDataLogger {
            get {
                return WorkingContext as IDataLogger;
            }
        }

        /// <summary>
        /// Maps each displayed origin to its row. OnSignalAdded uses it to skip duplicates, and the
        /// removal handlers use it to find the row to drop. It must always hold the same rows as
        /// coll.
        /// </summary>
        Dictionary<ISignalOrigin, VariableInfo> origins;
        /// <summary>
        /// Row collection. After sorting, the Variables setter replaces this reference, so coll and
        /// Variables point to the same sorted collection.
        /// </summary>
        ObservableCollection<VariableInfo> coll;
        /// <summary>
        /// Last applied sort. OnHeaderClicked compares a clicked header with sortedColumn and
        /// sortedRaster to decide whether to flip the direction.
        /// </summary>
        ColumnTypes sortedColumn;
        IRaster sortedRaster;
        bool sortAscending;
        IAcquisition acquisition;
        IRecorders recorders;
        /// <summary>
        /// True only while StartDrag's blocking DoDragDrop call runs, so that the view refuses its
        /// own items as a drop.
        /// </summary>
        bool dragFromHere;
        /// <summary>
        /// The SortableColumn instances declared in the view's GridView, captured in Init.
        /// FillControl clears the grid and adds these same instances back.
        /// </summary>
        readonly List<SortableColumn> columns = new List<SortableColumn>();
        /// <summary>
        /// Both flags are recomputed from the product mode on every FillControl.
        /// </summary>
        bool allowModifySignalList;
        bool allowModifyRecorderSignals;

        public IAcquisition Acquisition => acquisition;

        GridView Grid {
            get {
                return View as GridView;
            }
        }

        /// <summary>
        /// Must be set before DisplaySignals. Its runtime type decides which origins, columns,
        /// menus and drop handling apply.
        /// </summary>
        internal object WorkingContext {
            private get; set;
        }
        /// <summary>
        /// When false, OnSignalRemoving keeps rows even after their last signal is removed.
        /// </summary>
        public bool RemoveEmpty { get; set; }

        public Brush RowColorAlternate { get; private set; }

        /// <summary>
        /// Without a recorder, editing needs three things: the selected raster container's
        /// ConfigurationEnabled (treated as true when there is no container), no running
        /// measurement, and a product mode that allows changes. With a recorder, the recorder must
        /// implement IRecorderStateReceiver and be Inactive; a recorder without that interface
        /// always gives false.
        /// </summary>
        public bool EditingAllowed {
            get {
                // for recorders or aquisition - everything needs to be stopped
                if (selectedRecorder == null) {
                    return (SelectedRasterContainer?.ConfigurationEnabled ?? true) && !acquisition.IsMeasuring && allowModifySignalList;                    
                } else {
                    return selectedRecorder is IRecorderStateReceiver c && c.State is RecorderState.Inactive && allowModifyRecorderSignals;
                }
            }
        }
        /// <summary>
        /// Static, so the style loaded by the latest Init is shared by all instances.
        /// </summary>
        public static Style EditingStyle { get; private set; }

        public ObservableCollection<VariableInfo> Variables {
            get {
                return coll;
            }
            private set {
                coll = value;
                NotifyChanged("Variables");
            }
        }

        public bool IsSingleItemSelected {
            get {
                return SelectedItems.Count == 1;
            }
        }

        /// <summary>
        /// The constructor only wires input handlers and the brush. coll and origins stay null
        /// until Init runs.
        /// </summary>
        public VariablesListView() {
            DragEnter += OnDragEnter;
            DragOver += OnDragOver;
            Drop += OnDrop;
            PreviewKeyDown += OnPreviewKeyDown;
            KeyUp += OnKeyUp;
            RemoveEmpty = true;
            CreateAlternatingRowBrush();
        }

        // for now, checks only for changes in alternate color for all rows
        // without filtering for changes in specific accessors
        private void HandleVariablesManagementOptionChanged(object sender, PropertyChangedEventArgs e) {
            // Only the alternating row colour is handled. The brush is rebuilt and the change is
            // announced so that row bindings pick up the new brush.
            if (e.PropertyName == "AlternatingRowColor") {
                CreateAlternatingRowBrush();
                NotifyChanged("RowColorAlternate");
            }
        }

        /// <summary>
        /// When Options is null, the brush keeps its previous value, which is null on the first
        /// call.
        /// </summary>
        private void CreateAlternatingRowBrush() {
            var vm = ServiceAccess.GetService<IVariablesManagement>();
            if (vm.Options != null) {
                RowColorAlternate = new SolidColorBrush(vm.Options.AlternatingRowColor);
            }
        }

        // Design hint: There are possible issues that remain, usually in cases where the current Control Desk application has multiple instances of measurements - that way there may be multiple signal origins for the same variables.
        // For these cases, SelectedItem may select a signal origin that cannot be found in the variable browser.
        // If this turns out to be a problem in practice, the MC would probably have to work with .SelectedItems.FirstOrDefault() as well
        public void SelectInVariableBrowser() {
            // Does nothing when the service is missing or no row is selected. It uses
            // SelectedItem, which is the first selected row when several are selected.
            var cfgService = ServiceAccess.GetService<IMeasurementConfigurationServicesInternal>();
            if (cfgService != null) {
                if ((SelectedItem as VariableInfo) is VariableInfo info) {
                    cfgService.SelectInVariableBrowser(info.SignalOrigin);
                }
            }
        }

        /// <summary>
        /// Every row container gets a reference to this view so that row-level actions can call
        /// back into it.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride() {
            return new VariablesListViewItem(this);
        }

        /// <summary>
        /// Creates empty collections, so handlers that fire before DisplaySignals work on empty
        /// data. Raster subscriptions cover only the platforms present now; platforms added later
        /// are subscribed in OnPlatformsCollectionChanged.
        /// </summary>
        public void Init(IAcquisition acq, IRecorders recs) {
            acquisition = acq;
            recorders = recs;
            coll = new ObservableCollection<VariableInfo>();
            origins = new Dictionary<ISignalOrigin, VariableInfo>();

            acquisition.RegisterPropertyChanged(OnPropertyChanged);

            acquisition.Platforms.RegisterCollectionChanged(OnPlatformsCollectionChanged);
            foreach (var p in acquisition.Platforms) {
                p.Rasters.RegisterCollectionChanged(OnRastersCollectionChanged);
            }

            var configEvts = ServiceAccess.GetService<IMeasurementConfigurationEvents>();
            if (configEvts != null) {
                configEvts.SignalAdded += OnSignalAdded;
                configEvts.SignalRemoving += OnSignalRemoving;
                configEvts.PrepareRemoveSignals += OnPrepareRemoveSignals;
            }

            // Each finished configuration re-sorts the rows, using the sort stored on the
            // acquisition.
            Acquisition.ConfigurationFinished += platform => { SortListView(); };

            // FindResource throws when no resource with this key can be found from this element.
            EditingStyle = (Style)FindResource("EditingStyle");

            // The sortable columns are taken from the template here, before FillControl first
            // clears the grid.
            columns.AddRange(Grid.Columns.OfType<SortableColumn>());
        }

        /// <summary>
        /// Rows are cast to IDisposable and disposed. FillControl calls this before replacing coll.
        /// </summary>
        private void DisposeItems() {
            foreach (var variable in coll) {
                ((IDisposable)variable).Dispose();
            }
        }

        /// <summary>
        /// One checkbox column per raster container. OnRastersCollectionChanged replaces such a
        /// column with a fresh one when its rasters change.
        /// </summary>
        MultiCheckBoxColumn CreateMultiCheckBoxColumn(IRasterContainer rasterContainer) => new MultiCheckBoxColumn(rasterContainer);

        /// <summary>
        /// Rebuilds the cell template selector of each checkbox column without recreating the
        /// columns.
        /// </summary>
        public void ResetPlatformColumns() {
            foreach (MultiCheckBoxColumn col in Grid.Columns.OfType<MultiCheckBoxColumn>()) {
                col.CreateTemplateSelector();
            }
        }

        /// <summary>
        /// The order of steps matters. Old checkbox columns are disposed before the grid is
        /// cleared, and Removed handlers are removed from the old origins before the dictionary is
        /// replaced. Then the new rows are built, the static sortable columns are added back, and
        /// one checkbox column is added per container. The old rows are disposed only after that,
        /// and the new collection is sorted last.
        /// </summary>
        protected void FillControl(IEnumerable<ISignalOrigin> signalOrigins, IEnumerable<IRasterContainer> rasterContainers) {
            allowModifySignalList = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
            allowModifyRecorderSignals = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
            foreach(var v in Grid.Columns.OfType<MultiCheckBoxColumn>()) {
                v.Dispose();
            }
            Grid.Columns.Clear();

            foreach (var signalOrigin in origins.Keys) {
                ((ISignalOriginInternal)signalOrigin).Removed -= OnSignalOriginRemoved;
            }

            origins = new Dictionary<ISignalOrigin, VariableInfo>();
            foreach (ISignalOriginInternal signalOrigin in signalOrigins) {
                // While a recorder is selected, rows are VariableInfoRec, which
                // AddSignalsToRecorder relies on.
                var info = SelectedRecorder == null
                    ? new VariableInfo(signalOrigin, signalOrigin.Platform, this)
                    : new VariableInfoRec(signalOrigin, signalOrigin.Platform, this);
                // Dictionary.Add throws on a duplicate key, so the caller passes distinct origins;
                // DisplaySignals applies Distinct for this.
                origins.Add(signalOrigin, info);
                signalOrigin.Removed += OnSignalOriginRemoved;
            }

            foreach (var column in columns) {
                Grid.Columns.Add(column);
            }

            if (SelectedRecorder == null) {
                // The Recorded column is only meaningful with a recorder. First throws if the
                // template has no column of that type.
                Grid.Columns.Remove(columns.First(col => col.ColumnType == ColumnTypes.Recorded));
            }
            if (rasterContainers.OfType<IDataLogger>().Any()) {
                // Any data logger among the containers removes the Connected column.
                Grid.Columns.Remove(columns.First(col => col.ColumnType == ColumnTypes.Connected));
            }

            foreach (var rasterContainer in rasterContainers) {
                var multiCheckboxColumn = CreateMultiCheckBoxColumn(rasterContainer);
                this.Grid.Columns.Add(multiCheckboxColumn);        
            }
            
            DisposeItems();
            // coll is replaced without notification. SortListView then assigns Variables, which
            // raises the change.
            coll = new ObservableCollection<VariableInfo>(origins.Values);
            SortListView();
        }

        /// <summary>
        /// Each branch sets the origins and the raster containers to show. onlyCalcVariables
        /// decides whether Riapp origins stay in the list.
        /// </summary>
        public void DisplaySignals() {
            var signalOriginsAcq = Enumerable.Empty<ISignalOrigin>();
            var rasterContainers = Enumerable.Empty<IRasterContainer>();

            SelectedRecorder = null;
            SelectedRasterContainer = null;

            // determines wether only signal origins for calculated variable platform should be displayed
            bool onlyCalcVariables = false;
            // Origins of every signal that has a buffer, across all rasters of all platforms. The
            // query is deferred, so it is only evaluated in the branches that use it.
            var signalOrigins = acquisition.Platforms.SelectMany(platform => platform.Rasters, (platform, raster) => new { platform, raster })
                .SelectMany(b => b.raster.Signals, (b, signal) => new { b.platform, b.raster, signal })
                .Where(b => b.signal.SignalBuffer != null)
                .Select(b => b.signal.Origin);

            // A raster context shows all of that raster's signals without the buffer check, and
            // only its own container's column.
            if (WorkingContext is IRasterInternal raster) {
                signalOriginsAcq = raster.Signals.Select(signal => signal.Origin);
                rasterContainers = raster.RasterContainer.AsSingleEnumerable();
                onlyCalcVariables = raster.Platform is ICalculatedVariablesPlatform;
                SelectedRasterContainer = raster.RasterContainer;
            }
            if (WorkingContext is IPlatform platform) {
                onlyCalcVariables = platform is ICalculatedVariablesPlatform;
                // The calculated variables platform shows the Riapp origins of buffered signals
                // from every platform, with a column for each platform that is a raster container.
                if (platform is ICalculatedVariablesPlatform) {
                    signalOriginsAcq = signalOrigins
                        .Where(orig => orig.Characteristic == VariableCharacteristic.Riapp);
                    rasterContainers = acquisition.Platforms.OfType<IRasterContainer>();
                }
                else
                {
                    // Any other platform shows only its own buffered signals.
                    signalOriginsAcq = platform.Rasters.SelectMany(raster => raster.Signals, (raster, signal) => new { raster, signal })
                        .Where(b => b.signal.SignalBuffer != null)
                        .Select(b => b.signal.Origin);
                    rasterContainers = (platform as IRasterContainer).AsSingleEnumerable();
                }
            }
            if (WorkingContext is IAcquisition) {
                signalOriginsAcq = signalOrigins;
                rasterContainers = acquisition.Platforms.OfType<IRasterContainer>();
                onlyCalcVariables = true; // to show all available platforms since rasters cannot be selected here
            }
            // The setter on the next line subscribes to the recorder's signal collection and
            // property changes.
            if (WorkingContext is IRecorder recorder) {
                SelectedRecorder = WorkingContext as IRecorder;
                signalOriginsAcq = SelectedRecorder.Signals.Select(signal => signal.Origin);
                rasterContainers = acquisition.Platforms.OfType<IRasterContainer>();
                onlyCalcVariables = true; // to show all available platforms since rasters cannot be selected here

            } 

            // The checks are not exclusive: a context matching several types goes through each
            // branch in turn, and later branches overwrite earlier results. A data logger leaves
            // onlyCalcVariables false, so Riapp origins are filtered out.
            if (WorkingContext is IDataLogger dataLogger) {
                signalOriginsAcq = dataLogger.Origins;
                var container = dataLogger as IRasterContainer;
                rasterContainers = container.AsSingleEnumerable();
                SelectedRasterContainer = container;
            }

            // For example, a raster on an ordinary platform drops any Riapp origins, while the
            // acquisition and recorder contexts keep them.
            if (!onlyCalcVariables)
            {
                signalOriginsAcq = signalOriginsAcq.Where(orig => orig.Characteristic != VariableCharacteristic.Riapp);
            }

            // The same origin appears once for each signal it has in different rasters. Distinct
            // keeps Dictionary.Add in FillControl from throwing.
            var distinctOrigins = signalOriginsAcq.Distinct();
            FillControl(distinctOrigins, rasterContainers);

        }

        /// <summary>
        /// Clears the arrows and sortAscending but keeps sortedColumn and sortedRaster. A later
        /// click on the same header then computes !true || !false = true and sorts ascending.
        /// </summary>
        void ResetSortedColumn() {
            foreach (var col in Grid.Columns.OfType<SortableColumn>()) {
                col.Direction = SortDirection.None;
            }
            sortAscending = false;
        }

        /// <summary>
        /// Sets the header arrows, chooses a comparer, stores the sort state here and on the
        /// acquisition, and rebuilds the rows in sorted order.
        /// </summary>
        void SetSortedColumn(ColumnTypes sortedColumnNew, IRaster sortRaster, bool ascending) {

            var dir = ascending ? SortDirection.Ascending : SortDirection.Descending;
            IComparer<VariableInfo> com1;
            foreach (var col in Grid.Columns.OfType<SortableColumn>()) {
                col.Direction = col.ColumnType == sortedColumnNew
                    ? dir
                    : SortDirection.None;
            }

            // A Rasters column sorts by the given raster, so several raster columns can each sort
            // on their own raster.
            com1 = (sortedColumnNew == ColumnTypes.Rasters)
            ? VariableInfo.GetRasterComparer(sortRaster, ascending)
            : VariableInfo.GetComparer(sortedColumnNew, ascending);

            sortAscending = ascending;
            sortedRaster = sortRaster;
            sortedColumn = sortedColumnNew;

            // Only these column types are stored on the acquisition. Any other type, such as
            // Rasters, keeps the default set below.
            ColumnTypes[] acceptedSortColumns = {
                ColumnTypes.Type,
                ColumnTypes.Connected,
                ColumnTypes.Active,
                ColumnTypes.Name,
                ColumnTypes.Platform,
                ColumnTypes.Recorded
            };
            // default sorting order
            Acquisition.SortedColumn = 4;
            Acquisition.SortAscending = true;

            if (acceptedSortColumns.Contains(sortedColumnNew))
            {
                // Stores the enum's integer value; SortListView casts it back.
                Acquisition.SortedColumn = (int)sortedColumnNew;
                Acquisition.SortAscending = ascending;
            }

            // Rows that compare equal are ordered by name, ascending.
            var com2 = VariableInfo.GetComparer(ColumnTypes.Name, true);
            // OrderBy is stable. Assigning through Variables raises the notification, and coll now
            // refers to the sorted collection.
            Variables = new ObservableCollection<VariableInfo>(coll.OrderBy(v => v, com1).ThenBy(v => v, com2));
        }

        /// <summary>
        /// A context action on a row outside the selection affects only that row. On a selected row
        /// it affects the whole selection. For example, with rows A and B selected, clicking C
        /// gives {C} and clicking A gives {A, B}.
        /// </summary>
        IEnumerable<VariableInfo> GetWorkingItems(VariableInfo clickedItem) {
            if (!SelectedItems.Contains(clickedItem)) {
                return clickedItem.AsSingleEnumerable();
            } else {
                return SelectedItems.Cast<VariableInfo>();
            }
        }

        /// <summary>
        /// With a recorder, "adding" means recording existing signals; otherwise new signals are
        /// created in the raster.
        /// </summary>
        public void AddSignals(IRaster raster, VariableInfo clickedItem) {
            if (SelectedRecorder == null) {
                CreateSignals(raster, clickedItem);
            } else {
                AddSignalsToRecorder(raster, clickedItem);
            }
        }

        private void CreateSignals(IRaster raster, VariableInfo clickedItem) {
            IEnumerable<ISignalOrigin> origins = GetWorkingItems(clickedItem).Select(item => item.SignalOrigin);

            var oldSignalCount = clickedItem.SignalOrigin.Signals.Count;
            // The copy flag depends on the Ctrl keys or on the clicked row having no signals yet;
            // the other selected rows are not checked.
            var isCopy = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || oldSignalCount == 0;

            ConfigurationServices.AskCreateSignals(origins, raster, isCopy);
            // Creating signals can change which rasters the calculated variables can use, so their
            // rows are refreshed.
            UpdateCalculatedVariablesRasters();
        }

        private void AddSignalsToRecorder(IRaster raster, VariableInfo clickedItem) {
            // Only VariableInfoRec rows take part; those are the rows built while a recorder was
            // selected.
            foreach (var info in GetWorkingItems(clickedItem).OfType<VariableInfoRec>()) {
                info.AddSignal(raster);
            }
        }

        /// <summary>
        /// Used when a confirmation is refused. The row's property change is queued on the
        /// dispatcher, so it runs after the current input handling and the bindings re-read the
        /// unchanged model values.
        /// </summary>
        private void RestoreItem(VariableInfo item) {
            if (item != null) {
                Action action = item.RaisePropertyChanged;
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
            }
        }

        private void UpdateCalculatedVariablesRasters() {
            foreach (var varInfo in coll.Where(vi => vi.SignalOrigin.IsCalculated)) {
                varInfo.UpdateAvailableRasters();
            }
        }

        public void AddSelectedSignalsToRecorder(IRecorder recorder) {
            // Adds every signal of each selected origin, in all rasters.
            foreach (var signal in SelectedItems.Cast<VariableInfo>().SelectMany(info => info.SignalOrigin.Signals)) {
                recorder.AddSignal(signal);
            }
        }

        public void RemoveSelectedSignalsFromRecorder(IRecorder recorder) {
            foreach (var signal in SelectedItems.Cast<VariableInfo>().SelectMany(info => info.SignalOrigin.Signals)) {
                recorder.RemoveSignal(signal);
            }
        }

        public void SetActiveState(VariableInfo clickedItem, bool activate) {
            var signalOrigins = GetWorkingItems(clickedItem).Select(varInfo => varInfo.SignalOrigin);

            // Calculated rows are refreshed only when the service accepts the change; a refusal
            // restores the clicked row's display.
            if (activate ? ConfigurationServices.AskActivateVariables(signalOrigins) : ConfigurationServices.AskDeactivateVariables(signalOrigins)) {
                UpdateCalculatedVariablesRasters();
            } else {
                RestoreItem(clickedItem);
            }
        }

        /// <summary>
        /// Requires SelectedRecorder to be non-null. Each affected row found in origins is
        /// refreshed after its recorded state changes.
        /// </summary>
        public void SetRecordedState(VariableInfo clickedItem, bool recorded) {
            var signalOrigins = GetWorkingItems(clickedItem).Select(varInfo => varInfo.SignalOrigin);
            foreach (var signalOrigin in signalOrigins) {
                SelectedRecorder.SetOriginRecorded(signalOrigin, recorded);
                if (origins.TryGetValue(signalOrigin, out VariableInfo varInfo)) {
                    varInfo.RaisePropertyChanged();
                }
            }
        }

        public void RemoveSignals(IRaster raster, VariableInfo clickedItem) {
            // A raster group is expanded to its member rasters; any other raster stands for
            // itself.
            var rasters = (raster is IRasterGroup rGroup && rGroup.Rasters is IEnumerable<IRaster> rasters2) ? rasters2 : raster.AsSingleEnumerable();
            // Keeps only those signals of the working rows that live in the chosen rasters. For
            // example, an origin with signals in R1 and R2, removed from R1, loses only its R1
            // signal.
            var signals = GetWorkingItems(clickedItem).SelectMany(item => item.SignalOrigin.Signals, (item, signal) => new { item, signal })
                     .Where(b => rasters.Contains(b.signal.Raster)).Select(b => b.signal);

            if (SelectedRecorder == null) {
                // The deferred query is copied into a list before it is passed to the service.
                AskRemoveSignals(new List<ISignal>(signals), clickedItem);
            } else {
                foreach (var signal in signals) {
                    SelectedRecorder.RemoveSignal(signal);
                }
            }
        }

        /// <summary>
        /// clickedItem is null when called from RemoveSelectedVariables; RestoreItem then does
        /// nothing.
        /// </summary>
        private void AskRemoveSignals(IEnumerable<ISignal> signals, VariableInfo clickedItem) {
            if (ConfigurationServices.AskRemoveSignals(signals)) {
                UpdateCalculatedVariablesRasters();
            } else {
                RestoreItem(clickedItem);
            }
        }

        public void RemoveSelectedVariables() {
            // Every signal of every selected origin in any raster, unlike RemoveSignals, which is
            // limited to one raster.
            var selectedSignals = SelectedItems.Cast<VariableInfo>().SelectMany(item => item.SignalOrigin.Signals, (item, signal) => signal);
            if (SelectedRecorder == null) {
                AskRemoveSignals(new List<ISignal>(selectedSignals), null);
            } else {
                // The list copy means the loop no longer reads SelectedItems while removals take
                // rows out of the view.
                foreach (var signal in new List<ISignal>(selectedSignals)) {
                    SelectedRecorder.RemoveSignal(signal);
                }
            }
        }

        public void StartDrag() {
            // The raster name is passed along only when the context is a raster; otherwise it is
            // empty.
            var rasterExtension = WorkingContext is IRaster ? (WorkingContext as IRaster).Name : string.Empty;
            var vm = ServiceAccess.GetService<IVariablesManagement>();
            IEnumerable<SignalIdentifier> selected = SelectedItems.OfType<VariableInfo>().Select(item => {
                IVariable variable = ((ISignalOriginInternal)item.SignalOrigin).Variable;
                return new SignalIdentifier(vm.IdentifierConverter.FromVariable(variable), rasterExtension);
            });
            // DoDragDrop blocks until the drag ends, so the flag covers the whole drag, during
            // which this view's own drag handlers reject the drop.
            dragFromHere = true;
            IDataObject data = vm.DataObjectConverter.FromSignalIdentifier(selected);
            DragDrop.DoDragDrop(this, data, DragDropEffects.Copy | DragDropEffects.Link);
            dragFromHere = false;
        }

        /// <summary>
        /// New platforms get a raster subscription. For removed platforms, their checkbox columns
        /// are dropped, the subscription is ended, and their rows are removed, unhooked and
        /// disposed. Acquisition and recorder contexts, which show every platform, are then
        /// refilled completely.
        /// </summary>
        private void OnPlatformsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.NewItems != null) {
                foreach (IPlatform platform in e.NewItems) {
                    platform.Rasters.RegisterCollectionChanged(OnRastersCollectionChanged);
                }
            }

            if (e.OldItems != null) {
                foreach (IPlatform platform in e.OldItems) {
                    // Copied into a local for the lambda below.
                    var pl = platform;
                    Grid.Columns.RemoveItems(col => col is MultiCheckBoxColumn && ((MultiCheckBoxColumn)col).RasterContainer.Platform == pl);
                    platform.Rasters.UnregisterCollectionChanged(OnRastersCollectionChanged);

                    // Iterates backwards so that RemoveAt does not shift the indices still to be
                    // visited.
                    for (int i = coll.Count - 1; i >= 0; --i) {
                        var info = coll[i];
                        if (info.Platform == platform) {
                            coll.RemoveAt(i);
                            origins.Remove(info.SignalOrigin);
                            ((ISignalOriginInternal)info.SignalOrigin).Removed -= OnSignalOriginRemoved;
                            info.Dispose();
                        }
                    }
                }
            }

            if (WorkingContext is IAcquisition or IRecorder) {
                DisplaySignals();
            }
        }

        /// <summary>
        /// The local coll shadows the field and holds the grid columns; the field is reached
        /// through this.coll.
        /// </summary>
        private void OnRastersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // recreate columns to update the items source
            var coll = Grid.Columns;
            for (int i = 0; i < coll.Count; ++i) {
                var col = coll[i] as MultiCheckBoxColumn;
                // The sender is compared by reference with each checkbox column's platform raster
                // collection.
                if (col != null && col.Platform.Rasters == sender) {
                    col.Dispose();
                    // The column is replaced at the same index, so the column order is kept.
                    coll[i] = CreateMultiCheckBoxColumn(col.RasterContainer);
                }
            }

            // Only additions refresh each row's available rasters.
            if (e.NewItems != null) {
                foreach (VariableInfo varInfo in this.coll) {
                    varInfo.UpdateAvailableRasters();
                }
            }
        }

        /// <summary>
        /// Changes to the recorder's signal list are routed to the same handlers as the
        /// configuration events. The temporary flag is not used by OnSignalAdded.
        /// </summary>
        private void OnRecorderSignalsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (e.NewItems != null) {
                foreach (ISignal signal in e.NewItems) {
                    OnSignalAdded(signal, false);
                }
            }

            if (e.OldItems != null) {
                foreach (ISignal signal in e.OldItems) {
                    OnSignalRemoving(signal);
                }
            }
        }

        private void NotifyChanged(string propName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each relevant property name on a container, recorder or acquisition re-announces
        /// EditingAllowed. The recorder's IsActive shows or collapses the whole list.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (sender is IRasterContainer && e.PropertyName == "ConfigurationEnabled") {
                NotifyChanged("EditingAllowed");
            }

            if (sender is IRecorder && e.PropertyName == "State") {
                NotifyChanged("EditingAllowed");
            }
            if (sender is IRecorder && e.PropertyName == "IsActive") {
                Visibility = (selectedRecorder.IsActive) ? Visibility.Visible : Visibility.Collapsed;
            }
            if (sender is IAcquisition && e.PropertyName == "IsMeasuring") {
                NotifyChanged("EditingAllowed");
            }
        }

        /// <summary>
        /// Adds a row for a new signal's origin when the origin is not shown yet and the signal
        /// fits WorkingContext. The row is appended unsorted, so the header arrows are cleared.
        /// </summary>
        private void OnSignalAdded(ISignal signal, bool temporary) {
            if (origins.ContainsKey(signal.Origin)) return;
            // Check what is displayed in variable list;       
            if (IsRelevantSignal(signal)) {
                var vi = SelectedRecorder == null
                    ? new VariableInfo(signal.Origin, signal.Origin.Platform, this)
                    : new VariableInfoRec(signal.Origin, signal.Origin.Platform, this);
                origins.Add(signal.Origin, vi);
                try {
                    coll.Add(vi);
                } catch (ArgumentException) { } // sometimes done by mistake from variable browser

                ((ISignalOriginInternal)signal.Origin).Removed += OnSignalOriginRemoved;
                ResetSortedColumn();
            }
        }

        /// <summary>
        /// Drops the row only when the signal leaving is its origin's last. Without a recorder, a
        /// count of 1 means only this signal remains; for example, an origin with signals in two
        /// rasters keeps its row. With a recorder, the row goes once no recorder signal still has
        /// the origin.
        /// </summary>
        private void OnSignalRemoving(ISignal signal) {
            ISignalOrigin origin = signal.Origin;
            if (RemoveEmpty && origins.TryGetValue(origin, out VariableInfo info)) {
                if (SelectedRecorder != null
                        ? SelectedRecorder.Signals.All(s => s.Origin != origin)
                        : origin.Signals.Count == 1) {
                    coll.Remove(info);
                    ((IDisposable)info).Dispose();
                    ((ISignalOriginInternal)origin).Removed -= OnSignalOriginRemoved;
                    origins.Remove(origin);
                }
            }
        }

        /// <summary>
        /// The selection is cleared before a bulk removal, so no removed row stays selected.
        /// </summary>
        private void OnPrepareRemoveSignals(ISignal[] signals) {
            SelectedItems.Clear();
        }

        /// <summary>
        /// Removes the row and its mapping and unhooks the handler; the row is not disposed here.
        /// </summary>
        private void OnSignalOriginRemoved(object sender, EventArgs e) {
            if (sender is ISignalOriginInternal origin && origins.TryGetValue(origin, out VariableInfo info)) {
                coll.Remove(info);
                origins.Remove(origin);
                origin.Removed -= OnSignalOriginRemoved;
            }
        }

        /// <summary>
        /// Each line adds one way a signal can match the working context, combined with OR. For
        /// example, with a raster group as context, a signal in one of the group's rasters is
        /// relevant.
        /// </summary>
        private bool IsRelevantSignal(ISignal signal) {
            bool relevant = false;
            var signalOrigin = signal.Origin as ISignalOriginInternal;

            relevant |= WorkingContext is IAcquisition && !(signalOrigin.RasterContainer is IDataLogger);
            relevant |= WorkingContext is IRaster && WorkingContext == signal.Raster;
            relevant |= WorkingContext is IRasterGroup group && group.Rasters.Contains(signal.Raster);
            relevant |= WorkingContext is IRecorder && WorkingContext == SelectedRecorder && SelectedRecorder.Signals.Contains(signal);
            relevant |= WorkingContext is ICalculatedVariablesPlatform && signalOrigin.IsCalculated;
            // Container contexts match non-calculated signals whose origin belongs to the
            // container, or that sit in a raster of one of its raster groups.
            if (WorkingContext is IRasterContainer container && !signalOrigin.IsCalculated) {
                relevant |= WorkingContext == signalOrigin.RasterContainer;
                relevant |= container.Rasters.OfType<IRasterGroup>().SelectMany(group => group.Rasters).Contains(signal.Raster);
            }
            return relevant;
        }

        /// <summary>
        /// Marking these keys handled stops the default navigation at the first and last rows and
        /// for left and right. Delete removes the selected variables only while editing is allowed.
        /// </summary>
        protected void OnPreviewKeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Up && SelectedIndex == 0
                || e.Key == Key.Down && SelectedIndex == Items.Count - 1
                || e.Key == Key.Left || e.Key == Key.Right) {
                e.Handled = true;
            }
            if (e.Key == Key.Delete && EditingAllowed) {
                RemoveSelectedVariables();
            }
        }

        /// <summary>
        /// Clicking the same column and raster again flips the direction; any other header starts
        /// ascending. For example, Name ascending, then Name again gives descending, and then Type
        /// gives ascending.
        /// </summary>
        public void OnHeaderClicked(object sender, RoutedEventArgs e) {
            GridViewColumnHeader header = (e.OriginalSource as DependencyObject).FindAncestor<GridViewColumnHeader>();
            if (header != null && header.Column is SortableColumn column && coll != null) {
                var col = header.Column as SortableColumn;
                IRaster raster = col.SortRaster;
                ColumnTypes colName = col.ColumnType;
                bool reopen = colName == sortedColumn && raster == sortedRaster;
                // When reopen is false the result is true; when reopen is true it is the negated
                // previous direction.
                sortAscending = !reopen || !sortAscending;
                SetSortedColumn(colName, raster, sortAscending);
            }
        }

        protected void OnDragEnter(object sender, DragEventArgs args) {
            // The working context decides the drop effect. Drags that started in this view, and
            // contexts without IDropSupport, get None.
            args.Effects = WorkingContext is IDropSupport dropSupport && !dragFromHere
                ? (DragDropEffects)dropSupport.OnDragEnter(sender, args)
                : DragDropEffects.None;
            args.Handled = true;
        }

        private void OnDragOver(object sender, DragEventArgs args) {
            args.Effects = WorkingContext is IDropSupport dropSupport && !dragFromHere
                ? (DragDropEffects)dropSupport.OnDragOver(sender, args)
                : DragDropEffects.None;
            args.Handled = true;
        }

        protected void OnDrop(object sender, DragEventArgs args) {
            // The drop is handed to the context. The event is marked handled only when the context
            // supports dropping.
            if (WorkingContext is IDropSupport dropSupport) {
                dropSupport.OnDrop(sender, args);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Builds the menu for ordinary signal lists: remove, select in browser, and, unless the
        /// context is a data logger, add-to and remove-from submenus with one entry per recorder.
        /// </summary>
        private void CreateSignalsListContextMenu(IExtensibleMenuItems items) {
            var ebRemove = items.AddButton();
            var ebSelectInVsb = items.AddButton();

            ebRemove.Caption = Properties.Resources.stringRemove;
            ebSelectInVsb.Caption = Properties.Resources.stringSelectInVsc;

            ebRemove.Execute = (_, _) => RemoveSelectedVariables();
            ebSelectInVsb.Execute = (_, _) => SelectInVariableBrowser();
            var isFull = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();
            var isSomethingSelected = SelectedItems.Cast<VariableInfo>().SelectMany(i => i.SignalOrigin.Signals).Any();

            // MFC
            ebRemove.IsEnabled = isFull && EditingAllowed && isSomethingSelected;
            ebSelectInVsb.IsEnabled = IsSingleItemSelected;

            if (SelectedDataLogger == null) {
                var ebGroupAdd = items.AddSubmenu(Properties.Resources.stringAddToRecorder);
                var ebGroupRemove = items.AddSubmenu(Properties.Resources.stringRemoveFromRecorder);
                // Sets a separator at index 2, which is after the two buttons added first.
                items.SetSeparator(2, true);

                foreach (var recorder in recorders) {
                    // add
                    var ebAdd = ebGroupAdd.AddButton();
                    ebAdd.Caption = recorder.Name;
                    ebAdd.UserData = recorder;
                    var selectedSignals = SelectedItems.Cast<VariableInfo>().SelectMany(info => info.SignalOrigin.Signals);
                    // Add is enabled when at least one selected signal is not yet in the recorder
                    // and its variable is recordable, and the recorder is Inactive.
                    var anySelectedSignalRecordable = selectedSignals.Any(sig => !recorder.Signals.Contains(sig) && Recorder.IsRecordable(((ISignalOriginInternal)sig.Origin).Variable));
                    ebAdd.IsEnabled = (recorder as IRecorderStateReceiver).State == RecorderState.Inactive && anySelectedSignalRecordable;
                    ebAdd.Execute = (_, _) => AddSelectedSignalsToRecorder(recorder);

                    // remove
                    var ebRem = ebGroupRemove.AddButton();
                    ebRem.Caption = recorder.Name;
                    ebRem.UserData = recorder;
                    // Remove is enabled only when there is a selection and every selected signal
                    // is already in the recorder, again only while the recorder is Inactive.
                    var allSelectedSignalsRecorded = selectedSignals.Any() && selectedSignals.All(sig => recorder.Signals.Contains(sig));
                    ebRem.IsEnabled = (recorder as IRecorderStateReceiver).State == RecorderState.Inactive && allSelectedSignalsRecorded;
                    ebRem.Execute = (_, _) => RemoveSelectedSignalsFromRecorder(recorder);
                }
            }
        }

        /// <summary>
        /// Menu used while a recorder is shown. Remove is blocked while the recorder is not
        /// Inactive or the product mode does not allow changes.
        /// </summary>
        private void CreateRecorderListContextMenu(IExtensibleMenuItems items, bool isRecording) {
            var ebRemove = items.AddButton();
            ebRemove.Caption = Properties.Resources.stringRemove;
            ebRemove.Execute = (_, _) => RemoveSelectedVariables();
            var ebSelectInVsb = items.AddButton();
            ebSelectInVsb.Caption = Properties.Resources.stringSelectInVsc;
            ebSelectInVsb.Execute = (_, _) => SelectInVariableBrowser();

            // MFC
            var isFull = ProductModeHelper.IsFullOrBusNavigatorStandaloneModeActive();

            ebRemove.IsEnabled = isFull && !isRecording;
            ebSelectInVsb.IsEnabled = IsSingleItemSelected;
        }

        /// <summary>
        /// The recorder menu is used only when the selected recorder exposes a state. An empty menu
        /// gives null, so callers show nothing.
        /// </summary>
        IExtensibleMenu GetContextMenu() {
            var menu = ServiceAccess.GetService<IExtensibleContextMenuService>().CreateMenu();
            if (SelectedRecorder is IRecorderStateReceiver recorder) {
                CreateRecorderListContextMenu(menu.Items, recorder.State != RecorderState.Inactive);
            } else {
                CreateSignalsListContextMenu(menu.Items);
            }
            return menu.Items.Count == 0 ? null : menu;
        }

        public void OnContextMenuOpening(object sender, ContextMenuEventArgs e) {
            // Right-clicking a row that is not selected makes it the only selection first, so the
            // menu and GetWorkingItems act on that row.
            if (sender is VariablesListViewItem item) {
                VariableInfo varInfo = item.DataContext as VariableInfo;
                if (!SelectedItems.Contains(varInfo)) {
                    Focus();
                    SelectedItems.Clear();
                    SelectedItems.Add(varInfo);
                }

                Point relativeMousePos = Mouse.GetPosition(this);
                // The menu is shown at screen coordinates, converted from the mouse position
                // relative to this view.
                Point absMousePos = this.PointToScreen(relativeMousePos);

                if (GetContextMenu() is IExtensibleMenu menu) {
                    menu.Show(Application.Current.MainWindow, (int)absMousePos.X, (int)absMousePos.Y);
                }
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e) {
            // simulate right click by keyboard - context menu key or Shift + F10
            if (e.Key == Key.Apps || (e.SystemKey == Key.F10 && Keyboard.Modifiers == ModifierKeys.Shift)) {
                // Shown at a fixed offset inside the selected row's container. Nothing happens
                // when that container or the menu is null.
                var item = ItemContainerGenerator.ContainerFromItem(SelectedItem) as ListViewItem;
                var menu = GetContextMenu();
                if (item != null && menu != null) {
                    Point pos = item.PointToScreen(new Point(30, 20));
                    menu.Show(Application.Current.MainWindow, (int)pos.X, (int)pos.Y);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Restores the sort stored on the acquisition. It falls back to Name ascending when the
        /// stored value is not a defined ColumnTypes, is Recorded without a recorder, or is
        /// Rasters, which needs a raster that is not stored. For example, an undefined stored value
        /// gives Name ascending.
        /// </summary>
        private void SortListView() {
            // anything ("not existing column" ==> default sorting will be activated) not recorded-related while there is no recorder
            ColumnTypes col =
                    (ColumnTypes)Acquisition.SortedColumn;
            if (Array.IndexOf((ColumnTypes[])Enum.GetValues(typeof(ColumnTypes)), col) == -1
                    || (SelectedRecorder == null && col == ColumnTypes.Recorded)
                    || col == ColumnTypes.Rasters) {
                col = ColumnTypes.Name;
                Acquisition.SortAscending = true;
            }
            Acquisition.SortedColumn = (int)col;
            SetSortedColumn(col, null, Acquisition.SortAscending);
        }

        /// <summary>
        /// The option handler stays subscribed only while the view is loaded, and OnUnloaded
        /// removes it again.
        /// </summary>
        public void OnLoaded(object sender, RoutedEventArgs e) {
            var vm = ServiceAccess.GetService<IVariablesManagement>();
            if (vm.Options != null) {
                vm.Options.OptionChanged += HandleVariablesManagementOptionChanged;
            }
        }

        public void OnUnloaded(object sender, RoutedEventArgs e) {
            var vm = ServiceAccess.GetService<IVariablesManagement>();
            if (vm.Options != null) {
                vm.Options.OptionChanged -= HandleVariablesManagementOptionChanged;
            }
        }
    }
}
