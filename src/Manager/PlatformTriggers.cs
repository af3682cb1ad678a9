/*
 * Holds the platform triggers of one Platform and creates triggers whose generated names are
 * unique across every trigger known to MeasurementSignalList. Triggers are added through
 * AddPlatformTrigger, which rejects a name already used in this collection, or through
 * AddUniquePlatformTrigger. A PlatformTrigger removes itself through RemovePlatformTrigger, and
 * the ItemRemoved override disposes each removed trigger. Dispose notifies subscribers first and
 * then clears the collection.
 */
#region using

#region .NET

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

#endregion .NET

#region Common

using torneTec.Common.Events;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Collections;
using torneTec.Common.Types.Utilities;

using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;

#endregion Common

#endregion using

namespace torneTec.MeasurementConfiguration.Manager
{
  internal class PlatformTriggers : MonitoredCollection<PlatformTrigger>, IPlatformTriggers, IContextMenuCreator, IDisposable, IDisposingProvider
  {
    public event EventHandler Disposing;

    #region Private Fields

    private readonly Platform parent;

    #endregion Private Fields

    #region Constructor

    public PlatformTriggers(Platform parent)
    {
      this.parent = parent;
    }

    #endregion Constructor

    #region Properties

    [Browsable(false)]
    public Platform Parent
    {
      get
      {
        return this.parent;
      }
    }

    [Browsable(false)]
    public Int32 Count
    {
      // Hides the base Count only to mark it non-browsable; it returns the same value.
      get { return base.Count; }
    }
    #endregion Properties

      #region Methods

    public PlatformTrigger AddPlatformTrigger(string name)
    {
      // The duplicate check covers only this collection, whereas generated names also avoid
      // triggers in other collections.
      if (this.Contains(name))
      {
        throw new ArgumentOutOfRangeException(MessageHandlerAccess.MessageHandler.SubmitMessage(new TriggerWithSameName(name)).GetMessageText());
      }

      PlatformTrigger platformTrigger = new PlatformTrigger(this);

      // An empty name requests a generated one; name must not be null, because its Length is read.
      if (name.Length == 0)
      {
        platformTrigger.Name = this.GetNextFreePlatformTriggerName();
      }
      else
      {
        platformTrigger.Name = name;
      }

      this.Add(platformTrigger);
      // Unlike AddUniquePlatformTrigger, this method marks the experiment modified.
      ProjectExperiment.Instance.SetExperimentModified();

      return platformTrigger;
    }

    /// <summary>
    /// Always generates the name, so no duplicate check is needed; it does not mark the experiment
    /// modified.
    /// </summary>
    public PlatformTrigger AddUniquePlatformTrigger()
    {
      PlatformTrigger platformTrigger = new PlatformTrigger(this);
      platformTrigger.Name = this.GetNextFreePlatformTriggerName();
      this.Add(platformTrigger);
      return platformTrigger;
    }

    public void RemovePlatformTrigger(PlatformTrigger trigger)
    {
      this.Remove(trigger);
    }
    #endregion Methods

    #region Private Methods

    /// <summary>
    /// Counts up from 1 until the prefix plus the number is unused by any ITrigger in
    /// MeasurementSignalList. For example, with "&lt;prefix&gt; 1" and "&lt;prefix&gt; 2" taken it
    /// returns "&lt;prefix&gt; 3"; gaps are reused, so if only "&lt;prefix&gt; 2" exists it returns
    /// "&lt;prefix&gt; 1".
    /// </summary>
    private String GetNextFreePlatformTriggerName()
    {
      Int32 index = 0;
      String triggerName;
      HashSet<string> allTriggerNames = new HashSet<string>(MeasurementSignalList.Instance.KeyedObjects()
        .OfType<ITrigger>()
        .Select(t => t.Name));
      do
      {
        index = index + 1;
        triggerName = Resources.stringPlatformTrigger + " " + index.ToString(CultureInfo.InvariantCulture);
      }
      while (allTriggerNames.Contains(triggerName));

      return triggerName;
    }
    #endregion Private Methods

    #region Methods of IPlatformTriggers

    IEnumerator<IPlatformTrigger> IEnumerable<IPlatformTrigger>.GetEnumerator()
    {
      foreach (var x in this)
        yield return x;
    }


    public virtual IPlatformTrigger Item(Int32 item)
    {
      return this[item];
    }

    public bool Contains(string name)
    {
      return ((IEnumerable<IPlatformTrigger>)this).Any(trigger => trigger.Name == name);
    }


    public void CreateContextMenu(IExtensibleMenuItems items)
    {
      PlatformTriggersContextMenu.Create(items, this);
    }

    #endregion Methods of IPlatformTriggers

    #region Overrides of MonitoredCollection<PlatformTrigger>

    /// <summary>
    /// Each removed trigger is disposed, which raises its Disposing event.
    /// </summary>
    protected override void ItemRemoved(PlatformTrigger t)
    {
      t.Dispose();
    }

    #endregion

    /// <summary>
    /// Subscribers are notified while the triggers are still present; Clear then empties the
    /// collection.
    /// </summary>
    public void Dispose()
    {
      if (Disposing != null)
      {
        Disposing(this, new EventArgs());
      }
      this.Clear();
    }
  }
}
