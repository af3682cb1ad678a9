/*
 * Abstract base for the triggers of a measurement: it holds name, delay and enabled state, and
 * when one of these changes it marks the experiment and the raster container as modified. A change
 * of Delay or Enabled also restarts capture of the assigned triggered raster. Derived triggers
 * report firings through AddTriggerOccurrence, which keeps a pruned list of timestamps and can
 * append each one to a log file per trigger, and through RaiseTriggerOccurred, which calls the
 * subscribed clients. TriggerOccurred accepts only handlers whose target is an
 * ITriggerEventsClient, and every add or remove raises a Reset CollectionChanged so views of
 * Clients can refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;

using torneTec.Common.Automation;
using torneTec.Common.Configuration;
using torneTec.Common.Core;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.Visualization;
using torneTec.Visualization.PropertyGrid;

namespace torneTec.MeasurementConfiguration.Manager
{

  /// <summary>
  /// Exposes the trigger's events to COM clients through ITriggerComEvents.
  /// </summary>
  [ComSourceInterfaces(typeof(ITriggerComEvents))]
  abstract class Trigger : PropertyChangedBase, IUniqueKey, ITrigger, ITriggerEvents, ITriggerEventsClientInformation, INotifyCollectionChanged, IPropertyProvider, IDragSupport
  {
#region fields
    /// <summary>
    /// Backing store for Key.
    /// </summary>
    private readonly UniqueKeyProvider keyProvider = new UniqueKeyProvider();

    /// <summary>
    /// Local part of CanBeEnabled; the property also requires ConfigurationEnabled.
    /// </summary>
    private bool canBeEnabled = true;
    /// <summary>
    /// Starts as true, but the constructor sets it to EnabledDefaultValue.
    /// </summary>
    private bool enabled = true;
    /// <summary>
    /// Defaults to 0, which IsDefaultTrigger requires.
    /// </summary>
    private double delay;
    private string name;
    /// <summary>
    /// Raster as assigned; the Raster getter may return the group it belongs to instead.
    /// </summary>
    private IRaster raster;

    /// <summary>
    /// Timestamps in the order added, oldest first, so pruning can remove entries from the front.
    /// </summary>
    private readonly LinkedList<double> triggerOccurrences = new LinkedList<double>();

    /// <summary>
    /// Shared by all triggers; null or empty turns file logging off.
    /// </summary>
    private static readonly string LoggingDir;
#endregion


    /// <summary>
    /// Runs once for the type; if no settings service exists, LoggingDir stays null and nothing is
    /// logged.
    /// </summary>
    static Trigger()
    {
      IReadSettings settings = ServiceAccess.GetService<IReadSettings>();
      
      if (settings != null)
      {
        LoggingDir = settings.ReadString("MeasurementConfiguration", "TriggerEventsLogDir", null);
      }
    }

    /// <summary>
    /// Enabled is set before the handler is registered, so this first change does not restart
    /// capture; setting it to false never throws.
    /// </summary>
    protected Trigger()
    {
      Enabled = this.EnabledDefaultValue;
      this.RegisterPropertyChanged(OnTriggerPropertyChanged);
    }


#region ITrigger Members

    /// <summary>
    /// Clients are told before the experiment and raster container are marked modified.
    /// </summary>
    public virtual void Remove()
    {
      foreach (ITriggerEventsClient client in this.Clients)
      {
        client.TriggerRemoving(this);
      }

      ProjectExperiment.Instance.SetExperimentModified();
      this.SetRasterContainerModified();
    }

    [Browsable(false)]
    protected abstract string DefaultNamePrefix { get; }

    /// <summary>
    /// The pattern is anchored only at the start, so "Trigger 12" and "Trigger 12x" both match a
    /// prefix of "Trigger"; a null Name makes IsMatch throw.
    /// </summary>
    private bool HasDefaultName
    {
      get 
      {
        Regex defaultRegEx = new Regex("^" + this.DefaultNamePrefix + " [0-9]+");
        return defaultRegEx.IsMatch(this.Name);
      }
    }

    /// <summary>
    /// True only when all three hold: Enabled equals its default, Delay is exactly 0 and the name
    /// follows the default pattern.
    /// </summary>
    [Browsable(false)]
    public virtual bool IsDefaultTrigger
    {
      get
      {
        return (this.Enabled == this.EnabledDefaultValue) &&
               (this.Delay == 0) &&
               this.HasDefaultName;
      }
    }

    /// <summary>
    /// Triggers default to enabled only when the measurement does not run continuously.
    /// </summary>
    internal bool EnabledDefaultValue
    {
      get
      {
        return !MeasurementSignalList.Instance.GeneralProperties.MeasureContinuously;
      }
    }
#endregion

    /// <summary>
    /// Restarts the capture of the assigned triggered raster.
    /// Does nothing if the raster is measuring continuously or not triggered.
    /// </summary>
    /// <param name="propertyName">To determine if the raster is not captured it is necessary to provide the name of the 
    /// changed property.
    /// If this name is "Enabled", then Enabled is treated to be true and the capture is always restarted.</param>
    protected void RestartCapture(string propertyName)
    {
      // Passing "Enabled" restarts capture even when the trigger was just disabled, so switching
      // it off also takes effect.
      bool isPropertyEnabled = (propertyName == "Enabled");
      // Null when the raster is missing or not triggered, in which case nothing is restarted.
      ITriggeredRasterInternal triggeredRaster = this.Raster as ITriggeredRasterInternal;
      if ((this.Enabled || isPropertyEnabled) && 
          (triggeredRaster != null) && 
          (triggeredRaster.CaptureState != CaptureState.Undefined) && 
          (triggeredRaster.CaptureState != CaptureState.NotMeasuring))
      {
        triggeredRaster.AutoRestartCapture();
      }
    }

    /// <summary>
    /// Yields the base text, a colon and the name, e.g. "…: Trigger 1".
    /// </summary>
    public override string ToString()
    {
      return string.Format("{0}: {1}", base.ToString(), this.Name);
    }

    /// <summary>
    /// Does nothing when the raster is not an IRasterInternal or has no container.
    /// </summary>
    public void SetRasterContainerModified()
    {
      (this.Raster as IRasterInternal)?.RasterContainer?.SetModified();
    }

#region IUniqueKey implementation

    /// <summary>
    /// The internal setter lets the manager assign the key.
    /// </summary>
    [Browsable(false)]
    public UInt64 Key
    {
      get
      {
        return this.keyProvider.Key;
      }
      internal set
      {
       this.keyProvider.Key = value;
      }
    }
#endregion

    /// <summary>
    /// The getter returns the raster group that holds the stored raster when SignalManager finds
    /// one, so the value read can differ from the value set.
    /// </summary>
    [Browsable(false)]
    public IRaster Raster
    {
      get
      {
        IRaster configurationRaster = raster;
        if (raster != null)
        {
          IRasterGroup masterRasterGroup = MeasurementSignalList.Instance.SignalManager.GetRasterGroup(raster);
          if (masterRasterGroup != null)
          {
            configurationRaster = masterRasterGroup;
          }
        }
        return configurationRaster;
      }
      set 
      {
        raster = value;
      }
    }

    /// <summary>
    /// True when the trigger has no internal raster.
    /// </summary>
    [Browsable(false)]
    public bool ConfigurationEnabled
    {
      get
      {
        return (this.Raster as IRasterInternal)?.RasterContainer.ConfigurationEnabled ?? true;
      }
    }

    /// <summary>
    /// Only changes of the local flag raise PropertyChanged here; changes of ConfigurationEnabled
    /// are not announced.
    /// </summary>
    [Browsable(false)]
    public bool CanBeEnabled 
    {
      get
      {
        return this.canBeEnabled && this.ConfigurationEnabled;
      }
      set 
      {
        if (this.canBeEnabled != value)
        {
          this.canBeEnabled = value;
          this.RaisePropertyChanged(nameof(this.CanBeEnabled));
        }
      }
    }

    /// <summary>
    /// This method will be registered in constructor and will be invoked when trigger
    /// object will rise the 'PropertyChanged' event.
    /// So each trigger object will support this method.
    /// </summary>
    protected virtual void OnTriggerPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Only Delay and Enabled affect capture; name changes do not restart it.
      if (e.PropertyName == nameof(this.Delay) || e.PropertyName == nameof(this.Enabled))
      {
        RestartCapture(e.PropertyName);
      }
    }

    /// <summary>
    /// For Name "T1" this gives "Events_T1.log" inside LoggingDir; callers check LoggingDir first.
    /// </summary>
    private string LogPath()
    {
      string fileName = $"Events_{this.Name}.log";
      return System.IO.Path.Combine(LoggingDir, fileName);
    }

    private void LogTrigger(double timestamp)
    {
      // Opens in append mode, so the file gains one line per occurrence until
      // ClearTriggerOccurrences deletes it.
      StreamWriter writer = new StreamWriter(LogPath(), true);
      writer.WriteLine(timestamp);
      writer.Close();
    }

    /// <summary>
    /// File.Delete does not fail when the log file does not exist.
    /// </summary>
    public void ClearTriggerOccurrences()
    {
      this.triggerOccurrences.Clear();

      if (!string.IsNullOrEmpty(LoggingDir))
      {
        File.Delete(LogPath());
      }
    }

    protected void AddTriggerOccurrence(double timestamp)
    {
      // Keeps entries no older than twice the time frame: with TimeFrame 10 and timestamp 100,
      // values below 80 are dropped. Only the front is checked, so this relies on ascending
      // timestamps.
      double showWindow = VoCoordinator.Interface.TimeFrame;
      while (this.triggerOccurrences.Any() && this.triggerOccurrences.First.Value < timestamp - showWindow * 2.0)
      {
        this.triggerOccurrences.RemoveFirst();
      }
      this.triggerOccurrences.AddLast(timestamp);

      if (!string.IsNullOrEmpty(LoggingDir))
      {
        LogTrigger(timestamp);
      }
    }

    /// <summary>
    /// Only notifies subscribers; the timestamp is recorded by AddTriggerOccurrence.
    /// </summary>
    protected void RaiseTriggerOccurred(double timestamp)
    { 
      if (this.InternalTriggerOccurred != null)
      {
        this.InternalTriggerOccurred(timestamp);
      }
    }

    /// <summary>
    /// The DependencyBinding identifier equals the DependencyMaster identifier on Enabled, tying
    /// Delay to Enabled in the property grid.
    /// </summary>
    [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGER_DELAY", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
       LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGER_DELAY", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
       LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
       SortOrder(-2), 
       HelpID(343932980),
       DependencyBinding("A37F4C71-E379-4fca-8C09-4BD425741CCF", true),
       DependencyInvokeBinding("ConfigurationEnabled", true)]
    public virtual double Delay
    {
      get
      {
        return this.delay;
      }
      set
      {
        // Exact comparison, so only a real change marks the experiment modified.
        if (this.delay != value)
        {
          this.delay = value;
          this.RaisePropertyChanged(nameof(this.Delay));
          ProjectExperiment.Instance.SetExperimentModified();
          this.SetRasterContainerModified();
        }
      }
    }

    [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGER_ENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
       LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGER_ENABLED", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
       LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"), 
       SortOrder(-1), 
       HelpID(343932929),
       DependencyMaster("A37F4C71-E379-4fca-8C09-4BD425741CCF"), 
       DependencyInvokeBinding("CanBeEnabled", true)]
    public virtual bool Enabled
    {
      get 
      {
        return this.enabled;
      }
      set
      {
        if (this.enabled != value)
        {
          // Disabling is always allowed; enabling while CanBeEnabled is false throws.
          if (!this.CanBeEnabled && value)
          {
            throw new InvalidOperationException();
          }
          else
          {
            this.enabled = value;
            this.RaisePropertyChanged(nameof(this.Enabled));
            ProjectExperiment.Instance.SetExperimentModified();
            this.SetRasterContainerModified();
          }
        }
      }
    }

    [LocalizableDisplayNameAttribute("MEASUREMENTCONFIGURATION_DISPLAYNAME_TRIGGER_NAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
       LocalizableDescriptionAttribute("MEASUREMENTCONFIGURATION_DESCRIPTION_TRIGGER_NAME", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"),
       LocalizableCategoryAttribute("MEASUREMENTCONFIGURATION_CATEGORY_TRIGGER", "torneTec.MeasurementConfiguration.Properties.Resources", "MeasurementConfiguration"), 
       HelpID(343932981), 
       SortOrder(0), 
       DependencyInvokeBinding("ConfigurationEnabled", true)]
    public virtual string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        if (this.name != value)
        {
          // Names must be unique among all keyed triggers and host triggers. On a clash the value
          // is ignored without notice, except under automation, where the message text is
          // submitted and thrown.
          if (MeasurementSignalList.Instance.KeyedObjects().OfType<ITrigger>().Concat(MeasurementSignalList.Instance.HostTriggers).Any(t => t.Name == value))
          {
            if (AutomationFlag.IsAutomated)
            {
              throw new ArgumentOutOfRangeException(
                MessageHandlerAccess.MessageHandler.SubmitMessage(new TriggerWithSameName(value), null, null).GetMessageText());
            }
          }
          else
          {
            this.name = value;
            this.RaisePropertyChanged(nameof(this.Name));
            ProjectExperiment.Instance.SetExperimentModified();
            this.SetRasterContainerModified();
          }
        }
      }
    }

    [Browsable(false)]
    public virtual double[] TriggerOccurrences
    {
      get
      {
        // Returns a copy, so callers cannot change the stored list.
        return triggerOccurrences.ToArray();
      }
    }

    #region events

    /// <summary>
    /// Handlers added through TriggerOccurred all have an ITriggerEventsClient target, which
    /// Clients relies on when it casts.
    /// </summary>
    protected event TriggerOccurredEventHandler InternalTriggerOccurred;

    public event TriggerOccurredEventHandler TriggerOccurred
    {
      add 
      {
        // Handlers whose target is not a client, including static methods, are dropped without
        // notice.
        if (!(value.Target is ITriggerEventsClient))
        {
          return;
        }

        InternalTriggerOccurred += value;

        // Make sure that this event is only sent if somebody listens (CollectionChanged != null)
        if (CollectionChanged != null)
        {
          // Reset tells listeners that the set of clients changed as a whole.
          NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
          CollectionChanged(this, e);
        }
      }
      remove 
      {
        // Removing a handler that was never added leaves the list unchanged but still raises
        // Reset.
        InternalTriggerOccurred -= value;

        // Make sure that this event is only sent if somebody listens (CollectionChanged != null)
        if (CollectionChanged != null)
        {
          NotifyCollectionChangedEventArgs e = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
          CollectionChanged(this, e);
        }
      }
    }

    /// <summary>
    /// Raised only when a TriggerOccurred handler is added or removed.
    /// </summary>
    public event NotifyCollectionChangedEventHandler CollectionChanged;

    #endregion events

    /// <summary>
    /// Clients follow the order of subscription in the invocation list; the array is empty when
    /// nobody subscribed.
    /// </summary>
    [Browsable(false)]
    public virtual ITriggerEventsClient[] Clients
    {
      get 
      {
        int clientCount = 0;
        if (InternalTriggerOccurred != null)
        {
          clientCount = InternalTriggerOccurred.GetInvocationList().Length;
        }
        ITriggerEventsClient[] clients = new ITriggerEventsClient[clientCount];

        if (InternalTriggerOccurred != null)
        {
          Delegate[] invocationList = InternalTriggerOccurred.GetInvocationList();
          for (int client = 0; client < clientCount; client++)
          {
            clients[client] = (ITriggerEventsClient)invocationList[client].Target;
          }
        }
        return clients;
      }
    }

    /// <summary>
    /// The property grid edits the trigger itself.
    /// </summary>
    [Browsable(false)]
    public virtual object PropertyObject
    {
      get
      {
        return this;
      }
    }

    /// <summary>
    /// Each read builds a new data object that holds only this trigger, under the full type name of
    /// IMeasurementDataObject as format; if Triggers is not modifiable it stays empty.
    /// </summary>
    [Browsable(false)]
    public virtual object DataObject
    {
      get 
      {
        MeasurementDataObject dataObject = new MeasurementDataObject();

        IModifiableTriggers triggers = dataObject.Triggers as IModifiableTriggers;
        if (triggers != null)
        {
          triggers.Add(this);
        }

        return new DataObject(typeof(IMeasurementDataObject).ToString(), dataObject);
      }
    }
  }
}
