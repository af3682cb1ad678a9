/*
 * Exposes a PlatformTriggers collection to COM automation clients as a trigger collection, handing
 * out each trigger as a new TriggerAutomation wrapper. Each public interface member first checks
 * whether the call has to move to the STA thread; if so, it calls itself again through
 * m_STAInvoker using a delegate bound by method name. Otherwise it enters an AutomationFlag scope,
 * checks that Owner is still set, and forwards to the matching internal-interface member, which
 * does the work on Owner. When the owner raises Disposing, the wrapper drops its reference, and
 * public members called after that throw COMException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.Automation.Implementation;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
  /// <summary>
  /// ControlDesk's Automation Object of a Measurement Trigger Collection
  /// </summary>
  [ComVisible(true)]
  [ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers))]
  public class TriggersAutomation : torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers, IInternalObjectProvider, torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal
  {
    /// <summary>
    /// Returns the number of triggers
    /// </summary>
    int torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.Count
    {
      get
      {
        // Off the STA thread the call is handed over: the delegate points at this same getter, so
        // when it runs again on the STA thread, InvokeRequired is false and the lower branch runs.
        if(m_STAInvoker.InvokeRequired)
        {
						// The string must equal the name of the getter's explicit implementation,
						// which is the full interface name plus get_Count. Renaming the interface
						// or the property breaks this binding when CreateDelegate runs, not at
						// build time.
						STACallWrapper<int> invoker = (STACallWrapper<int>)Delegate.CreateDelegate(typeof(STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.get_Count");
						return m_STAInvoker.Call<int>(invoker);
					}
        // The using block disposes the AutomationFlag on every exit path, including when the
        // COMException below is thrown.
        using(new AutomationFlag(true))
        {
          if(IsValid)
          {
            return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal)this).Count;
          }
          throw new COMException("Object is invalid.");
				}
			}
		}

    /// <summary>
    /// Adds a new trigger
    /// </summary>
    /// <param name="Name">Name of the new trigger</param>
    /// <returns>Automation of the new trigger</returns>
    torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.Add(string Name)
    {
      if(m_STAInvoker.InvokeRequired)
      {
				STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, string> invoker = (STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, string>)Delegate.CreateDelegate(typeof(STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.Add");
				// The Name argument travels with the delegate, so the re-invoked Add receives it
				// unchanged on the STA thread.
				return m_STAInvoker.Call<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, string>(invoker, Name);
			}
      using(new AutomationFlag(true))
      {
        if(IsValid)
        {
          // Mapping bad names to exceptions happens in the internal Add, not in this wrapper.
          return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal)this).Add(Name);
        }
        throw new COMException("Object is invalid.");
			}
		}

    /// <summary>
    /// Checks if Contains trigger
    /// </summary>
    /// <param name="Trigger">Name or Index of the trigger</param>
    /// <returns>True if there's a trigger with the given name or index</returns>
    bool torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.Contains(object Trigger)
    {
      if(m_STAInvoker.InvokeRequired)
      {
				STACallWrapper<bool, object> invoker = (STACallWrapper<bool, object>)Delegate.CreateDelegate(typeof(STACallWrapper<bool, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.Contains");
				return m_STAInvoker.Call<bool, object>(invoker, Trigger);
			}
      using(new AutomationFlag(true))
      {
        if(IsValid)
        {
          // Only string arguments are tested, so a numeric index such as 0 yields false even
          // though Item accepts indexes.
          return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal)this).Contains(Trigger);
        }
        throw new COMException("Object is invalid.");
			}
		}

    /// <summary>
    /// Provides an enumerator object
    /// </summary>
    /// <returns>The enumerator object</returns>
    IEnumerator torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.GetEnumerator()
    {
      if(m_STAInvoker.InvokeRequired)
      {
				STACallWrapper<IEnumerator> invoker = (STACallWrapper<IEnumerator>)Delegate.CreateDelegate(typeof(STACallWrapper<IEnumerator>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.GetEnumerator");
				return m_STAInvoker.Call<IEnumerator>(invoker);
			}
      using(new AutomationFlag(true))
      {
        if(IsValid)
        {
          return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal)this).GetEnumerator();
        }
        throw new COMException("Object is invalid.");
			}
		}

    /// <summary>
    /// Returns a trigger via its name or index
    /// </summary>
    /// <param name="Trigger">Name or index of the trigger</param>
    /// <returns>Automation of the trigger</returns>
    torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.Item(object Trigger)
    {
      if(m_STAInvoker.InvokeRequired)
      {
				STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, object> invoker = (STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, object>)Delegate.CreateDelegate(typeof(STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTriggers.Item");
				return m_STAInvoker.Call<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, object>(invoker, Trigger);
			}
      using(new AutomationFlag(true))
      {
        if(IsValid)
        {
          return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal)this).Item(Trigger);
        }
        throw new COMException("Object is invalid.");
			}
		}
		/// <summary>
		/// Each wrapper owns its own invoker, and InvokeRequired is asked on every call to decide
		/// whether the current thread must hand the call over.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();

    /// <summary>
    /// Internal constructor
    /// </summary>
    internal TriggersAutomation(PlatformTriggers owner)
    {
      // Owner must be assigned before EstablishDisposingHandling, because that method reads it to
      // subscribe.
      this.Owner = owner;
			EstablishDisposingHandling();
		}

    /// <summary>
    /// Does the collection contain an molded item?
    /// </summary>
    /// <param name="trigger">Trigger name</param>
    /// <returns>True if there an item with the specified name exists</returns>
    bool torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal.Contains(object trigger)
    {
      bool result = false;
      // Non-string input, including null and integers, leaves result at false.
      if(trigger is string)
      {
        // The names are compared with ==, which is ordinal and case-sensitive; one match is
        // enough, so duplicate names also give true.
        result = Owner.FirstOrDefault<PlatformTrigger>(p => p.Name == (string)trigger) != null;
			}
      return result;
		}

    /// <summary>
    /// Collection count
    /// </summary>
    int torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal.Count
    {
      get
      {
        return this.Owner.Count;
			}
		}

    /// <summary>
    /// Provides an enumerator object
    /// </summary>
    /// <returns>The enumerator object</returns>
    IEnumerator torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal.GetEnumerator()
    {
      // The conversion delegate turns each element into a new TriggerAutomation, so clients never
      // receive raw PlatformTrigger objects; the 'as' cast passes null for any element of another
      // type.
      return new AutomationEnumerator(Owner, new Func<object, object>((obj) => new TriggerAutomation(obj as PlatformTrigger)));
		}

    /// <summary>
    /// Item stuff
    /// </summary>
    /// <param name="trigger">Index or name</param>
    torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal.Item(object trigger)
    {
      try
      {
        if(trigger is string)
        {
          // First throws InvalidOperationException when no trigger has this name; with duplicate
          // names the earliest trigger wins.
          return new TriggerAutomation(Owner.First<PlatformTrigger>(t => t.Name == (string)trigger));
				}
        else
        {
          // Non-string keys go through Convert.ToInt32, so 1.7 becomes 2 and null becomes 0. The
          // cast requires Owner to be a Collection<PlatformTrigger>, and a position past the end
          // throws ArgumentOutOfRangeException.
          return new TriggerAutomation(((Collection<PlatformTrigger>)Owner)[Convert.ToInt32(trigger)]);
				}
			}
      catch(SystemException)
      {
        // An unknown name, a bad index or a key that cannot be converted all reach the client as a
        // plain ArgumentException with no message.
        throw new ArgumentException();
			}
		}

    /// <summary>
    /// Adds a new trigger
    /// </summary>
    /// <param name="name">Name</param>
    /// <returns>Automation object of trigger</returns>
    torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementTriggersInternal.Add(string name)
    {
      try
      {
        // The new platform trigger is wrapped at once; nothing is cached, so each call returns a
        // distinct wrapper object.
        return new TriggerAutomation(Owner.AddPlatformTrigger(name));
			}
      catch(ArgumentOutOfRangeException)
      {
        throw;
			}
      catch(SystemException)
      {
        // Every other system-level failure from AddPlatformTrigger is reported as a bare
        // ArgumentException.
        throw new ArgumentException();
			}
		}

    /// <summary>
    /// False once Owner_Disposing has cleared Owner, or when the constructor received null.
    /// </summary>
    private bool IsValid
    {
      get
      {
        return this.Owner != null;
			}
		}

    private void EstablishDisposingHandling()
    {
      // The direct cast below requires the owner to implement IDisposingProvider. A null owner is
      // not subscribed, and its wrapper is invalid from the start.
      if(this.Owner != null
        && this.Owner != null)
      {
        ((IDisposingProvider)this.Owner).Disposing += new EventHandler(Owner_Disposing);
			}
		}

    /// <summary>
    /// Removing with a newly created delegate works because delegate equality compares target and
    /// method. Clearing Owner then makes IsValid false, so later client calls throw COMException
    /// instead of reaching a disposed collection.
    /// </summary>
    private void Owner_Disposing(object sender, EventArgs e)
    {
      ((IDisposingProvider)this.Owner).Disposing -= new System.EventHandler(Owner_Disposing);
      this.Owner = null;
		}

    /// <summary>
    /// Yields null after the owner has been disposed.
    /// </summary>
    object IInternalObjectProvider.InternalObject
    {
      get { return this.Owner; }
		}

    /// <summary>
    /// Owner of the automation object
    /// </summary>
    private PlatformTriggers Owner
    {
      get;
      set;
		}
	}
}
