using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Properties;

namespace torneTec.MeasurementConfiguration.Manager
{
  ///<summary>
  ///The class acts as a collection for HostTrigger of the MeasurementConfiguration component.
  ///</summary>
  internal class HostTriggers : ObservableCollection<HostTrigger>, IHostTriggers, IDragSupport, IDropSupport,
    IContextMenuCreator
  {
    #region IHostTriggers members

    #region public methods

    /// <summary>
    /// Adds a hostTrigger to the hostTriggers collection.
    /// </summary>
    /// <returns> HostTrigger Object.</returns>
    public HostTrigger AddHostTrigger()
    {
      // Passing this as parent lets the trigger's Remove call back into RemoveHostTrigger.
      var hostTrigger = new HostTrigger(this);
      // The name is set before Add, so CollectionChanged observers never see an unnamed trigger.
      hostTrigger.Name = GetNextFreeHostTriggerName();
      Add(hostTrigger);
      return hostTrigger;
    }

    /// <summary>
    /// Removes a hostTrigger from the hostTriggers collection.
    /// </summary>
    /// <param name="trigger">HostTrigger object to be removed.</param>
    public void RemoveHostTrigger(HostTrigger trigger)
    {
      // Removes by reference and raises CollectionChanged. A trigger not in the collection is
      // ignored.
      Remove(trigger);
    }
    #endregion

    #endregion

    #region Private methods

    /// <summary>
    /// Gets the next name of the hostTrigger in the collection.
    /// </summary>
    /// <returns>Name of the HostTrigger.</returns>
    private string GetNextFreeHostTriggerName()
    {
      // Finds the lowest free number starting at 1, so gaps are reused. For example, with
      // "<prefix> 1" and "<prefix> 3" present, the result is "<prefix> 2".
      string triggerName;
      int i = 0;
      HostTrigger htg;
      do
      {
        ++i;
        // Invariant culture keeps the number format the same on every system.
        triggerName = Resources.stringHostTrigger + " " + i.ToString(CultureInfo.InvariantCulture);
        // Names are compared with ordinal, case-sensitive equality.
        htg = this.FirstOrDefault<HostTrigger>(t => t.Name == triggerName);
      } while (htg != null);
      return triggerName;
    }
    #endregion

    #region public methods

    /// <summary>
    /// Gets the HostTriggers.
    /// </summary>
    /// <returns> Enumerator of IHostTrigger objects.</returns>
    IEnumerator<IHostTrigger> IEnumerable<IHostTrigger>.GetEnumerator()
    {
      // Explicit implementation that hands out each element typed as IHostTrigger.
      foreach (IHostTrigger trigger in this)
      {
        yield return trigger;
      }
    }

    /// <summary>
    /// Gets the IHostTrigger object of the hostTrigger.
    /// </summary>
    /// <param name="item">index of the IHostTrigger.</param>
    /// <returns>the IHostTrigger at specifie item.</returns>
    public virtual IHostTrigger Item(int item)
    {
      // Zero-based index; an index outside the collection throws ArgumentOutOfRangeException from
      // the collection indexer.
      return this[item];
    }

    /// <summary>
    /// Function to check if the HostTriggers exists in the collection.
    /// </summary>
    /// <param name="name">name of the HostTrigger.</param>
    /// <returns>True if the HostTriggers exist in the collection, false otherwise.</returns>
    public bool Contains(string name)
    {
      // Exact, case-sensitive name match. This overload sits next to the inherited
      // Contains(HostTrigger).
      return (this.Any<HostTrigger>(trigger => trigger.Name == name));
    }
    #endregion

    /// <summary>
    /// Gets the data object of the hostTriggers.
    /// </summary>
    [Browsable(false)]
    public virtual object DataObject
    {
      get
      {
        // The collection provides no data object; this is always null.
        return null;
      }
    }

    #region public methods

    #region IDragSupport implementation

    /// <summary>
    /// Informs the receiver of a drag and drop operation that the data is
    /// entering the drop target.
    /// </summary>
    /// 
    /// <param name="sender">
    /// The drop target the object was dragged over.
    /// </param>
    /// 
    /// <param name="args">
    /// Information of the object being dragged.
    /// </param>
    /// 
    /// <remarks>
    /// Information of the object being dragged contains a mouse button state,
    /// the position and key state of the Ctrl, Alt and Shift key. Use this
    /// information to decide whether an allowed effect has to be set.
    /// 
    /// <para>
    /// When the decision was to accept the dragged object, other parameter of
    /// information of the object can be read. For instance, for grabbed
    /// signals, the results of stepping into a nested structure;
    /// for a C-code variable, a list of signal attributes.
    /// </para>
    /// 
    /// It is the duty of the receiver to manage different representations of
    /// dragged object. For instance, the list of signal attributes can be
    /// sufficient to return an IMemberObject representation.
    ///
    /// <para>
    /// To allow further drag and drop operations with the receiver as the
    /// source, an internal representation of the dragged object must be
    /// created.
    /// </para>
    /// 
    /// Because of asynchronous C-code issue, the receiver must not rely
    /// blindly on the accessibility of child objects. For instance, when a
    /// built-in variable raster and a board are dragged, it is indeed possible
    /// to access the board, but not the variables of this particular raster.
    /// </remarks>
    /// 
    /// <returns>
    /// Returns DragDropEffects.Link.
    /// </returns>
    public virtual DragDropEffects OnDragEnter(object sender, object args)
    {
      // Link is offered for any dragged object; args is not inspected.
      return DragDropEffects.Link;
    }

    /// <summary>
    /// Informs the receiver of a drag and drop operation that the data is
    /// entering the drop target.
    /// </summary>
    /// 
    /// <param name="sender">
    /// The drop target the object was dragged over.
    /// </param>
    /// 
    /// <param name="args">
    /// Information of the object being dragged.
    /// </param>
    /// 
    /// <remarks>
    /// Information of the object being dragged contains a mouse button state,
    /// the position and key state of the Ctrl, Alt and Shift key. Use this
    /// information to decide whether an allowed effect has to be set. 
    /// </remarks>
    /// 
    /// <returns>
    /// Returns DragDropEffects.Link.
    /// </returns>
    public virtual DragDropEffects OnDragOver(object sender, object args)
    {
      // Same as OnDragEnter: Link is returned regardless of position or key state.
      return DragDropEffects.Link;
    }

    /// <summary>
    /// Informs the receiver of a drag and drop operation that the data has
    /// left the drop target.
    /// </summary>
    ///
    /// <param name="sender">
    /// The drop target the object was dragged over.
    /// </param>
    /// 
    /// <param name="args">
    /// Information of the object being dragged.
    /// </param>
    /// 
    /// <remarks>
    /// It is the dual method of OnDragEnter() and does nothing by default to
    /// handle a drag and drop operation.
    /// </remarks>
    /// 
    /// <returns>
    /// Returns DragDropEffects.None.
    /// </returns>
    public virtual DragDropEffects OnDragLeave(object sender, object args)
    {
      // Leaving the target always resets the effect to None.
      return DragDropEffects.None;
    }
    #endregion

    #region IDropSupport implementation

    /// <summary>
    /// Handles a drop operation.
    /// </summary>
    /// 
    /// <param name="sender">
    /// The drop target.
    /// </param>
    /// 
    /// <param name="args">
    /// Information of the dragged object.
    /// </param>
    /// 
    /// <remarks>
    /// It is the dual to method OnDragEnter() and does nothing by default to
    /// handle a drag and drop operation.
    /// </remarks>
    public virtual void OnDrop(object sender, object args)
    {
    }
    #endregion

    /// <summary>
    /// Creates the context menu of MeasurementConfiguration component.
    /// </summary>
    /// <param name="items">Menu items of extensible menu.</param>
    public void CreateContextMenu(IExtensibleMenuItems items)
    {
      // Menu entries come from HostTriggersContextMenu, with the whole collection as the target.
      HostTriggersContextMenu.Create(items, this);
    }
    #endregion
  }
}
