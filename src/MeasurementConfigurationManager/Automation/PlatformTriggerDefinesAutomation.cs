/*
 * Exposes a collection of platform trigger defines, held as an IDomainPlatformTriggerDefines
 * owner, to scripts through the IXaMeasurementPlatformTriggerDefines COM interface. Each explicit
 * interface member first re-dispatches itself through m_STAInvoker when InvokeRequired is set.
 * Otherwise it checks IsValid inside an AutomationFlag scope and forwards to the matching public
 * member, which reads Owner directly and wraps domain items in new PlatformTriggerDefineAutomation
 * objects. Owner is set in the constructor and cleared when the owner raises Disposing, after
 * which those interface members throw a COMException.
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
  /// Automation object related to IDomainPlatformTriggerDefine objects.
  /// </summary>
  /// <remarks>
  /// This object is used when a script accesses object model and you are not interested in
  /// extra methods and properties that are used for internal purposes (e.g. IPersist, ISerializationPropertiesProvider, ...)
  /// </remarks>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(IXaMeasurementPlatformTriggerDefines))]
  public class PlatformTriggerDefinesAutomation : IXaMeasurementPlatformTriggerDefines, IInternalObjectProvider, IXaMeasurementPlatformTriggerDefinesInternal
  {
    #region interface members of IXaMeasurementPlatformTriggerDefines
    /// <summary>
    /// Return the number of platform trigger defines
    /// </summary>
    int IXaMeasurementPlatformTriggerDefines.Count
    {
      get
      {
        if (m_STAInvoker.InvokeRequired)
        {
          // The string must equal the metadata name of this explicit getter, which is the
          // interface's full name plus get_Count. Renaming the interface or its namespace
          // therefore breaks this only at run time. The bound delegate re-enters this same getter
          // through m_STAInvoker.Call.
          var parameterizedThreadStart = (STAInvoker.STACallWrapper<int>)System.Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggerDefines.get_Count");
          return m_STAInvoker.Call(parameterizedThreadStart);
        }
        // The flag object lives for the using block, so it is disposed whether the internal call
        // returns or the COMException below is thrown.
        using (new AutomationFlag(true))
        {
          if (IsValid)
          {
            // Casting to the internal interface routes to the public Count further down, which
            // returns Owner.Count.
            return ((IXaMeasurementPlatformTriggerDefinesInternal)this).Count;
          }
          throw new COMException("Object is invalid.");
        }
      }
    }

    /// <summary>
    /// Add a new platform trgger definition.
    /// </summary>
    IXaMeasurementPlatformTriggerDefine IXaMeasurementPlatformTriggerDefines.Add(string SymbolName, string Uri)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var parameterizedThreadStart = (STAInvoker.STACallWrapper<IXaMeasurementPlatformTriggerDefine, string, string>)System.Delegate.CreateDelegate(
          typeof(STAInvoker.STACallWrapper<IXaMeasurementPlatformTriggerDefine, string, string>),
          this,
          "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggerDefines.Add");

        return m_STAInvoker.Call(parameterizedThreadStart, SymbolName, Uri);
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          // The internal Add returns the internal interface type; `as` converts it to the script
          // interface and gives null if the wrapper does not implement it.
          return ((IXaMeasurementPlatformTriggerDefinesInternal)this).Add(SymbolName, Uri) as IXaMeasurementPlatformTriggerDefine;
        }
        throw new COMException("Object is invalid.");
      }
    }

    /// <summary>
    /// return true if the trigger define is contained in the collection.
    /// </summary>
    bool IXaMeasurementPlatformTriggerDefines.Contains(object Define)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var parameterizedThreadStart = (STAInvoker.STACallWrapper<bool, object>)System.Delegate.CreateDelegate(
          typeof(STAInvoker.STACallWrapper<bool, object>),
          this,
          "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggerDefines.Contains");
        return m_STAInvoker.Call(parameterizedThreadStart, Define);
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaMeasurementPlatformTriggerDefinesInternal)this).Contains(Define);
        }
        throw new COMException("Object is invalid.");
      }
    }

    /// <summary>
    /// Provides enumeration of the collection's items i.e. iterating over the collection.
    /// </summary>
    IEnumerator IXaMeasurementPlatformTriggerDefines.GetEnumerator()
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var parameterizedThreadStart = (STAInvoker.STACallWrapper<IEnumerator>)System.Delegate.CreateDelegate(
          typeof(STAInvoker.STACallWrapper<IEnumerator>),
          this,
          "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggerDefines.GetEnumerator");
        return m_STAInvoker.Call(parameterizedThreadStart);
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaMeasurementPlatformTriggerDefinesInternal)this).GetEnumerator();
        }
        throw new COMException("Object is invalid.");
      }
    }

    /// <param name="Index">index or symbol name of the platform trigger define to get</param>
    /// <returns>platform trigger define object </returns>
    IXaMeasurementPlatformTriggerDefine IXaMeasurementPlatformTriggerDefines.Item(object Index)
    {
      if (m_STAInvoker.InvokeRequired)
      {
        var parameterizedThreadStart = (STAInvoker.STACallWrapper<IXaMeasurementPlatformTriggerDefine, object>)System.Delegate.CreateDelegate(
          typeof(STAInvoker.STACallWrapper<IXaMeasurementPlatformTriggerDefine, object>),
          this,
          "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatformTriggerDefines.Item");
        return m_STAInvoker.Call(parameterizedThreadStart, Index);
      }
      using (new AutomationFlag(true))
      {
        if (IsValid)
        {
          return ((IXaMeasurementPlatformTriggerDefinesInternal)this).Item(Index) as IXaMeasurementPlatformTriggerDefine;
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
      get
      {
        return (Owner != null) ? true : false;
      }
    }

    /// <summary>
    /// Establsh disposing handling
    /// </summary>
    private void EstablishDisposingHandling()
    {
      // Subscribes only when the owner implements IDisposingProvider; otherwise Owner is never
      // cleared and IsValid stays true.
      if (Owner != null && Owner is IDisposingProvider)
        ((IDisposingProvider)Owner).Disposing += new EventHandler(Owner_Disposing);
    }
   
    /// <summary>
    /// OwnerDisposing, unsubscribes from the owner and releases it
    /// </summary>
    private void Owner_Disposing(object sender, EventArgs e)
    {
      ((IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);

      // Clearing Owner makes IsValid false, and InternalObject then returns null.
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
    /// Returns the IDomainPlatformTriggerDefines.
    /// </summary>
    internal IDomainPlatformTriggerDefines Owner
    {
      get;
      private set;
    }

    /// <summary>
    /// A per-instance invoker, consulted by every InvokeRequired check in this class.
    /// </summary>
    private STAInvoker m_STAInvoker = new STAInvoker();

    internal PlatformTriggerDefinesAutomation(IDomainPlatformTriggerDefines owner)
    {
      Owner = owner;
      EstablishDisposingHandling();
    }

    #endregion
    /// <summary>
    /// Only string arguments are looked up, compared with == (ordinal, case-sensitive) against
    /// SymbolName. Any other argument, including an integer index, gives false. For example,
    /// Contains("Trig") is true only if some define's SymbolName is exactly "Trig".
    /// </summary>
    public bool Contains(object define)
    {
      bool exists = false;
      if (define is string) 
      {
        exists = Owner.Where(p => p.SymbolName == (string)define).FirstOrDefault() != null;
      }
      return exists;
    }
    public int Count
    {
      get 
      { 
        return Owner.Count; 
      }
    }
    /// <summary>
    /// The lambda wraps each element handed to it in a new PlatformTriggerDefineAutomation, so
    /// scripts receive wrappers rather than domain objects. It passes null when the element is not
    /// a DomainPlatformTriggerDefine.
    /// </summary>
    public IEnumerator GetEnumerator() => new AutomationEnumerator(Owner, obj => new PlatformTriggerDefineAutomation(obj as DomainPlatformTriggerDefine)); 

    /// <summary>
    /// A string selects the first define whose SymbolName matches exactly. Any other value goes
    /// through Convert.ToInt32 into Owner.Item, so the double 2.6 becomes 3 and null becomes 0. A
    /// new wrapper is built on every call. Any SystemException, such as First finding no match or
    /// an InvalidCastException from the conversion, is rethrown as an ArgumentException with no
    /// message.
    /// </summary>
    public IXaMeasurementPlatformTriggerDefineInternal Item(object define)
    {
      try
      {
        if (define is string)
          return new PlatformTriggerDefineAutomation(
            Owner.First(d => d.SymbolName == (string)define)
            );
        else
          return new PlatformTriggerDefineAutomation(Owner.Item(Convert.ToInt32(define)));
      }
      catch (SystemException)
      {
        throw new ArgumentException();
      }
    }
    public IXaMeasurementPlatformTriggerDefineInternal Add(string symbolName, string uri)
    {
      try
      {
        Owner.Add(symbolName, uri);
        // The define just added is fetched back by symbol name to build its wrapper. A
        // SystemException from either the add or the lookup becomes a message-less
        // ArgumentException.
        return new PlatformTriggerDefineAutomation(Owner.FindBySymbol(symbolName));
      }
      catch (SystemException)
      {
        throw new ArgumentException();
      }
    }    
  }
}
