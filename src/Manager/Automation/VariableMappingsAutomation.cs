/*
 * Exposes a PlatformTriggerVariableMappings collection to COM automation clients. Public members
 * move to the STA thread when required, confirm that Owner is still set, and then forward either
 * to the base-internal interface (count, lookup by name, enumeration, removal of all) or to this
 * class's own internal Add and Item, which work directly on Owner. Add refuses changes while the
 * owning trigger is active and takes the platform name from Owner's chain of parents. Both Add and
 * Item return new VariableMappingAutomation wrappers. When the owner is disposed, this wrapper
 * loses its owner in the same way as the other automation classes.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.Common.Automation.Implementation;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using System.Collections.Generic;
using System.Linq;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
	/// <summary>
	/// ControlDesk's Automation Object of a Variable Mapping Collection
	/// </summary>
	[ComVisible(true)]
	[ComDefaultInterface(typeof(torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings))]
	public class VariableMappingsAutomation : VariableMappingsBaseAutomation, IXaMeasurementVariableMappings, IInternalObjectProvider, torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsInternal
	{
		/// <summary>
		/// Gets the number of variable mappings
		/// </summary>
		int torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.Count
		{
			get
			{
				// Runs this getter again on the STA thread through the delegate bound by name.
				if(m_STAInvoker.InvokeRequired)
				{
					STACallWrapper<int> invoker = (STACallWrapper<int>)Delegate.CreateDelegate(typeof(STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.get_Count");
					return m_STAInvoker.Call<int>(invoker);
				}
				using(new AutomationFlag(true))
				{
					if(IsValid)
					{
						// Count is read through the base-internal interface, not through
						// IXaMeasurementVariableMappingsInternal.
						return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsBaseInternal)this).Count;
					}
					throw new COMException("Object is invalid.");
				}
			}
		}

		/// <summary>
		/// Adds a new variable mapping
		/// </summary>
		/// <param name="Name">Description name</param>
		/// <param name="VariableName">Variable name</param>
		/// <returns>Automation object</returns>
		torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.Add(string Name, string VariableName)
		{
			if(m_STAInvoker.InvokeRequired)
			{
				STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, string, string> invoker = (STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, string, string>)Delegate.CreateDelegate(typeof(STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, string, string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.Add");
				// Both strings are passed on in order, matching the two string parameters of the
				// Add the delegate binds to.
				return m_STAInvoker.Call<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, string, string>(invoker, Name, VariableName);
			}
			using(new AutomationFlag(true))
			{
				if(IsValid)
				{
					// Validation and the active-trigger check happen in the internal Add, not in
					// this wrapper.
					return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsInternal)this).Add(Name, VariableName);
				}
				throw new COMException("Object is invalid.");
			}
		}

		/// <summary>
		/// Checks if Contains variable mapping
		/// </summary>
		/// <param name="Name">Variable description name</param>
		/// <returns>True if there's a variable mapping with the given name (variable description) </returns>
		bool torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.Contains(string Name)
		{
			if(m_STAInvoker.InvokeRequired)
			{
				STACallWrapper<bool, string> invoker = (STACallWrapper<bool, string>)Delegate.CreateDelegate(typeof(STACallWrapper<bool, string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.Contains");
				return m_STAInvoker.Call<bool, string>(invoker, Name);
			}
			using(new AutomationFlag(true))
			{
				if(IsValid)
				{
					// Contains accepts only a description name, and the check runs through the
					// base-internal interface.
					return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsBaseInternal)this).Contains(Name);
				}
				throw new COMException("Object is invalid.");
			}
		}

		/// <summary>
		/// Provides an enumerator object
		/// </summary>
		/// <returns>The enumerator object</returns>
		IEnumerator torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.GetEnumerator()
		{
			if(m_STAInvoker.InvokeRequired)
			{
				STACallWrapper<IEnumerator> invoker = (STACallWrapper<IEnumerator>)Delegate.CreateDelegate(typeof(STACallWrapper<IEnumerator>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.GetEnumerator");
				return m_STAInvoker.Call<IEnumerator>(invoker);
			}
			using(new AutomationFlag(true))
			{
				if(IsValid)
				{
					// Enumeration comes from the base-internal interface;
					// CreateVariableMappingAutomationObject below is this class's override of the
					// base factory.
					return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsBaseInternal)this).GetEnumerator();
				}
				throw new COMException("Object is invalid.");
			}
		}

		/// <summary>
		/// Returns a variable mapping via its name or index
		/// </summary>
		/// <param name="Index">Name (variable description name) or index of the variable mapping</param>
		/// <returns>Automation of the variable mapping</returns>
		torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.Item(object Index)
		{
			if(m_STAInvoker.InvokeRequired)
			{
				STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, object> invoker = (STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, object>)Delegate.CreateDelegate(typeof(STACallWrapper<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.Item");
				return m_STAInvoker.Call<torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping, object>(invoker, Index);
			}
			using(new AutomationFlag(true))
			{
				if(IsValid)
				{
					// Item goes to this class's internal implementation, which accepts either a
					// name or an index.
					return ((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsInternal)this).Item(Index);
				}
				throw new COMException("Object is invalid.");
			}
		}

		/// <summary>
		/// Removes all variable mappings
		/// </summary>
		void torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.RemoveAll()
		{
			if(m_STAInvoker.InvokeRequired)
			{
				STACallWrapperVoid invoker = (STACallWrapperVoid)Delegate.CreateDelegate(typeof(STACallWrapperVoid), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMappings.RemoveAll");
				m_STAInvoker.Call(invoker);
				return;
			}
			using(new AutomationFlag(true))
			{
				// RemoveAll is carried out through the base-internal interface.
				if(IsValid)
				{
					((torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsBaseInternal)this).RemoveAll();
					return;
				}
				throw new COMException("Object is invalid.");
			}
		}
		/// <summary>
		/// Separate from the invoker of the base class.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Internal constructor
		/// </summary>
		internal VariableMappingsAutomation(PlatformTriggerVariableMappings owner)
			: base(owner)
		{
			// Runs after the base constructor has received owner, so Owner is already available
			// for subscribing.
			EstablishDisposingHandling();
		}

		/// <summary>
		/// Adds a new variable mapping
		/// </summary>
		/// <param name="name">Description name</param>
		/// <param name="variableName">Variable name</param>
		/// <returns>Automation object</returns>
		torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsInternal.Add(string name, string variableName)
		{
			// This check runs first, so an active trigger rejects the call even when the names are
			// empty. A null name or variableName is not caught here and throws
			// NullReferenceException on Length.
			TriggerAutomation.ThrowExceptionWhenActive(this.Owner.Parent);
			// Empty strings are rejected; for example, Add("", "x") throws ArgumentException.
			if(name.Length == 0 || variableName.Length == 0)
			{
				throw new ArgumentException();
			}
			// The platform name is reached from the collection through three Parent links; a null
			// link anywhere on that chain throws NullReferenceException.
			string platformName = this.Owner.Parent.Parent.Parent.Name;
			var result = Owner.Add(name, variableName, platformName);
			// The owner's Add signals rejection with null, and that becomes ArgumentException, so
			// a wrapper around null is never returned.
			if(result == null)
			{
				throw new ArgumentException();
			}
			// Always the plain wrapper, never the MP variant.
			return new VariableMappingAutomation(result);
		}

		/// <summary>
		/// Item mapping
		/// </summary>
		/// <param name="index">Index</param>
		/// <returns>Variable mapping automation object</returns>
		torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementVariableMapping torneTec.ToolAutomation.ControlDeskNG.Internal.IXaMeasurementVariableMappingsInternal.Item(object index)
		{
			try
			{
				if(index is string)
				{
					// String keys are matched against SymbolName, the value the wrapper's Name
					// returns. First throws when nothing matches, and the earliest of any
					// duplicates wins.
					return new VariableMappingAutomation(Owner.First(p => p.SymbolName == (string)index));
				}
				else
				{
					// Other keys go through Convert.ToInt32: null becomes 0 and 1.7 becomes 2,
					// while an object with no integer conversion throws InvalidCastException.
					return new VariableMappingAutomation(Owner.Item(Convert.ToInt32(index)));
				}
			}
			catch(SystemException)
			{
				// Every SystemException from the lookup, the conversion or the owner's Item
				// reaches the client as a bare ArgumentException.
				throw new ArgumentException();
			}
		}

		/// <summary>
		/// Creates variable mapping automation object
		/// </summary>
		protected override object CreateVariableMappingAutomationObject(torneTec.Common.MeasurementConfiguration.IPlatformTriggerVariableMapping owner)
		{
			// Overrides the base factory, so the wrappers it creates are of the plain, non-MP
			// type.
			return new VariableMappingAutomation(owner);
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
			// Only owners that implement IDisposingProvider are subscribed; for any other owner
			// the wrapper stays valid for good.
			if(this.Owner != null
				&& this.Owner is IDisposingProvider)
			{
				((IDisposingProvider)this.Owner).Disposing += new EventHandler(Owner_Disposing);
			}
		}

		private void Owner_Disposing(object sender, EventArgs e)
		{
			((IDisposingProvider)this.Owner).Disposing -= new System.EventHandler(Owner_Disposing);
			// With Owner cleared, IsValid is false and later public calls throw COMException.
			this.Owner = null;
		}

		object IInternalObjectProvider.InternalObject
		{
			// Null after the owner has been disposed.
			get { return this.Owner; }
		}
	}
}
