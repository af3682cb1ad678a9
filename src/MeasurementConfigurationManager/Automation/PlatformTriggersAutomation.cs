/*
 * Exposes a collection of platform triggers, held as an IDomainPlatformTriggers owner and keyed by
 * trigger Name, to scripts through the IXaMeasurementPlatformTriggers COM interface. Each
 * interface member re-dispatches through m_STAInvoker when InvokeRequired is set. Otherwise it
 * checks IsValid inside an AutomationFlag scope and calls the public internal-interface member,
 * which works on Owner and wraps results in new PlatformTriggerAutomation objects. When the owner
 * raises Disposing, Owner is cleared and those interface members throw COMException.
 */
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
  using torneTec.Common.Automation;
  using torneTec.Common.Automation.Implementation;
  using torneTec.ToolAutomation;
  using torneTec.ToolAutomation.ControlDeskNG;
  using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
  using torneTec.Test.ControlDesk.MeasurementConfiguration;
  using System;
  using System.Collections;
  using System.Linq;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Automation object related to IDomainPlatformTrigger objects.
  /// </summary>
  /// <remarks>
  /// This object is used when a script accesses object model and you are not interested in
  /// extra methods and properties that are used for internal purposes (e.g. IPersist, ISerializationPropertiesProvider, ...)
  /// </remarks>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IXaMeasurementPlatformTriggers))]
  public class PlatformTriggersAutomation : IXaMeasurementPlatformTriggers, IInternalObjectProvider, IXaMeasurementPlatformTriggersInternal
  {
    #region interface members of IXaMeasurementPlatformTriggers
    /// <summary>
    /// GetCount
    /// </summary>
    int IXaMeasurementPlatformTriggers.Count
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          // CreateDelegate binds by the metadata name of this explicit getter, so the string has
          // to track the interface's full name. The delegate re-enters this getter through
          // m_STAInvoker.Call.
          var parameterizedThreadStart = (STAInvoker.STACallWrapper<int>)System.Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggers.get_Count");
          return m_STAInvoker.Call(parameterizedThreadStart);
        }
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            return ((IXaMeasurementPlatformTriggersInternal)this).Count;
          }
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// When re-dispatched, Name travels through m_STAInvoker.Call. The internal Add returns the
    /// internal interface type, and `as` yields null if that object lacks the script interface.
    /// </summary>
    IXaMeasurementPlatformTrigger IXaMeasurementPlatformTriggers.Add(string Name)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var parameterizedThreadStart = (STAInvoker.STACallWrapper<IXaMeasurementPlatformTrigger, string>)System.Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IXaMeasurementPlatformTrigger, string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggers.Add");
        return m_STAInvoker.Call(parameterizedThreadStart, Name);
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaMeasurementPlatformTriggersInternal)this).Add(Name) as IXaMeasurementPlatformTrigger;
        }
        throw new COMException("Object is invalid.");
      }
    }

    bool IXaMeasurementPlatformTriggers.Contains(object Trigger)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var parameterizedThreadStart = (STAInvoker.STACallWrapper<bool, object>)System.Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggers.Contains");
        return m_STAInvoker.Call(parameterizedThreadStart, Trigger);
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaMeasurementPlatformTriggersInternal)this).Contains(Trigger);
        }
        throw new COMException("Object is invalid.");
      }
    }

    IEnumerator IXaMeasurementPlatformTriggers.GetEnumerator()
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var parameterizedThreadStart = (STAInvoker.STACallWrapper<IEnumerator>)System.Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IEnumerator>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggers.GetEnumerator");
        return m_STAInvoker.Call(parameterizedThreadStart);
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaMeasurementPlatformTriggersInternal)this).GetEnumerator();
        }
        throw new COMException("Object is invalid.");
      }
    }

    IXaMeasurementPlatformTrigger IXaMeasurementPlatformTriggers.Item(object Trigger)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var parameterizedThreadStart = (STAInvoker.STACallWrapper<IXaMeasurementPlatformTrigger, object>)System.Delegate.CreateDelegate(
          typeof(STAInvoker.STACallWrapper<IXaMeasurementPlatformTrigger, object>),
          this,
          "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggers.Item");
        return m_STAInvoker.Call(parameterizedThreadStart, Trigger);
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaMeasurementPlatformTriggersInternal)this).Item(Trigger) as IXaMeasurementPlatformTrigger;
        }
        throw new COMException("Object is invalid.");
      }
    }
    #endregion

    #region dispose support
    /// <summary>
    /// Returns if owner is disposed or not
    /// </summary>    
    private bool IsValid
    {
      // False when the constructor received null or after Owner_Disposing has run.
      get { return (Owner != null) ? true : false; }
    }

    /// <summary>
    /// Establsh disposing handling
    /// </summary>
    private void EstablishDisposingHandling()
    {
      // Without IDisposingProvider on the owner there is no subscription, so Owner stays set for
      // this object's lifetime.
      if (Owner != null && Owner is IDisposingProvider)
        ((IDisposingProvider)Owner).Disposing += new EventHandler(Owner_Disposing);
    }
  

    /// <summary>
    /// OwnerDisposing, unsubscribes from the owner and releases it
    /// </summary>
    private void Owner_Disposing(object sender, EventArgs e)
    {
      ((IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);
      // After this, IsValid is false, so interface members throw COMException, and InternalObject
      // returns null.
      Owner = null;
    }

    #endregion

    #region IInternalObjectProvider members
    object IInternalObjectProvider.InternalObject
    {
      get { return Owner; }
    }
    #endregion

    #region Owner, Constructor
    /// <summary>
    /// Returns the IDomainPlatformTriggers.
    /// </summary>
    internal IDomainPlatformTriggers Owner
    {
      get;
      private set;
    }

    /// <summary>
    /// A per-instance invoker, consulted by every InvokeRequired check in this class.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    internal PlatformTriggersAutomation(IDomainPlatformTriggers owner)
    {
      Owner = owner;
      EstablishDisposingHandling();
    }

    #endregion
    /// <summary>
    /// Matches by exact Name using ordinal ==. It answers false for every non-string argument, so
    /// Contains(0) is false even when the collection has elements.
    /// </summary>
    public bool Contains(object trigger)
    {
      bool exists = false;
      if (trigger is string)
      {
        exists = Owner.Where(p => p.Name == (string)trigger).FirstOrDefault() != null;
      }
      return exists;
    }
    public int Count
    {
      get { return Owner.Count; }
    }
    /// <summary>
    /// Each element passed to the factory becomes a new PlatformTriggerAutomation. An element that
    /// is not a DomainPlatformTrigger is passed as null.
    /// </summary>
    public IEnumerator GetEnumerator() => new AutomationEnumerator(Owner, obj => new PlatformTriggerAutomation(obj as DomainPlatformTrigger));

    /// <summary>
    /// Strings select the first trigger with that exact Name. Other values go through
    /// Convert.ToInt32 into Owner.Item, so 1.5 rounds to 2 and null becomes 0. Any SystemException,
    /// such as First finding no match or an InvalidCastException from the conversion, is rethrown
    /// as an ArgumentException with no message.
    /// </summary>
    public IXaMeasurementPlatformTriggerInternal Item(object trigger)
    {
      try
      {
        if (trigger is string)
          return new PlatformTriggerAutomation(Owner.First(t => t.Name == (string)trigger));
        else
          return new PlatformTriggerAutomation(Owner.Item(Convert.ToInt32(trigger)));
      }
      catch (SystemException)
      {
        throw new ArgumentException();
      }
    }
    public IXaMeasurementPlatformTriggerInternal Add(string name)
    {
      try
      {
        Owner.Add(name);
        // The new trigger is fetched back by Owner.Item(name) to build its wrapper. A
        // SystemException from either adding or fetching becomes an ArgumentException.
        return new PlatformTriggerAutomation(Owner.Item(name));
      }
      catch (SystemException)
      {
        throw new ArgumentException();
      }
    }
  }
}
