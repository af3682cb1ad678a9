/*
 * Wraps a single trigger variable mapping for COM automation clients, exposing its description
 * name, its unique variable name and its removal. The base class follows the pattern of the other
 * automation wrappers: public members move to the STA thread when needed, check that Owner is
 * still set, and forward to internal-interface members that read or change Owner. The MP subclass
 * reuses the base constructor and the base internal members, and adds the platform display name
 * taken from the mapping's parent. Once the owner raises Disposing and the base handler clears
 * Owner, the public members of both classes throw COMException.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
	/// <summary>
	/// ControlDesk's Automation Object of a Variable Mapping for Legacy Platforms
	/// </summary>
	[ComVisible(true)]
	[ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping))]
	public class VariableMappingAutomation : torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, IInternalObjectProvider, torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal
	{
		/// <summary>
		/// Variable description name 
		/// </summary>
		string torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping.Name
		{
			get
			{
				// The delegate calls this same getter again on the STA thread, where
				// InvokeRequired is false and the lower branch runs.
				if(m_STAInvoker.InvokeRequired)
				{
					// The name string must equal the explicit implementation's method name; a
					// mismatch only shows up when CreateDelegate runs.
					STACallWrapper<string> invoker = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping.get_Name");
					return m_STAInvoker.Call<string>(invoker);
				}
				using(new AutomationFlag(true))
				{
					if(IsValid)
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal)this).Name;
					}
					throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Variable name
		/// </summary>
		string torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping.VariableName
		{
			get
			{
				if(m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<string> invoker = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping.get_VariableName");
					return m_STAInvoker.Call<string>(invoker);
				}
				using(new AutomationFlag(true))
				{
					if(IsValid)
					{
						return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal)this).VariableName;
					}
					throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Removes the variable mapping
		/// </summary>
		void torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping.Remove()
		{
			if(m_STAInvoker.InvokeRequired)
			{
				// STACallWrapperVoid carries no result, so after the handover the method just
				// returns.
				STACallWrapperVoid invoker = (STACallWrapperVoid)Delegate.CreateDelegate(typeof(STACallWrapperVoid), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping.Remove");
				m_STAInvoker.Call(invoker);
				return;
			}
			using(new AutomationFlag(true))
			{
				if(IsValid)
				{
					((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal)this).Remove();
					return;
				}
				throw new COMException("Object is invalid.");
			}
		}
		/// <summary>
		/// This field is private to the base class; the MP subclass declares its own separate
		/// invoker.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Internal constructor
		/// </summary>
		internal VariableMappingAutomation(IPlatformTriggerVariableMapping owner)
		{
			// Owner is assigned before EstablishDisposingHandling, which reads it to decide
			// whether to subscribe.
			this.Owner = owner;
			EstablishDisposingHandling();
		}

		string torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal.Name
		{
			// The description name is the owner's SymbolName, which is also the key the
			// collection's Item uses for string lookups.
			get { return Owner.SymbolName; }
		}

		void torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal.Remove()
		{
			// The active check comes before Owner.Remove, so an active trigger rejects the removal
			// and the mapping stays. The 'as' cast yields null for other
			// IPlatformTriggerVariableMapping types, and reading Parent then throws
			// NullReferenceException.
			TriggerAutomation.ThrowExceptionWhenActive((Owner as PlatformTriggerVariableMapping).Parent.Parent);
			Owner.Remove();
		}

		string torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal.VariableName
		{
			// VariableName comes from UniqueName, not from SymbolName, so it can differ from Name.
			get { return Owner.UniqueName; }
		}

		private bool IsValid
		{
			get
			{
				return this.Owner != null;
			}
		}

		private void EstablishDisposingHandling()
		{
			// Because of the type test, an owner that lacks IDisposingProvider is never
			// subscribed, and its wrapper stays valid for as long as it lives.
			if(this.Owner != null
				&& this.Owner is IDisposingProvider)
			{
				((IDisposingProvider)this.Owner).Disposing += new EventHandler(Owner_Disposing);
			}
		}

		private void Owner_Disposing(object sender, EventArgs e)
		{
			((IDisposingProvider)this.Owner).Disposing -= new System.EventHandler(Owner_Disposing);
			this.Owner = null;
		}

		object IInternalObjectProvider.InternalObject
		{
			get { return this.Owner; }
		}

		/// <summary>
		/// Owner of the automation object
		/// </summary>
		protected IPlatformTriggerVariableMapping Owner
		{
			// Protected, so the MP subclass reads the owner that the base constructor stored.
			get;
			set;
		}
	}

	/// <summary>
	/// ControlDesk's Automation Object of a Variable Mapping for MicroProcessors
	/// </summary>
	[ComVisible(true)]
	[ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP))]
	public class VariableMappingAutomationMP : VariableMappingAutomation, torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP, IInternalObjectProvider, torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingMPInternal
	{
		/// <summary>
		/// Variable description name 
		/// </summary>
		string torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP.Name
		{
			get
			{
				// Handed-over calls bind to the MP interface's getter by its full
				// explicit-implementation name.
				if(m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<string> invoker = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP.get_Name");
					return m_STAInvoker.Call<string>(invoker);
				}
				using(new AutomationFlag(true))
				{
					if(IsValid)
					{
						// Name is served by the base internal implementation, so both wrapper
						// types return SymbolName.
						return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal)this).Name;
					}
					throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Platform name
		/// </summary>
		string torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP.PlatformName
		{
			get
			{
				if(m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<string> invoker = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP.get_PlatformName");
					return m_STAInvoker.Call<string>(invoker);
				}
				using(new AutomationFlag(true))
				{
					if(IsValid)
					{
						// PlatformName is the only member that goes through the MP internal
						// interface.
						return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingMPInternal)this).PlatformName;
					}
					throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Variable name
		/// </summary>
		string torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP.VariableName
		{
			get
			{
				if(m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<string> invoker = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP.get_VariableName");
					return m_STAInvoker.Call<string>(invoker);
				}
				using(new AutomationFlag(true))
				{
					if(IsValid)
					{
						// VariableName is also served by the base internal implementation and so
						// returns UniqueName.
						return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal)this).VariableName;
					}
					throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Removes the variable mapping
		/// </summary>
		void torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP.Remove()
		{
			if(m_STAInvoker.InvokeRequired)
			{
				STACallWrapperVoid invoker = (STACallWrapperVoid)Delegate.CreateDelegate(typeof(STACallWrapperVoid), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappingMP.Remove");
				m_STAInvoker.Call(invoker);
				return;
			}
			using(new AutomationFlag(true))
			{
				if(IsValid)
				{
					((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingInternal)this).Remove();
					return;
				}
				throw new COMException("Object is invalid.");
			}
		}
		/// <summary>
		/// A separate invoker from the base class's private field of the same name.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Internal constructor
		/// </summary>
		internal VariableMappingAutomationMP(IPlatformTriggerVariableMapping owner)
			: base(owner)
		{
		}

		/// <summary>
		/// Reads the inherited Owner, so it turns false once the base disposing handler has cleared
		/// it.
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
			if(this.Owner != null
				&& this.Owner is IDisposingProvider)
			{
				((IDisposingProvider)this.Owner).Disposing += new EventHandler(Owner_Disposing);
			}
		}

		private void Owner_Disposing(object sender, EventArgs e)
		{
			((IDisposingProvider)this.Owner).Disposing -= new System.EventHandler(Owner_Disposing);
			this.Owner = null;
		}

		/// <summary>
		/// Returns the same inherited Owner as the base implementation, which is null after
		/// disposal.
		/// </summary>
		object IInternalObjectProvider.InternalObject
		{
			get { return this.Owner; }
		}

		string torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingMPInternal.PlatformName
		{
			get
			{
				// The hard cast throws InvalidCastException for owners of another type; the
				// display name comes from the mapping's Parent.
				return ((PlatformTriggerVariableMapping)Owner).Parent.PlatformDisplayName;
			}
		}
	}
}
