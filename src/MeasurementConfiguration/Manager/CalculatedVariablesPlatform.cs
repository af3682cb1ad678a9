/*
 * Provides the platform for calculated variables under the fixed id "__Calculated". The
 * constructor creates one raster per raster-service group and shows all of them. It then keeps
 * signals in step with the variable description model. When a calculated variable leaves its
 * group, its signal is deleted. When a variable's raster source changes, the signal origin is told
 * about it. Calculated rasters are collected into raster groups matched by name, and a group is
 * dropped when its last raster goes. Dispose undoes the model subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using torneTec.Common.Config;
using torneTec.Common.DataTypes;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.PlatformServices;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using IRasterGroup = torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer.IRasterGroup;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager
{
  internal class CalculatedVariablesPlatform : Platform, ICalculatedVariablesPlatform, IPlatform, IDisposable
  {
    /// <summary>
    /// This is the same text that the constructor passes to the base as the platform id.
    /// </summary>
    internal const string PlatformId = "__Calculated";
    private IVariableDescriptionContainer container;
    private MeasurementSignalList msl;

    public override object PropertyObject => null;

    public CalculatedVariablesPlatform(
      Platforms platforms,
      IRasterService rasterService,
      IVariableDescriptionContainer container)
      : base("__Calculated", platforms, RasterCapabilities.None, rasterService, null)
    {
      this.container = container;
      this.DisplayName = "Calculated";
      this.msl = MeasurementSignalList.Instance;
      // These handlers stay attached for the platform's lifetime, and Dispose must remove them.
      this.container.Model.EntityChanging += new EventHandler<EntityChangedEventArgs>(this.OnEntityChanging);
      this.container.Model.EntityChanged += new EventHandler<EntityChangedEventArgs>(this.OnEntityChanged);
      if (rasterService != null)
      {
        foreach (IRasterGroup group in rasterService.Groups.Result)
        {
          // Cyclic acquisition maps to CyclicRaster; any other acquisition type maps to
          // CommonTriggeredRaster.
          RasterTypes type = group.AcquisitionType == AcquisitionType.Cyclic ? RasterTypes.CyclicRaster : RasterTypes.CommonTriggeredRaster;
          // The cycle time comes from the group's first raster definition. First throws if a group
          // has no definitions, and Value throws if that cycle time is null.
          this.Rasters.AddRaster(group.Name, this, type, group.Rasters.First<IRasterDefinition>().CycleTime.Value);
        }
        this.AutoFillDisplayedRasters();
      }
    }

    /// <summary>
    /// Picks the first change in which both the old and the new entity are of type T, and returns
    /// the two cast to T.
    /// </summary>
    private (T oldEntity, T newEntity) GetOldAndNewEntity<T>(EntityChangedEventArgs e) where T : class, IVariableDescriptionEntity
    {
      ChangedEntity changedEntity = e.ChangedEntities.FirstOrDefault<ChangedEntity>(c => c.OldEntity is T && c.NewEntity is T);
      return (changedEntity.OldEntity as T, changedEntity.NewEntity as T);
    }

    private void OnEntityChanging(object sender, EntityChangedEventArgs e)
    {
      (IGroup oldGroup, IGroup newGroup) = this.GetOldAndNewEntity<IGroup>(e);
      ICalculatedVariable oldCalcVar = this.GetOldAndNewEntity<ICalculatedVariable>(e).oldEntity;
      // A deletion is recognised when the group loses exactly one variable. For example, an old
      // group of 5 and a new group of 4 gives 5 == 4 + 1, so the old calculated variable's signal
      // is deleted. A count of 5 against 5 returns early.
      if (oldGroup == null || newGroup == null || oldCalcVar == null || oldGroup.Variables.Count != newGroup.Variables.Count + 1)
        return;
      this.msl.SignalManager.DeleteCalculatedVariable(oldCalcVar);
    }

    private void OnEntityChanged(object sender, EntityChangedEventArgs e)
    {
      (ICalculatedVariable oldEntity, ICalculatedVariable newEntity) = this.GetOldAndNewEntity<ICalculatedVariable>(e);
      // Only changes that give a calculated variable a different raster source go on.
      if (oldEntity == null || newEntity == null || oldEntity.RasterSource == newEntity.RasterSource)
        return;
      // The new raster source is turned into a platform id. The null-conditional call skips the
      // update when the variable has no signal origin.
      string platformId = ServiceAccess.GetService<IPlatformNameProvider>().GetPlatformID(newEntity.RasterSource);
      this.msl.SignalManager.FindSignalOrigin(this, oldEntity)?.RasterSourceChanged(platformId);
    }

    public void AddCalculatedRaster(IRaster raster)
    {
      // The group is looked up by the raster's name; a new group is created only when no match
      // exists.
      RasterGroup obj = this.Rasters.FirstOrDefault<IRaster>(group => group.Name == raster.Name) as RasterGroup;
      if (obj == null)
      {
        obj = new RasterGroup(this);
        obj.Add(raster);
        // Cyclic rasters are inserted at index 0, so they come first; all other types are appended
        // after the existing rasters.
        int index = raster.Type != RasterTypes.CyclicRaster ? this.Rasters.Count : 0;
        this.Rasters.Insert(index, obj);
      }
      else
        obj.Add(raster);
    }

    public void RemoveCalculatedRaster(IRaster raster)
    {
      RasterGroup rasterGroup = this.Rasters.FirstOrDefault<IRaster>(group => group.Name == raster.Name) as RasterGroup;
      if (rasterGroup == null)
        return;
      // A group whose Rasters is not a RastersCollection is left unchanged.
      if (!(rasterGroup.Rasters is RastersCollection rasters))
        return;
      rasters.Remove(raster);
      // The group stays while other rasters remain. It is removed from both the raster list and
      // the displayed collection only once it becomes empty.
      if (rasters.Count != 0)
        return;
      this.Rasters.Remove(rasterGroup);
      this.DisplayedRastersCollection.Remove(rasterGroup);
    }

    public override void AutoFillDisplayedRasters()
    {
      // The displayed collection is cleared and then refilled, so it mirrors every raster in list
      // order, without duplicates.
      this.DisplayedRastersCollection.Clear();
      foreach (IRaster raster in (Collection<IRasterInternal>) this.Rasters)
        this.DisplayedRastersCollection.Add(raster);
    }

    public override DragDropEffects OnDragEnter(object sender, object args)
    {
      this.Effect = DragDropEffects.None;
      IEnumerable<SignalIdentifier> draggedVariables = MeasurementSignalList.GetDraggedVariables(args);
      // Link is offered only when at least one variable is dragged and all of them are calculated.
      // An empty drag stays None, because All returns true on an empty sequence.
      if (draggedVariables.Any<SignalIdentifier>() && draggedVariables.All<SignalIdentifier>(id => id.VariableIdentifier.IsCalculatedVariable))
        this.Effect = DragDropEffects.Link;
      return this.Effect;
    }

    public override void Dispose()
    {
      // A new delegate for the same instance and method compares equal, so this unsubscribes the
      // handlers added in the constructor.
      this.container.Model.EntityChanging -= new EventHandler<EntityChangedEventArgs>(this.OnEntityChanging);
      this.container.Model.EntityChanged -= new EventHandler<EntityChangedEventArgs>(this.OnEntityChanged);
      base.Dispose();
    }
  }
}
