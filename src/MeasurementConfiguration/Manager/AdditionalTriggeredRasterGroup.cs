/*
 * Groups extra rasters that are derived from an existing triggered raster. It keeps that source
 * raster and shows its name in the property grid. The group can be removed only through the
 * IAdditionalRaster interface, and only while it has no signals. Removing it also removes its
 * derived child rasters.
 */
using System.ComponentModel;
using System.Linq;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.ControlDesk.VariablesManagementInterfaces.NG;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager
{
  internal class AdditionalTriggeredRasterGroup : TriggeredRasterGroup, IAdditionalRaster
  {
    private readonly ITriggeredRaster originalRaster;

    /// <summary>
    /// The group is attached to the given container, and the source raster is stored for
    /// OriginalRasterName and the explicit OriginalRaster.
    /// </summary>
    public AdditionalTriggeredRasterGroup(RasterContainer parent, ITriggeredRaster originalRaster)
      : base(parent)
      => this.originalRaster = originalRaster;

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_ORIGINAL_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_ORIGINAL_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [HelpID(343932989)]
    public string OriginalRasterName => this.originalRaster.Name;

    [Browsable(false)]
    IRaster IAdditionalRaster.OriginalRaster => this.originalRaster;

    /// <summary>
    /// This is an explicit interface implementation, so it is reachable only through an
    /// IAdditionalRaster reference. With signals present, nothing is removed and a NotRemoveRaster
    /// message reports their count.
    /// </summary>
    void IAdditionalRaster.Remove()
    {
      if (this.Signals.Count == 0)
      {
        RasterContainer parent = this.RasterContainer as RasterContainer;
        parent.UnregisterAdditionalRaster(this.Name);
        // Each child runs its own Remove, so a child that still holds signals stays in place and
        // shows its own message, while the group itself is still detached.
        foreach (IAdditionalRaster allChild in this.Rasters.OfType<IAdditionalRaster>())
          allChild.Remove();
        this.Parent.Remove(this);
        if (parent == null)
          return;
        // Hiding the group from the container's displayed collection comes last, after it is
        // detached from its parent.
        parent.DisplayedRastersCollection.Remove(this);
      }
      else
      {
        IMessage message = MessageHandlerAccess.MessageHandler.SubmitMessage(new NotRemoveRaster(this.Signals.Count), null, null);
        MessageHandlerAccess.MessageHandler.DisplayMessages(message, null, Resources.stringDisplayModuleName);
      }
    }
  }
}
