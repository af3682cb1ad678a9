/*
 * Exposes a platform trigger's settings to COM automation clients. Each public interface member
 * first moves the call onto the invoker's STA thread when needed, re-entering itself there. It
 * then holds an AutomationFlag, checks that the wrapped PlatformTrigger is still present, and
 * forwards to the matching IXaMeasurementTriggerInternal member. That internal member rejects
 * writes while the trigger's data logger is active and otherwise reads or writes the
 * PlatformTrigger. The owner reference is dropped when the owner raises Disposing, after which
 * every public member throws COMException.
 */
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.InternalAutomationInterfaces;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using System;
using System.Runtime.InteropServices;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
	/// <summary>
	/// Explicit implementations of two interfaces that declare the same member names keep the
	/// COM-facing path (marshalling, flag, validity) apart from the internal path (active check,
	/// write to Owner).
	/// </summary>
	[ComVisible(true)]
	[ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger))]
	public class TriggerAutomation : torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger, IInternalObjectProvider, IXaMeasurementTriggerInternal
	{
		#region IXaMeasurementTrigger members
		string torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger.Condition
		{
			get
			{
				// Off the STA thread, the delegate calls this same explicit getter again on the
				// invoker's thread and its result is handed back, so the flag and validity check
				// below run exactly once, on the right thread.
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<System.String> stacDelegate = delegate
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Condition;
					};
					return m_STAInvoker.Call(stacDelegate);
				}
				
				// Because of the using block, the flag is disposed on every exit path, including
				// the COMException thrown below.
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        // The cast sends the read to the explicit internal member rather than back
                        // to this public one, so there is no recursion.
                        return ((IXaMeasurementTriggerInternal)this).Condition;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}

			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					// The new value is passed as an argument to Call, and the delegate forwards it
					// to this same setter on the STA thread.
					STACallWrapperVoid<System.String> stacDelegate = delegate (string value)
					{
						((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Condition = value;
					};
					m_STAInvoker.Call(stacDelegate, value);
					return;
				}
				
				using(new AutomationFlag(true))
				{
                    // Once the owner is gone, writes fail with COMException before any
                    // active-state check is attempted.
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggerInternal)this).Condition = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// No range check happens on this path; the value reaches Owner.Delay unchanged once the
		/// active check passes.
		/// </summary>
		double torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger.Delay
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<System.Double> stacDelegate = delegate
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Delay;
					};
					return m_STAInvoker.Call(stacDelegate);
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        return ((IXaMeasurementTriggerInternal)this).Delay;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}

			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapperVoid<System.Double> stacDelegate = delegate (System.Double value)
					{
						((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Delay = value;
					};
					m_STAInvoker.Call(stacDelegate, value);
					return;
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggerInternal)this).Delay = value;
                        return;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Same marshal, flag and validity pattern as Condition; only the forwarded member and its
		/// type differ.
		/// </summary>
		bool torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger.Enabled
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<System.Boolean> stacDelegate = delegate
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Enabled;
					};
					return m_STAInvoker.Call(stacDelegate);
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        return ((IXaMeasurementTriggerInternal)this).Enabled;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}

			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapperVoid<System.Boolean> stacDelegate = delegate (System.Boolean value)
					{
						((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Enabled = value;
					};
					m_STAInvoker.Call(stacDelegate, value);
					return;
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggerInternal)this).Enabled = value;
                        return;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// A rename is subject to the same active-logger check as every other setter on this
		/// trigger.
		/// </summary>
		string torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger.Name
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<System.String> stacDelegate = delegate
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Name;
					};
					return m_STAInvoker.Call(stacDelegate);
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        return ((IXaMeasurementTriggerInternal)this).Name;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}

			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapperVoid<System.String> stacDelegate = delegate (string value)
					{
						((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Name = value;
					};
					m_STAInvoker.Call(stacDelegate, value);
					return;
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggerInternal)this).Name = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Timeout is stored independently of UseTimeout; setting one does not change the other
		/// here.
		/// </summary>
		double torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger.Timeout
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<System.Double> stacDelegate = delegate
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Timeout;
					};
					return m_STAInvoker.Call(stacDelegate);
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        return ((IXaMeasurementTriggerInternal)this).Timeout;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}

			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapperVoid<System.Double> stacDelegate = delegate (System.Double value)
					{
						((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Timeout = value;
					};
					m_STAInvoker.Call(stacDelegate, value);
					return;
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggerInternal)this).Timeout = value;
                        return;
                    }

                    throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Maps onto the owner's TimeoutEnabled flag, not onto a member with a matching name.
		/// </summary>
		bool torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger.UseTimeout
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<System.Boolean> stacDelegate = delegate
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).UseTimeout;
					};
					return m_STAInvoker.Call(stacDelegate);
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        return ((IXaMeasurementTriggerInternal)this).UseTimeout;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}

			set
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapperVoid<System.Boolean> stacDelegate = delegate (System.Boolean value)
					{
						((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).UseTimeout = value;
					};
					m_STAInvoker.Call(stacDelegate, value);
					return;
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggerInternal)this).UseTimeout = value;
                        return;
                    }
                    
                    throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Read-only. Each read returns the same wrapper instance built in the constructor, not a
		/// fresh one.
		/// </summary>
		object torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger.VariableMappings
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<System.Object> stacDelegate = delegate
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).VariableMappings;
					};
					return m_STAInvoker.Call(stacDelegate);
				}
				
				using(new AutomationFlag(true))
				{
                    if (IsValid)
                    {
                        return ((IXaMeasurementTriggerInternal)this).VariableMappings;
                    }

                    throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Removal goes through the same marshalling and validity gate. The internal Remove refuses
		/// to run while the data logger is active.
		/// </summary>
		void torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger.Remove()
		{
			if (m_STAInvoker.InvokeRequired)
			{
				STACallWrapperVoid stacDelegate = delegate
				{
					((torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementTrigger)this).Remove();
				};
				m_STAInvoker.Call(stacDelegate);
				return;
			}
			
			using(new AutomationFlag(true))
			{
                if (IsValid)
                {
                    ((IXaMeasurementTriggerInternal)this).Remove();
                    return;
                }
                
                throw new COMException("Object is invalid.");
			}
		}
		#endregion

		#region Public and internal members

		/// <summary>
		/// False once Owner_Disposing has cleared the owner; every public member checks this before
		/// forwarding.
		/// </summary>
		private bool IsValid
		{
			get
			{
				return Owner != null;
			}
		}

		/// <summary>
		/// The Owner cast assumes PlatformTrigger implements IDisposingProvider; if it does not,
		/// the cast throws InvalidCastException in the constructor.
		/// </summary>
		private void EstablishDisposingHandling()
		{
			if (Owner !=  null)
			{
				if (Owner != null)
				{
					((IDisposingProvider)Owner).Disposing += Owner_Disposing;
				}
			}
		}

		/// <summary>
		/// It unsubscribes before clearing Owner. Once Owner is null, the cast would have no
		/// publisher to detach from, and the event would keep this wrapper referenced.
		/// </summary>
		private void Owner_Disposing(object sender, EventArgs e)
		{
			((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
			Owner = null;
		}

		#endregion

		#region IInternalObjectProvider members

		/// <summary>
		/// Returns the wrapped PlatformTrigger, or null after the owner has been disposed.
		/// </summary>
		object IInternalObjectProvider.InternalObject
		{
			get
			{
				return Owner;
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Each wrapper has its own invoker, which decides whether a call must be marshalled and
		/// performs it.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();
		
		/// <summary>
		/// Holds whichever mappings wrapper the constructor picked, and is exposed as a plain
		/// object.
		/// </summary>
		private Object VariableMappings
        {
            get;
            set;
        }

		#endregion

		#region Private and internal properties/indexers/events

		/// <summary>
		/// Only the constructor and Owner_Disposing assign this. A null value marks the wrapper as
		/// invalid.
		/// </summary>
		internal PlatformTrigger Owner
        {
            get;
            private set;
        }

		#endregion

		#region Constructor

		/// <summary>
		/// The order matters: Owner must be set before the Disposing subscription and the Parent
		/// lookup, which both read it. A null owner throws NullReferenceException at the
		/// Parent.Parent access.
		/// </summary>
		internal TriggerAutomation(PlatformTrigger owner)
		{
			Owner = owner;
			EstablishDisposingHandling();
			// When the trigger's grandparent is an MpPlatform, the MP mappings wrapper is used.
			// Every other parent gets the standard wrapper.
			if(Owner.Parent.Parent is MpPlatform)
			{
				// The as cast yields null when the owner's mappings are not
				// PlatformTriggerVariableMappings, and that null is passed on to the wrapper
				// unchanged.
				VariableMappings = new VariableMappingsAutomationMP(Owner.VariableMappings as PlatformTriggerVariableMappings);
			}
			else
            {
				VariableMappings = new VariableMappingsAutomation(Owner.VariableMappings as PlatformTriggerVariableMappings);
			}
		}
		#endregion
	
		#region IXaMeasurementTriggerInternal members

		string IXaMeasurementTriggerInternal.Condition
		{
			get
			{
				return Owner.Condition;
			}

			set
			{
                // The active check runs before validation, so a running logger rejects even a
                // valid condition.
                ThrowExceptionWhenActive(Owner);
				// CheckCondition returns a message, and an empty message means the condition is
				// accepted. For example, "" leads to the assignment, while any non-empty text
				// becomes the ArgumentException message and the stored condition is left
				// unchanged.
				var conditionCheckMessage = Owner.CheckCondition(value);
				if (conditionCheckMessage.Length > 0)
				{
					throw new ArgumentException(conditionCheckMessage);
				}
				else
				{
					Owner.Condition = value;
				}
			}
		}

		double IXaMeasurementTriggerInternal.Delay
		{
			get
			{
				return Owner.Delay;
			}

			set
			{
                // The check comes first so the owner is never modified while its logger is active.
                ThrowExceptionWhenActive(Owner);
                Owner.Delay = value;
			}
		}
	
		bool IXaMeasurementTriggerInternal.Enabled
		{
			get
			{
				return Owner.Enabled;
			}

			set
			{
                ThrowExceptionWhenActive(Owner);
                Owner.Enabled = value;
			}
		}

		string IXaMeasurementTriggerInternal.Name
		{
			get
			{
				return Owner.Name;
			}

			set
			{
                ThrowExceptionWhenActive(Owner);
                Owner.Name = value;
			}
		}

		/// <summary>
		/// Unlike the other members, this read does not touch Owner. It returns the wrapper cached
		/// in the private property.
		/// </summary>
		object IXaMeasurementTriggerInternal.VariableMappings
		{
			get
			{
				return VariableMappings;
			}
		}

		double IXaMeasurementTriggerInternal.Timeout
		{
			get
			{
				return Owner.Timeout;
			}

			set
			{
                ThrowExceptionWhenActive(Owner);
                Owner.Timeout = value;
			}
		}

		bool IXaMeasurementTriggerInternal.UseTimeout
		{
			get
			{
				// Reads the owner's TimeoutEnabled flag, which is the value UseTimeout reports to
				// automation clients.
				return Owner.TimeoutEnabled;
			}

			set
			{
                ThrowExceptionWhenActive(Owner);
                Owner.TimeoutEnabled = value;
			}
		}

		/// <summary>
		/// Because this method is public, it can also be called directly on the class, and that
		/// call skips the STA marshalling and the validity check. Without an owner, it then fails
		/// with NullReferenceException at Owner.Remove.
		/// </summary>
		public void Remove()
		{
            ThrowExceptionWhenActive(Owner);

            Owner.Remove();
		}
		#endregion
		
		#region Helper methods

		/// <summary>
		/// Returns without doing anything when the trigger is null or its raster does not implement
		/// IRasterInternal. Otherwise DataLoggerAutomation decides, from the raster's container,
		/// whether to throw.
		/// </summary>
		internal static void ThrowExceptionWhenActive(Trigger trigger)
        {
			if (trigger?.Raster is IRasterInternal raster)
			{
				DataLoggerAutomation.ThrowExceptionWhenActive(raster.RasterContainer);
			}
        }

		#endregion
	
	}
}
