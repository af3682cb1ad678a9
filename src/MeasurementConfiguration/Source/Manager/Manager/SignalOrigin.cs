/*
 * Groups the measurement signals of one variable inside a raster container and decides which
 * raster each signal samples in. The constructor turns the legacy variable object into a modern
 * variable identifier, and most later lookups resolve the variable again from that identifier.
 * Signals are created on demand from a raster name or from a chosen default raster, and the
 * variable's measured state is switched when the first signal arrives or the last leaves. The
 * display name, the set of valid rasters and the raster source platform are cached in fields.
 * UpdateIdentifier, UpdateAvailableRasters and RasterSourceChanged clear those caches, and change
 * notifications from the base collection and from the signals are re-raised through this object's
 * PropertyChanged event.
 */
using torneTec.Common.BasicVarDesc;
using torneTec.Common.DataTypes;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.PlatformServices;
using torneTec.Common.Types.Collections;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.RasterService.Interfaces;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using IRasterGroup = torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.Common.VariableFramework.VariableDescriptionModel.Identifier;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDesk.VariablesManagementInterfaces.StateManager;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Manager
{
    internal partial class SignalOrigin : MonitoredCollection<ISignalInternal>, ISignals, IEnumerable<ISignal>, ISignalOriginInternal, ISignalOrigin, INotifyPropertyChanged
    {
        /// <summary>
        /// Stored only when the container's UseVO is set and null otherwise; a null value stops
        /// ItemAdded and ItemRemoved from touching the measured state.
        /// </summary>
        private readonly _VariableObject vo;
        private readonly IVariablesManagement vm;
        private readonly Platform platform;
        private readonly IRasterContainer rasterContainer;
        /// <summary>
        /// Lazily built set of the rasters the raster service reports for the variable, filled by
        /// IsValidRaster and reset to null by UpdateAvailableRasters.
        /// </summary>
        private HashSet<IRaster> availableRasters;
        private bool active;
        /// <summary>
        /// Cached result of RasterSourcePlatform; UpdateAvailableRasters and RasterSourceChanged
        /// reset it so the next read looks it up again.
        /// </summary>
        private IPlatform rasterSourcePlatform;
        /// <summary>
        /// Cached path text; UpdateIdentifier resets it to null so the next read of DisplayName
        /// rebuilds it from the new identifier.
        /// </summary>
        private string displayName;

        /// <summary>
        /// The constructor indexes this map with the legacy variable type, so a type missing here
        /// throws KeyNotFoundException during construction.
        /// </summary>
        public static readonly Dictionary<VDVariableTypeConstants, VariableCharacteristic> MapTypes = new Dictionary<VDVariableTypeConstants, VariableCharacteristic>()
        {
          { VDVariableTypeConstants.VD_REAL, VariableCharacteristic.Real },
          { VDVariableTypeConstants.VD_CHAR, VariableCharacteristic.Char },
          { VDVariableTypeConstants.VD_UCHAR, VariableCharacteristic.Uchar },
          { VDVariableTypeConstants.VD_INT, VariableCharacteristic.Int },
          { VDVariableTypeConstants.VD_UINT, VariableCharacteristic.Uint },
          { VDVariableTypeConstants.VD_SHORT, VariableCharacteristic.Short },
          { VDVariableTypeConstants.VD_USHORT, VariableCharacteristic.Ushort },
          { VDVariableTypeConstants.VD_LONG, VariableCharacteristic.Long },
          { VDVariableTypeConstants.VD_ULONG, VariableCharacteristic.Ulong },
          { VDVariableTypeConstants.VD_STRING, VariableCharacteristic.String },
          { VDVariableTypeConstants.VD_LONGLONG, VariableCharacteristic.Longlong },
          { VDVariableTypeConstants.VD_ULONGLONG, VariableCharacteristic.Ulonglong },
          { VDVariableTypeConstants.VD_CONJUGATE_COMPLEX_REAL, VariableCharacteristic.Complex },
          { VDVariableTypeConstants.VD_CONJUGATE_COMPLEX_CHAR, VariableCharacteristic.ComplexChar },
          { VDVariableTypeConstants.VD_CONJUGATE_COMPLEX_UCHAR, VariableCharacteristic.ComplexUchar },
          { VDVariableTypeConstants.VD_CONJUGATE_COMPLEX_SHORT, VariableCharacteristic.ComplexShort },
          { VDVariableTypeConstants.VD_CONJUGATE_COMPLEX_USHORT, VariableCharacteristic.ComplexUshort }
        };

      public Platform Platform
      {
        get { return platform; }
      }

      public _VariableObject VO
      {
        get { return vo; }
      }

      public IVariable Variable
      {
        get
        {
          // The variable is resolved from the current identifier on every read, so it follows
          // UpdateIdentifier; the TryResolve return value is not checked, and the caller gets
          // whatever the out parameter holds.
          IVariableIdentifierConverter idConv = vm.IdentifierConverter;
          IVariable variable = null;
          VariableIdentifier id = VariableIdentifier;
          idConv.TryResolve(ref id, out variable);
          return variable;
        }
      }

      public IRasterContainer RasterContainer
      {
        get { return rasterContainer; }
      }

      public Pair<IRasterContainer, VariableIdentifier> Key
      {
        // Built anew on each read because VariableIdentifier can be replaced through
        // UpdateIdentifier.
        get { return new Pair<IRasterContainer, VariableIdentifier>(rasterContainer, VariableIdentifier); }
      }

      private static IVariableStateManager VariableStateManager
      {
        // Fetched from the service locator on every access instead of using the vm field, which
        // lets the static members use it.
        get { return ServiceAccess.GetService<IVariablesManagement>().VariableStateManager; }
      }

      public bool IsConnected
      {
        // The null check comes first because GetConnectedState is only asked about a variable that
        // resolved.
        get { return Variable != null && VariableStateManager.GetConnectedState(Variable); }
      }

      public bool IsCalculated
      {
        get { return this.VariableIdentifier.IsCalculatedVariable; }
      }

      public event EventHandler Removed;

      public event PropertyChangedEventHandler PropertyChanged;

        public IRasterProvider CreateRasterProvider()
        {
            // Passes no default raster group and blocks on Result until the raster service
            // answers.
            IVariableRasterInfo variableRasterInfo = RasterContainer.RasterService.GetRasterInfo(Variable, null).Result;
            var usedRasters = Signals.Select(signal => signal.Raster);
            // Raster groups are matched to local rasters by name; hardware-polling rasters are
            // offered only when the platform already lists them.
            var availableRasters = variableRasterInfo.AvailableRasters.Select(ConvertFromRasterGroup)
                                    .Where(raster => raster.Type != RasterTypes.HardwarePolling || this.Platform.Rasters.Contains(raster));

            RasterProvider provider = new RasterProvider()
            {
                PlatformName = Platform.Name,
                VariableName = DisplayName,
                DefaultRaster = GetDefaultRaster(),
                AvailableRasters = new RastersCollection(availableRasters),
                UsedRasters = new RastersCollection(usedRasters)
            };
            return provider;
        }

      IPlatform ISignalOrigin.Platform
      {
        get { return platform; }
      }

      public VariableCharacteristic Characteristic { get; private set; }

      public string DisplayName
      {
        get
        {
          // Built once from the variable's path and reused until UpdateIdentifier clears it.
          if (this.displayName == null)
          {
            IdentifierFactory idFactory = new IdentifierFactory();
            IdentifierFormatter idFormatter = new IdentifierFormatter();
            this.displayName = idFormatter.ToPath(idFactory.FromVariable(this.Variable), true);
          }

          return this.displayName;
        }
      }

      public ISignals Signals
      {
        get { return this; }
      }

      public bool Active
      {
        get { return active; }
        // Every assignment notifies, switches each signal to the new value and marks the container
        // modified, even when the value does not change.
        set
        {
          this.active = value;
          RaisePropertyChanged("Active");
          foreach (ISignalInternal signal in this)
            signal.EnableSignal(this.active);
          this.RasterContainer.SetModified();
        }
      }

      public bool IsValid
      {
        get { return true; }
      }

      public IRasters SpecialRasters { get; private set; }

      public object VarDescVariable
      {
        get
        {
          return ServiceAccess.GetService<IVariablesManagement>().VarDescWrapperConverter.GetLegacyForModern(Variable);
        }
      }

      /// <summary>
      /// vo.Variable is cast to IVDVariable and used without a null check, so the legacy object
      /// must carry such a variable. The legacy variable is converted to a modern one to derive the
      /// identifier that the class keeps.
      /// </summary>
      public SignalOrigin(IRasterContainer rasterContainer, _VariableObject vo)
      {
        this.rasterContainer = rasterContainer;
        this.platform = rasterContainer.Platform as Platform;
        this.active = true;
        IVDVariable ivdVariable = vo.Variable as IVDVariable;
        vm = ServiceAccess.GetService<IVariablesManagement>();
        IVariable variablemodern = vm.VarDescWrapperConverter.GetModernForLegacy(ivdVariable);
        VariableIdentifier = vm.IdentifierConverter.FromVariable(variablemodern);
        Characteristic = MapTypes[ivdVariable.Type];

        if (this.rasterContainer.UseVO)
          this.vo = vo;
        // Change notifications from the base collection are re-raised through this class's own
        // PropertyChanged event, so listeners need to subscribe only once.
        base.PropertyChanged += new PropertyChangedEventHandler(OnBasePropertyChanged);
      }

      public IPlatform RasterSourcePlatform
      {
        get
        {
          if (rasterSourcePlatform != null)
          {
            return rasterSourcePlatform;
          }

          // Only calculated variables have a raster source; all others return null without caching
          // anything.
          if (!VariableIdentifier.IsCalculatedVariable)
          {
            return null;
          }

          if (!(Variable is ICalculatedVariable calculatedVariable))
          {
            return null;
          }

          IPlatformNameProvider platformNameProvider = ServiceAccess.GetService<IPlatformNameProvider>();
          // The platform is found by comparing each platform's Name with the ID the name provider
          // returns. A null match is not cached, so later reads repeat the lookup.
          string rasterSourceId = platformNameProvider.GetPlatformID(calculatedVariable.RasterSource);
          Platforms platforms = (Platforms)MeasurementSignalList.Instance.Acquisition.Platforms;
          rasterSourcePlatform = platforms.AllPlatforms.FirstOrDefault(p => p.Name == rasterSourceId);

          return rasterSourcePlatform;
        }
      }

      public VariableIdentifier VariableIdentifier { get; set; }

      public void UpdateIdentifier(VariableIdentifier identifierNew)
      {
        // Clearing displayName only forces a rebuild on the next read; UpdateDisplayName must be
        // called to notify listeners.
        VariableIdentifier = identifierNew;
        displayName = null;
      }

      public bool IsValidRaster(IRaster raster)
      {
        if (availableRasters == null)
        {
          // The first call fills the cache and blocks on the raster service result; later calls
          // reuse the set until UpdateAvailableRasters clears it.
          IEnumerable<IRasterGroup> allRasters = this.GetRasterInfoForVariable(this.Variable).Result.AvailableRasters;
          availableRasters = new HashSet<IRaster>(allRasters.Select(ConvertFromRasterGroup));
        }

        IAdditionalRaster addRaster = raster as IAdditionalRaster;

        // An additional raster counts as valid when its original raster is available.
        if (addRaster != null)
          raster = addRaster.OriginalRaster;

        return availableRasters.Contains(raster);
      }

      public void Remove()
      {
        // The loop ends only when Count reaches zero, so each this[0].Remove() call has to take
        // that signal out of this collection.
        while (Count > 0)
        {
          this[0].Remove();
        }

        Removed?.Invoke(this, new EventArgs());
      }

      protected override void ItemAdded(ISignalInternal signal)
      {
        // The first signal added while a legacy object is present marks the variable as measured;
        // with no VO the state is left alone.
        RaisePropertyChanged("Clients");
        signal.RegisterPropertyChanged(OnSignalChanged);

        if (Count == 1 && VO != null)
          VariableStateManager.SetMeasuredState(Variable, true);
      }

      /// <summary>
      /// Mirrors ItemAdded: removing the last signal clears the measured state when a legacy object
      /// is present.
      /// </summary>
      protected override void ItemRemoved(ISignalInternal signal)
      {
        RaisePropertyChanged("Clients");
        signal.UnregisterPropertyChanged(OnSignalChanged);

        if (Count == 0 && VO != null)
          VariableStateManager.SetMeasuredState(Variable, false);
      }

      private void OnSignalChanged(object sender, PropertyChangedEventArgs e)
      {
        // Only "Clients" changes of a signal are forwarded, under the same property name.
        if (e.PropertyName == "Clients")
        {
          RaisePropertyChanged("Clients");
        }
      }

      public ISignal Item(object item)
      {
        // A string selects the first signal whose raster has that name, and First throws
        // InvalidOperationException when none matches. An int selects by position, and any other
        // argument type throws ArgumentException.
        if (item is string rasterName)
        {
          return this.First<ISignal>(signal => signal.Raster.Name == rasterName);
        }
        if (item is int position)
        {
          return this[position];
        }

        throw new ArgumentException();
      }

      IEnumerator<ISignal> IEnumerable<ISignal>.GetEnumerator()
      {
        foreach (var item in this)
          yield return item;
      }

      /// <summary>
      /// An empty name picks the signal on the container's default raster, then any signal, and
      /// only then creates one on the default raster. A named raster is created as hardware polling
      /// on the platform when missing. An existing signal on it is reused, or else a new one is
      /// built on a matching valid raster, and ArgumentException is thrown when none matches.
      /// </summary>
      public ISignalInternal GetSignal(string rasterName, bool temporary)
      {
        ISignalInternal signal;
        bool signalAdded = false;
        if (string.IsNullOrEmpty(rasterName))
        {
          signal = this.FindBestSignal();

          if (signal == null)
          {
            IRaster defaultRaster = this.GetDefaultRaster();
            signal = new Signal(this, defaultRaster as IRasterInternal);
            signalAdded = true;
          }
        }
        else
        {
          // The parent platform is used when one exists, so a missing raster is inserted there and
          // not on a child platform.
          Platform plat = platform.ParentPlatform ?? platform;
          IEnumerable<IRaster> platformRasters = plat.Rasters.OfType<IRaster>();

          if (!platformRasters.Any(raster => raster.Name == rasterName))
          {
            plat.InsertHardwarePollingRaster(rasterName);
          }

          signal = this.FirstOrDefault<ISignalInternal>(s => s.Raster.Name == rasterName);

          if (signal == null)
          {
            IEnumerable<IRaster> allRastersOfOrigin = rasterContainer.Rasters.OfType<IRaster>();

            // For calculated variables the rasters of the raster source platform are also
            // candidates.
            if (this.RasterSourcePlatform != null)
            {
              allRastersOfOrigin = allRastersOfOrigin.Concat(this.RasterSourcePlatform.Rasters);
            }

            Func<IRaster, bool> isValidRaster = (r => MeasurementSignalList.Instance.IsValidRaster(this, r));
            IRasterInternal localRaster = allRastersOfOrigin.OfType<IRasterInternal>().FirstOrDefault(r => r.Name == rasterName && isValidRaster(r));

            if (localRaster == null)
              throw new ArgumentException();

            signal = new Signal(this, localRaster);
            signalAdded = true;
          }
        }

        if (signalAdded)
        {
          // When exactly one signal is present, Active is set to true, which enables every signal
          // and marks the container modified before SignalAdded is raised.
          if (this.Count == 1)
            this.Active = true;
          MeasurementSignalList.Instance.RaiseSignalAdded(signal, temporary);
        }

        return signal;
      }

      /// <summary>
      /// Searches the container's rasters and then the platform's hardware-polling rasters for one
      /// whose name equals the group's name. Calculated variables fall back to the raster source
      /// platform, and the result is null when the group is null or no name matches.
      /// </summary>
      private IRasterInternal ConvertFromRasterGroup(IRasterGroup group)
      {
        IRasterInternal raster = this.RasterContainer.Rasters.OfType<IRasterInternal>()
                                     .Concat(this.Platform.HardwarePollingRasters)
                                     .Where(r => group != null && r != null && group.Name == r.Name)
                                     .FirstOrDefault();
        if (raster == null && IsCalculated && RasterSourcePlatform != null)
        {
          raster = RasterSourcePlatform.Rasters.OfType<IRasterInternal>().Where(r => group != null && r != null && group.Name == r.Name).FirstOrDefault();
        }
        return raster;
      }

      /// <summary>
      /// Value scalars and value arrays count as characteristics, and so does every string, lookup
      /// and axis variable. Other kinds, such as scalars whose Kind is not Value, do not.
      /// </summary>
      private static bool IsCharacteristic(IVariable variable)
      {
        switch (variable)
        {
          case IScalarVariable scalar when scalar.Kind == VariableKind.Value:
            return true;
          case IArrayVariable array when array.Kind == VariableKind.Value:
            return true;
          case IStringVariable _:
          case ILookupVariable _:
          case IAxis _:
            return true;
          default:
            return false;
        }
      }

      /// <summary>
      /// The container default is the starting choice. The raster service's first default group
      /// replaces it unless the container uses its default for parameters and the variable is a
      /// characteristic. For example, a service default group named "10ms" gives the container
      /// raster named "10ms", and if no raster has that name the conversion yields null.
      /// </summary>
      private IRaster GetDefaultRaster()
      {
        IRasterGroup defaultRaster = this.GetRasterInfoForVariable(this.Variable).Result.DefaultRasters.FirstOrDefault();
        IRaster rcDefaultRaster = this.RasterContainer.DefaultRaster;

        bool isTreatedAsCharacteristic = this.RasterContainer.UseDefaultRasterForParameters && IsCharacteristic(this.Variable);
        if (defaultRaster != null && !isTreatedAsCharacteristic)
        {
          rcDefaultRaster = this.ConvertFromRasterGroup(defaultRaster);
        }

        // A calculated variable with no raster yet falls back to the first raster of the
        // calculated-variables platform.
        if (this.IsCalculated && rcDefaultRaster == null)
        {
          Platforms pform = (Platforms)MeasurementSignalList.Instance.Acquisition.Platforms;
          rcDefaultRaster = pform.CalculatedVariablesPlatform.Rasters.OfType<IRaster>().FirstOrDefault();
        }

        if (rcDefaultRaster == null)
        {
          // The last fallback inserts a default hardware-polling raster, so a raster is still
          // returned after every earlier step finds none.
          rcDefaultRaster = this.Platform.InsertDefaultHardwarePollingRaster();
        }

        return rcDefaultRaster;
      }

      private IGenericRasterServiceResult<IVariableRasterInfo> GetRasterInfoForVariable(IVariable variable)
      {
        IRaster rcDefaultRaster = this.rasterContainer.DefaultRaster;
        // The container's default raster is passed to the platform's raster service as a group
        // hint, and the group lookup blocks on Result.
        IRasterGroup rasterContainerDefaultGroup = rcDefaultRaster != null ? this.rasterContainer.RasterService.GetRasterGroup(rcDefaultRaster.Name).Result : null;

        return this.Platform.RasterService.GetRasterInfo(variable, rasterContainerDefaultGroup);
      }

        public ISignalBuffer CreateSignalBuffer(IRasterInternal raster)
      {
        // The buffer is looked up by raster name on the legacy object, and the as-cast gives null
        // when the result is not an ISignalBuffer.
        return this.VO.GetSignalBuffer(raster.Name) as ISignalBuffer;
      }

      public ISignalInternal FindSignal(string rasterName)
      {
        if (!string.IsNullOrEmpty(rasterName))
        {
          return this.FirstOrDefault<ISignalInternal>(s => s.Raster.Name == rasterName);
        }

        return this.FindBestSignal();
      }

      /// <summary>
      /// Returns null only when the collection is empty.
      /// </summary>
      private ISignalInternal FindBestSignal()
      {
        IRaster defaultRaster = this.RasterContainer.DefaultRaster;
        return this.FirstOrDefault<ISignalInternal>(s => s.Raster == defaultRaster) ?? this.FirstOrDefault<ISignalInternal>();
      }

      public void UpdateDisplayName()
      {
        this.RaisePropertyChanged(nameof(DisplayName));
      }

      public void UpdateAvailableRasters()
      {
        this.availableRasters = null;
        this.rasterSourcePlatform = null;
        // An empty property name tells listeners that all properties may have changed, since both
        // caches were cleared.
        this.RaisePropertyChanged(string.Empty);
      }

      public void RaisePropertyChanged(string propertyName)
      {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }

      private void OnBasePropertyChanged(object sender, PropertyChangedEventArgs e)
      {
        // Forwards base collection notifications under the same property name.
        this.RaisePropertyChanged(e.PropertyName);
      }

      public void RasterSourceChanged(string idPlatformNew)
      {
        if (this.Signals.Any())
        {
          MeasurementSignalList measurementSignalList = MeasurementSignalList.Instance;
          // The old source platform and the signals sampled on it are captured before the cache is
          // cleared, since the next read of RasterSourcePlatform gives the new platform.
          IPlatform oldRasterSource = this.RasterSourcePlatform;

          List<ISignal> signalsToReplace = this.Signals.Where(sig => sig.Raster.Platform == oldRasterSource).ToList();
          this.rasterSourcePlatform = null;
          SignalIdentifier sigId = new SignalIdentifier(this.VariableIdentifier, String.Empty);
          Platforms platforms = (Platforms)measurementSignalList.Acquisition.Platforms;
          // A signal with an empty raster name is requested on the calculated-variables platform,
          // and it replaces each captured signal.
          ISignalInternal signal = measurementSignalList.SignalManager.GetSignal(platforms.CalculatedVariablesPlatform, sigId, false, true);

          // Signals whose platform name already equals the new ID are kept as they are.
          foreach (var sig in signalsToReplace.Where(s => s.Raster.Platform.Name != idPlatformNew))
          {
            ((ISignalModification)sig).Replace(signal);
          }

          this.RaisePropertyChanged("RasterSource");
        }
      }
    }
}
