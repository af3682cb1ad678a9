/*
 * Exposes a collection of sample count triggers to COM clients by wrapping an internal
 * SampleCountTriggers owner. Each public interface member checks whether it must be marshalled
 * through the STAInvoker and, if so, re-enters itself that way; otherwise it sets an
 * AutomationFlag, checks that the owner is still present and delegates to the matching
 * internal-interface member. The internal Contains, Item and Add require a loaded experiment, look
 * triggers up by name or index, and wrap results in new SampleCountTriggerAutomation objects. When
 * the owner raises Disposing, the reference is dropped and every later public call throws
 * COMException.
 */
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
	/// <summary>
	/// This class implements the COM API for sample count triggers.
	/// </summary>
	[ComVisible(true)]
	[ComDefaultInterface(typeof(IXaMeasurementSampleCountTriggers))]
	public class SampleCountTriggersAutomation : IXaMeasurementSampleCountTriggers, IInternalObjectProvider, IXaMeasurementSampleCountTriggersInternal
	{
		/// <summary>
		/// Each wrapper has its own invoker, whose InvokeRequired decides whether a public call is
		/// re-dispatched before doing any work.
		/// </summary>
		private STAInvoker m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Initialisation constructor
		/// </summary>
		/// <param name="owner">Owner of the automation object(e.g. the trigger group).</param>
		internal SampleCountTriggersAutomation(SampleCountTriggers owner)
		{
			Owner = owner;
			// Subscribing here lets the wrapper notice when its owner is disposed, so IsValid
			// turns false instead of later calls reaching a disposed collection.
			EstablishDisposingHandling();
		}

		#region IXaMeasurementSampleCountTriggersInternal

		bool IXaMeasurementSampleCountTriggersInternal.Contains(object sampleCountTrigger)
		{
			if (!ProjectExperiment.Instance.IsExperimentLoaded)
				throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);

			// Only string arguments are searched, so a non-string argument such as the index 0
			// yields false even when a trigger exists at that index, unlike Item.
			bool exists = false;
			if (sampleCountTrigger is string)
			{
				// The name match uses string ==, so it is exact and case-sensitive.
				exists = Owner.FirstOrDefault<SampleCountTrigger>(t => t.Name == (string)sampleCountTrigger) != null;
			}
			return exists;
		}

		int IXaMeasurementSampleCountTriggersInternal.Count
		{
			get { return Owner.Count; }
		}

		System.Collections.IEnumerator IXaMeasurementSampleCountTriggersInternal.GetEnumerator()
		{
			// The lambda wraps each element the enumerator hands it in a new automation object.
			return new AutomationEnumerator(Owner, obj => new SampleCountTriggerAutomation(obj as SampleCountTrigger));
		}

		IXaMeasurementSampleCountTrigger IXaMeasurementSampleCountTriggersInternal.Item(object sampleCountTrigger)
		{
			if (!ProjectExperiment.Instance.IsExperimentLoaded)
				throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);

			try
			{
				if (sampleCountTrigger is string)
				{
					// First throws InvalidOperationException when no name matches, which is a
					// SystemException, so the catch below turns it into ArgumentException; with
					// duplicate names the first in collection order is returned.
					return new SampleCountTriggerAutomation(Owner.First<SampleCountTrigger>(p => p.Name == (string)sampleCountTrigger));
				}
				else
				{
					// Convert.ToInt32 treats a null argument as 0 and rounds doubles, so
					// Item(null) returns index 0 and Item(1.6) returns index 2.
					return new SampleCountTriggerAutomation(Owner[Convert.ToInt32(sampleCountTrigger)]);
				}
			}
			catch (SystemException)
			{
				// The original exception and its message are discarded here.
				throw new ArgumentException();
			}
		}

		IXaMeasurementSampleCountTrigger IXaMeasurementSampleCountTriggersInternal.Add(string name)
		{
			if (!ProjectExperiment.Instance.IsExperimentLoaded)
				throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);

			try
			{
				return new SampleCountTriggerAutomation(Owner.AddSampleCountTrigger(name));
			}
			catch (ArgumentOutOfRangeException)
			{
				// ArgumentOutOfRangeException derives from SystemException, so without this clause
				// the next catch would replace it with a plain ArgumentException.
				throw;
			}
			catch (SystemException)
			{
				throw new ArgumentException();
			}
		}
		#endregion

		#region IXaMeasurementSampleCountTriggers

		int IXaMeasurementSampleCountTriggers.Count
		{
			get
			{
				if (m_STAInvoker.InvokeRequired)
				{
					// The delegate calls this same property again, so when the invoker runs it the
					// call takes the direct path below.
					STAInvoker.STACallWrapper<int> fnct = () => ((IXaMeasurementSampleCountTriggers)this).Count;
					return m_STAInvoker.Call<int>(fnct);
				}
				// The flag object lives for the using block and is disposed even when the check
				// throws.
				using (new AutomationFlag(true))
				{
					if (IsValid)
						return ((IXaMeasurementSampleCountTriggersInternal)this).Count;
					else
						throw new COMException("Object is invalid.");
				}
			}
		}

		IXaMeasurementSampleCountTrigger IXaMeasurementSampleCountTriggers.Add(string Name)
		{
			if (m_STAInvoker.InvokeRequired)
			{
				// The method group refers back to this Add, giving the same re-entry as Count.
				STAInvoker.STACallWrapper<IXaMeasurementSampleCountTrigger, string> fnct = ((IXaMeasurementSampleCountTriggers)this).Add;
				return m_STAInvoker.Call<IXaMeasurementSampleCountTrigger, string>(fnct, Name);
			}
			using (new AutomationFlag(true))
			{
				if (IsValid)
					return ((IXaMeasurementSampleCountTriggersInternal)this).Add(Name);
				else
					throw new COMException("Object is invalid.");
			}
		}

		bool IXaMeasurementSampleCountTriggers.Contains(object SampleCountTrigger)
		{
			if (m_STAInvoker.InvokeRequired)
			{
				STAInvoker.STACallWrapper<bool, object> fnct = ((IXaMeasurementSampleCountTriggers)this).Contains;
				return m_STAInvoker.Call<bool, object>(fnct, SampleCountTrigger);
			}
			using (new AutomationFlag(true))
			{
				if (IsValid)
					return ((IXaMeasurementSampleCountTriggersInternal)this).Contains(SampleCountTrigger);
				else
					throw new COMException("Object is invalid.");
			}
		}

		System.Collections.IEnumerator IXaMeasurementSampleCountTriggers.GetEnumerator()
		{
			if (m_STAInvoker.InvokeRequired)
			{
				STAInvoker.STACallWrapper<System.Collections.IEnumerator> fnct = ((IXaMeasurementSampleCountTriggers)this).GetEnumerator;
				return m_STAInvoker.Call<System.Collections.IEnumerator>(fnct);
			}
			using (new AutomationFlag(true))
			{
				if (IsValid)
					return ((IXaMeasurementSampleCountTriggersInternal)this).GetEnumerator();
				else
					throw new COMException("Object is invalid.");
			}
		}

		IXaMeasurementSampleCountTrigger IXaMeasurementSampleCountTriggers.Item(object SampleCountTrigger)
		{
			if (m_STAInvoker.InvokeRequired)
			{
				STAInvoker.STACallWrapper<IXaMeasurementSampleCountTrigger, object> fnct =
					((IXaMeasurementSampleCountTriggers)this).Item;
				return m_STAInvoker.Call<IXaMeasurementSampleCountTrigger, object>(fnct, SampleCountTrigger);
			}
			using (new AutomationFlag(true))
			{
				if (IsValid)
					return ((IXaMeasurementSampleCountTriggersInternal)this).Item(SampleCountTrigger);
				else
					throw new COMException("Object is invalid.");
			}
		}
		#endregion

		#region helpers

		/// <summary>
		/// Only the owner reference is checked; it becomes false once Owner_Disposing has run.
		/// </summary>
		private bool IsValid
		{
			get { return Owner != null; }
		}

		private void EstablishDisposingHandling()
		{
			if (Owner != null)
			{
				if (Owner is IDisposingProvider)
				{
					(Owner as IDisposingProvider).Disposing += Owner_Disposing;
				}
			}
		}

		/// <summary>
		/// The handler is removed before Owner is cleared, because the cast needs the owner; in the
		/// other order the cast gives null and the unsubscribe throws NullReferenceException.
		/// </summary>
		private void Owner_Disposing(object sender, EventArgs e)
		{
			(Owner as IDisposingProvider).Disposing -= Owner_Disposing;
			Owner = null;
		}

		/// <summary>
		/// Provides access to the internal wrapped instance
		/// </summary>
		object IInternalObjectProvider.InternalObject
		{
			// Returns null once the owner has been disposed.
			get { return Owner; }
		}
		#endregion

		#region properties

		/// <summary>
		/// Gets the owner of this object.
		/// </summary>
		private SampleCountTriggers Owner
		{
			get;
			set;
		}
		#endregion
	}
}
