/*
 * Keeps the ordered list of an experiment's platforms, with the calculated-variables platform held
 * last, and drives their setup and teardown. PrepareMeasurementConfiguration starts configuration
 * in the shared serializer, queries the device's capture capabilities, adds a plain or multi-core
 * platform, restores its saved triggers and finishes configuration. ItemAdded attaches the
 * matching platform object from experiment platform access, and ItemRemoved disposes the platform.
 * The sequence handlers created in the constructor receive this collection and are disposed in
 * Dispose.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.BasicVarDesc;
using torneTec.Common;
using torneTec.Common.Events;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;
using torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.ServiceProvider;
using torneTec.Common.Types;
using torneTec.Common.Types.Collections;
using torneTec.Common.Types.Utilities;
using torneTec.COORDINAOTRINTERFACESLib2;
using torneTec.InterfaceDefinitions.PlatformManagement;
using torneTec.LegacyRasterService;
using torneTec.LegacyRasterService.Interfaces;
using torneTec.MeasurementConfiguration.Manager.CSC;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;
using torneTec.Common.VariableFramework.RasterService.Core;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Provider;
using torneTec.Common.VariableFramework.RasterService.Provider.Calculated;
using torneTec.ControlDeskSequenceController.Interfaces;

#endregion

namespace torneTec.MeasurementConfiguration.Manager
{
  internal class Platforms :
    MonitoredCollection<Platform>,
    IPlatforms,
    IPlatformsInternal,
    IDisposable
  {
    #region Private Types

    private readonly torneTec.InterfaceDefinitions.PlatformManagement.IExperimentPlatformAccess experimentPlatformAccess;

    private readonly Serializer serializer;

    private PublishVariableDescription sequencePublishVariableDescription;

    private WithdrawVariableDescription sequenceWithdrawVariableDescription;

    private ActivateVariableDescription sequenceActivateVariableDescription;

    private AddVariableDescription sequenceAddVariableDescription;

    private ReloadVariableDescription sequenceReloadVariableDescription;

    private ChangeTransportLayer sequenceChangeTransportLayer;

    private IVDVariableDescription calcVarDescLegacy;

    #endregion Private Types

    #region Public Properties

    public CalculatedVariablesPlatform CalculatedVariablesPlatform { get; private set; }

    /// <summary>
    /// Returns top-level platforms followed by the sub-platforms of every multi-core platform, so
    /// lookups by name also find sub-platforms. The query is lazy and reflects the collection at
    /// the time it is enumerated.
    /// </summary>
    public IEnumerable<Platform> AllPlatforms
    {
      get
      {
        IEnumerable<Platform> subPlatforms = from mp in this.OfType<MpPlatform>()
                                      from p in mp.Platforms
                                      select p;
        return this.Concat(subPlatforms);
      }
    }

    #endregion Public Properties

    #region Constructor

    public Platforms()
      : base()
    {
      // The serializer is shared with MeasurementSignalList and carries configuration state
      // between the start and finish calls below.
      this.serializer = MeasurementSignalList.Instance.Serializer;
      ServiceProvider sp = new ServiceProvider();
      this.experimentPlatformAccess = sp.GetService(typeof(torneTec.InterfaceDefinitions.PlatformManagement.IExperimentPlatformAccess).GUID)
      as torneTec.InterfaceDefinitions.PlatformManagement.IExperimentPlatformAccess;

      ISequenceController sc = ServiceAccess.GetService<ISequenceController>();

      this.sequencePublishVariableDescription = new PublishVariableDescription(sc, this);
      this.sequenceWithdrawVariableDescription = new WithdrawVariableDescription(sc, this);
      this.sequenceActivateVariableDescription = new ActivateVariableDescription(sc, this);
      this.sequenceAddVariableDescription = new AddVariableDescription(sc, this);
      this.sequenceReloadVariableDescription = new ReloadVariableDescription(sc, this);
      this.sequenceChangeTransportLayer = new ChangeTransportLayer(sc, this);
    }

    #endregion Constructor

    #region Methods

    #region methods of IPlatformsInternal

    void IPlatformsInternal.PrepareMeasurementConfiguration(
      string platformId,
      IVariableDescription varDesc,
      IRasterService rasterService,
      IAddRemoveRaster additionalRasterProvider)
    {
      this.serializer.StartPlatformConfiguration();

      // If the device does not implement ICaptureCapabilities, the ?. yields null, which maps to
      // Unknown like any other unmatched value; only Advanced and Simple carry over.
      RasterCapabilities rasterCapabilities = (ServiceAccess.GetService<torneTec.COORDINAOTRINTERFACESLib2._DeviceCoordinator>().QueryDeviceInterface(platformId) as ICaptureCapabilities)?.CaptureCapabilities switch
      {
        CaptureCapabilities.Advanced => RasterCapabilities.Advanced,
        CaptureCapabilities.Simple => RasterCapabilities.Simple,
        _ => RasterCapabilities.Unknown
      };

      // A multi-core description gets an MpPlatform with sub-platforms; any other description gets
      // a single Platform.
      if (varDesc.IsMultiCore)
      {
        this.AddMpPlatform(platformId, rasterCapabilities, varDesc, rasterService, additionalRasterProvider);
      }
      else
      {
        this.AddPlatform(platformId, rasterCapabilities, rasterService, additionalRasterProvider);
      }

      // Finishing runs after the add so that the finish step can tell whether a platform with this
      // id now exists.
      this.ConfigurationFinished(platformId);
    }

    void IPlatformsInternal.WithdrawVariableDescription(string platformId)
    {
      // The removal is bracketed by the VO scope calls. Because AllPlatforms is searched,
      // platformId may also name a sub-platform.
      MeasurementSignalList.BeginVoScope();
      this.AllPlatforms.FirstOrDefault(p => p.Name == platformId).Remove();
      MeasurementSignalList.EndVoScope();
    }

    #endregion methods of IPlatformsInternal

    #region Public Methods

    /// <summary>
    /// Builds a raster service from a static provider over the calculated-variables container and a
    /// dynamic provider over the selected rasters. The service is then registered with the legacy
    /// raster service under the legacy calculated description, and the calculated platform is
    /// appended. A legacy raster service is created and registered first if none is available.
    /// </summary>
    public IRasterService AddCalculatedVariablesPlatform()
    {
      IVariablesManagement vm = ServiceAccess.GetService<IVariablesManagement>();
      var calcVarsContainer = vm.ActiveExperiment.CalculatedVariables;
      var selectedRastersProvider = new SelectedRastersProvider();

      var rasterProviders = new IRasterProvider[]
      {
        CalculatedStaticRasterProviderFactory.CreateDefaultProvider(calcVarsContainer),
        new CalculatedDynamicRasterProvider(selectedRastersProvider)
      };

      var ret = new torneTec.Common.VariableFramework.RasterService.Core.RasterService(rasterProviders);

      var legacyRasterService = ServiceAccess.GetService<ILegacyRasterService>();
      if (legacyRasterService == null)
      {
        legacyRasterService = new torneTec.LegacyRasterService.LegacyRasterService(vm);
        ServiceAccess.RegisterService<ILegacyRasterService>(legacyRasterService);
      }


      // The legacy description is kept so that RemoveCalculatedVariablesPlatform can unregister
      // the same object.
      this.calcVarDescLegacy = vm.ActiveExperiment.CalculatedVariablesLegacy;
      (legacyRasterService as ILegacyRasterServiceConfigurator).Add(this.calcVarDescLegacy, ret);
      this.CalculatedVariablesPlatform = new CalculatedVariablesPlatform(this, ret, calcVarsContainer);
      // Add appends, so this platform sits last; AddPlatform and AddMpPlatform insert before it.
      this.Add(this.CalculatedVariablesPlatform);

      this.serializer.FinishCalculatedPlatformConfiguration();

      return ret;
    }

    /// <summary>
    /// Reverses AddCalculatedVariablesPlatform: it unregisters from the legacy service, removes the
    /// platform (ItemRemoved disposes it) and clears both references.
    /// </summary>
    public void RemoveCalculatedVariablesPlatform()
    {
      IVariablesManagement vm = ServiceAccess.GetService<IVariablesManagement>();
      (ServiceAccess.GetService<ILegacyRasterService>() as ILegacyRasterServiceConfigurator).Remove(this.calcVarDescLegacy);
      this.calcVarDescLegacy = null;

      this.Remove(this.CalculatedVariablesPlatform);

      this.CalculatedVariablesPlatform = null;
    }


    /// <summary>
    /// Links a platform to the platform object of the same name when one exists; otherwise
    /// PlatformObject is left untouched.
    /// </summary>
    protected override void ItemAdded(Platform platform)
    {
      IPlatformObject po = this.experimentPlatformAccess.GetPlatform(platform.Name);
      if (po != null)
      {
        platform.PlatformObject = po;
      }
    }

    protected override void ItemRemoved(Platform platform)
    {
      platform.Dispose();
    }

    #endregion Public Methods

    #region Methods of IPlatforms

    IEnumerator<IPlatform> IEnumerable<IPlatform>.GetEnumerator()
    {
      foreach (var x in this)
        yield return x;
    }

    /// <summary>
    /// Accepts an int index or a string name. A name not found among the top-level platforms
    /// returns null, and any other argument type throws ArgumentException.
    /// </summary>
    public IPlatform Item(object item)
    {
      if (item is int)
      {
        return this[(int)item];
      }
      else if (item is string)
      {
        return ((IEnumerable<Platform>)this).FirstOrDefault(platform => platform.Name == item as string);
      }
      throw new ArgumentException();
    }

    /// <summary>
    /// Checks top-level platforms only; sub-platforms of multi-core platforms are not included.
    /// </summary>
    public bool Contains(string name)
    {
      return ((IEnumerable<IPlatform>)this).Any(platform => platform.Name == name);
    }
    #endregion Methods of IPlatforms

    #endregion Methods

    #region Internal Methods

    #region methods of IOrigamiPlatforms

    public MpPlatform AddMpPlatform(
      string platformName,
      RasterCapabilities capabilities,
      IVariableDescription varDesc,
      IRasterService rasterService,
      IAddRemoveRaster additionalRasterProvider)
    {
      // Insert at Count - 1 places the new platform just before the current last item; for
      // example, with two items it goes to index 1 and the former index-1 item moves to index 2.
      MpPlatform ret = new MpPlatform(platformName, this, capabilities, rasterService, additionalRasterProvider);

      /* Calc Platform muss auf jeden Fall die letzte bleiben*/
      this.Insert(this.Count - 1, ret);
      // Saved triggers for this platform are restored right after insertion, followed by the
      // duration and sample-count triggers.
      this.serializer.DeserializePlatformTriggers(ret);

      this.serializer.DeserializeDurationTriggers();
      this.serializer.DeserializeSampleCountTriggers();

      // IsMultiCore is checked again here, so a description that is not multi-core yields an
      // MpPlatform with no sub-platforms. Each sub-description adds one sub-platform named by its
      // member platform id.
      if (varDesc.IsMultiCore)
      {
        foreach (ISubVariableDescription sub in varDesc.SubVariableDescriptions)
        {
          string subPlatformName = sub.MemberPlatformId;
          ret.AddSubPlatform(subPlatformName, sub.VarDescWrapper);
        }
      }
      return ret;
    }

    public Platform AddPlatform(
      string platformName,
      RasterCapabilities capabilities,
      IRasterService rasterService,
      IAddRemoveRaster additionalRasterProvider)
    {
      Platform ret = new Platform(platformName, this, capabilities, rasterService, additionalRasterProvider);

      /* Calc Platform muss auf jeden Fall die letzte bleiben*/
      this.Insert(this.Count - 1, ret);

      this.serializer.DeserializePlatformTriggers(ret);

      this.serializer.DeserializeDurationTriggers();
      this.serializer.DeserializeSampleCountTriggers();

      // Rasters are added only after this platform's triggers have been deserialized.
      ret.AddRasters();
      return ret;
    }

    private void ConfigurationFinished(string platformId)
    {
      // Passes the id to the serializer only when a top-level platform with that name exists;
      // otherwise the parameterless finish is called. The configuration-finished event is raised
      // in both cases.
      if (((IEnumerable<Platform>)this).FirstOrDefault(p => p.Name == platformId) != null)
      {
        this.serializer.FinishPlatformConfiguration(platformId);
      }
      else
      {
        this.serializer.FinishPlatformConfiguration();
      }
      MeasurementSignalList.Instance.RaiseConfigurationFinished(platformId);
    }

    void IPlatformsInternal.ConfigurationStarting(string platformId)
    {
      this.serializer.StartPlatformConfiguration(platformId);
    }

    /// <summary>
    /// Cleanup only ends any pending platform configuration in the serializer.
    /// </summary>
    void IPlatformsInternal.Cleanup()
    {
      this.serializer.FinishPlatformConfiguration();
    }

    #endregion

    /// <summary>
    /// Disposes the six sequence handlers; the platforms themselves are not disposed here.
    /// </summary>
    public void Dispose()
    {
      this.sequencePublishVariableDescription.Dispose();
      this.sequenceWithdrawVariableDescription.Dispose();
      this.sequenceChangeTransportLayer.Dispose();
      this.sequenceActivateVariableDescription.Dispose();
      this.sequenceAddVariableDescription.Dispose();
      this.sequenceReloadVariableDescription.Dispose();
    }
    #endregion
  }
}
