/*
 * Wraps an existing triggered raster as an extra raster built from it. It keeps a reference to
 * that source raster and shows the source's name in the property grid. Removal goes ahead only
 * when no signals are assigned; otherwise the user gets a message.
 */
using System.ComponentModel;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager
{
  internal class AdditionalTriggeredRaster : TriggeredRaster, IAdditionalRaster
  {
    private readonly ITriggeredRaster originalRaster;

    /// <summary>
    /// The base is built from the new name plus the source raster, and the same source is kept for
    /// the OriginalRaster properties.
    /// </summary>
    public AdditionalTriggeredRaster(string additionalRaster, TriggeredRaster triggeredRaster)
      : base(additionalRaster, triggeredRaster) => this.originalRaster = triggeredRaster;

    [LocalizableDisplayName("MEASUREMENTCONFIGURATION_DISPLAYNAME_ORIGINAL_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableDescription("MEASUREMENTCONFIGURATION_DESCRIPTION_ORIGINAL_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [LocalizableCategory("MEASUREMENTCONFIGURATION_CATEGORY_RASTER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration")]
    [HelpID(343932987)]
    public string OriginalRasterName => this.originalRaster.Name;

    [Browsable(false)]
    public IRaster OriginalRaster => this.originalRaster;

    /// <summary>
    /// The signal count decides the whole path: with zero signals the raster is unregistered and
    /// detached, and otherwise nothing changes and a NotRemoveRaster message carries the count.
    /// </summary>
    public override void Remove()
    {
      if (this.Signals.Count == 0)
      {
        // Unregistering by name, hiding it, marking the container modified, detaching from the
        // parent, refreshing the signal manager's raster list and marking the experiment modified
        // together keep container, view and experiment in step.
        this.RasterContainer.UnregisterAdditionalRaster(this.Name);
        this.RasterContainer.DisplayedRastersCollection.Remove(this);
        this.RasterContainer.SetModified();
        this.Parent.Remove(this);
        MeasurementSignalList.Instance.SignalManager.UpdateAvailableRasters();
        ProjectExperiment.Instance.SetExperimentModified();
      }
      else
      {
        IMessage message = MessageHandlerAccess.MessageHandler.SubmitMessage(new NotRemoveRaster(this.Signals.Count), null, null);
        MessageHandlerAccess.MessageHandler.DisplayMessages(message, null, Resources.stringDisplayModuleName);
      }
    }
  }
}
