using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Properties;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Manager
{
  /// <summary>
  /// The class implements the IHostTrigger interface for MeasurementConfiguration.
  /// </summary>
  internal class HostTrigger : Trigger, IHostTrigger, IContextMenuCreator
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="HostTrigger"/> class.
    /// </summary>
    /// <param name="parent">The collection holding the host trigger.</param>
    public HostTrigger(HostTriggers parent)
    {
      // The parent is what lets Remove take the trigger out of its collection; with a null parent
      // only the base removal runs.
      this.Parent = parent;
    }

    #region IHostTrigger members

    #region Internal member

    /// <summary>
    /// Internal member of Parent.
    /// </summary>
    private HostTriggers hostTriggersParent;

    #endregion

    #region public properties

    /// <summary>
    /// Gets or sets the parent of the host triggers.
    /// </summary>
    [Browsable(false)]
    public HostTriggers Parent
    {
      get
      {
        return this.hostTriggersParent;
      }

      set
      {
        this.hostTriggersParent = value;
      }
    }

    /// <summary>
    /// Gets the aliases of the host trigger.
    /// </summary>
    [Browsable(false)]
    public virtual IHostTriggerAliases Aliases
    {
      get
      {
        // Host triggers expose no aliases; this is always null.
        return null;
      }
    }

    /// <summary>
    /// Gets or sets the definition of the host trigger.
    /// </summary>
    public virtual string Definition { get; set; }
    #endregion

    #region public methods

    /// <summary>
    /// Removes the host trigger object from its parent collection.
    /// </summary>
    public override void Remove()
    {
      // Remove it from its parent
      base.Remove();
      // Base removal runs first, then the trigger leaves the parent collection. Parent is not
      // cleared afterwards.
      if (this.Parent != null)
      {
        this.Parent.RemoveHostTrigger(this);
      }
    }
    #endregion

    #endregion

    /// <summary>
    /// Gets the name prefix of the host trigger.
    /// </summary>
    protected override string DefaultNamePrefix
    {
      // Same resource prefix that HostTriggers uses to build the numbered default names.
      get { return Resources.stringHostTrigger; }
    }

    /// <summary>
    /// Creates the context menu of MeasurementConfiguration component.
    /// </summary>
    /// <param name="items">Menu items of extensible menu.</param>
    public void CreateContextMenu(IExtensibleMenuItems items)
    {
      // Menu entries come from HostTriggerContextMenu, with this trigger as the target.
      HostTriggerContextMenu.Create(items, this);
    }
  }
}
