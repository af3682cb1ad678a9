/*
 * Exposes the collection of duration triggers to COM automation clients by wrapping an internal
 * DurationTriggers held in Owner. Public interface members re-dispatch through m_STAInvoker when
 * required, check that Owner is still set, and then forward to the internal interface
 * implementation. The internal members look triggers up by name or index, enumerate them or add
 * new ones, returning a new DurationTriggerAutomation around each trigger handed out. Contains,
 * Item and Add also require a loaded experiment, and Item and Add turn most system exceptions into
 * ArgumentException.
 */
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;
    using torneTec.Common.Automation.Implementation;
    using torneTec.Common.Automation;

    #region Documentation in the Automation Interfaces Reference

    /// <summary>
    /// CLASS documentation in the Automation Interfaces Reference.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementDurationTriggers))]
    public class DurationTriggersAutomation : IXaMeasurementDurationTriggers, IInternalObjectProvider, IXaMeasurementDurationTriggersInternal
    {
        /// <summary>
        /// Each collection wrapper has its own invoker; every public member asks it whether the
        /// call must be moved before doing any work.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        int IXaMeasurementDurationTriggers.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The bound name must match the explicit implementation's full name exactly; a
                    // mismatch shows up as an ArgumentException only when a call actually needs
                    // dispatch.
                    STAInvoker.STACallWrapper<int> sta_call = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(
                         typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTriggers.get_Count");
                    return m_STAInvoker.Call<int>(sta_call);
                }
                
                using (var automation_flag = new AutomationFlag(true))
                {
                    if (!IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }

                    return ((IXaMeasurementDurationTriggersInternal)this).Count;
                }
            }
        }

        IXaMeasurementDurationTrigger IXaMeasurementDurationTriggers.Add(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Add takes one string and returns a value, so the two-parameter generic wrapper
                // is used and Name is passed through on dispatch.
                STAInvoker.STACallWrapper<IXaMeasurementDurationTrigger, string> sta_call = (STAInvoker.STACallWrapper<IXaMeasurementDurationTrigger, string>)Delegate.CreateDelegate(
                     typeof(STAInvoker.STACallWrapper<IXaMeasurementDurationTrigger, string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTriggers.Add");
                return m_STAInvoker.Call<IXaMeasurementDurationTrigger, string>(sta_call, Name);
            }
            
            using (var automation_flag = new AutomationFlag(true))
            {
                if (!IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

               // This reaches the public Add method below, which implicitly implements the
               // internal interface's Add.
               return ((IXaMeasurementDurationTriggersInternal)this).Add(Name);
            }
        }

        bool IXaMeasurementDurationTriggers.Contains(object DurationTrigger)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, object> sta_call = (STAInvoker.STACallWrapper<bool, object>)Delegate.CreateDelegate(
                     typeof(STAInvoker.STACallWrapper<bool, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTriggers.Contains");
                return m_STAInvoker.Call<bool, object>(sta_call, DurationTrigger);
            }
            
            using (var automation_flag = new AutomationFlag(true))
            {
                if (!IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

                return ((IXaMeasurementDurationTriggersInternal)this).Contains(DurationTrigger);
            }
        }

        System.Collections.IEnumerator IXaMeasurementDurationTriggers.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<System.Collections.IEnumerator> sta_call = (STAInvoker.STACallWrapper<System.Collections.IEnumerator>)Delegate.CreateDelegate(
                     typeof(STAInvoker.STACallWrapper<System.Collections.IEnumerator>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTriggers.GetEnumerator");
                return m_STAInvoker.Call<System.Collections.IEnumerator>(sta_call);
            }
            
            using (var automation_flag = new AutomationFlag(true))
            {
                if (!IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

                return ((IXaMeasurementDurationTriggersInternal)this).GetEnumerator();
            }
        }

        IXaMeasurementDurationTrigger IXaMeasurementDurationTriggers.Item(object DurationTrigger)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaMeasurementDurationTrigger, object> sta_call = (STAInvoker.STACallWrapper<IXaMeasurementDurationTrigger, object>)Delegate.CreateDelegate(
                     typeof(STAInvoker.STACallWrapper<IXaMeasurementDurationTrigger, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTriggers.Item");
                return m_STAInvoker.Call<IXaMeasurementDurationTrigger, object>(sta_call, DurationTrigger);
            }
            
            using (var automation_flag = new AutomationFlag(true))
            {
                if (!IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

                return ((IXaMeasurementDurationTriggersInternal)this).Item(DurationTrigger);
            }
        }

        #endregion

        #region private

        /// <summary>
        /// Internal and automation object are possible invalid. We have to protect us against these objects.
        /// </summary>
        private bool IsValid
        {
            get
            {
                // False only after Owner_Disposing has cleared Owner, or if the constructor
                // received null.
                return null != Owner;
            }
        }

        private void EstablishDisposingHandling()
        {
            if (null != Owner)
            {
                // Unlike the single-trigger wrapper, this accepts an owner that does not implement
                // IDisposingProvider; such an owner simply never invalidates the wrapper.
                if (null != Owner as Manager.InternalInterfaces.IDisposingProvider)
                {
                    (Owner as Manager.InternalInterfaces.IDisposingProvider).Disposing += Owner_Disposing;
                }
            }
        }

        /// <summary>
        /// Detaches while Owner is still set, because the as-cast reads it, then clears Owner so
        /// every later public call throws COMException.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            (Owner as Manager.InternalInterfaces.IDisposingProvider).Disposing -= Owner_Disposing;
            Owner = null;
        }

        /// <summary>
        /// From the IInternalObjectProvider interface.
        /// Gives access to the internal object behind the automation object.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get
            {
                // Null once the owner has raised Disposing.
                return Owner;
            }
        }

        /// <summary>
        /// Property for a internal object of type DurationTriggers.
        /// </summary>
        private DurationTriggers Owner { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates an automation DurationTriggers using the DurationTriggers passed.
        /// </summary>
        /// <param name="owner">The DurationTriggers for the new automation instance.</param>
        internal DurationTriggersAutomation(DurationTriggers owner)
        {
            // Assigned before EstablishDisposingHandling, which subscribes through Owner.
            Owner = owner;

            EstablishDisposingHandling();
        }

        #endregion

        #region AutomationExperimentTriggers members
        /// <summary>
        /// Only a string argument is looked up, by exact case-sensitive Name comparison; an index
        /// or any other type yields false rather than an exception. For example, Contains("T1") is
        /// true when some trigger is named T1, while Contains(0) is false even for a non-empty
        /// collection.
        /// </summary>
        bool IXaMeasurementDurationTriggersInternal.Contains(object durationTrigger)
        {
            // If there is no active experiment, throw an exception.
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                // Thrown before any lookup, so the experiment check applies even to arguments that
                // would simply return false.
                throw new InvalidOperationException(Properties.Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            bool contains = false;

            if (durationTrigger is string)
            {
                // FirstOrDefault stops at the first matching name, so duplicate names still count
                // as contained.
                contains = Owner.FirstOrDefault<DurationTrigger>(t => t.Name == (string)durationTrigger) != null;
            }

            return contains;
        }

        /// <summary>
        /// Reads Owner without the experiment check that Contains, Item and Add perform.
        /// </summary>
        int IXaMeasurementDurationTriggersInternal.Count { get { return Owner.Count; } }

        System.Collections.IEnumerator IXaMeasurementDurationTriggersInternal.GetEnumerator()
        {
            // Each call of the factory builds a new DurationTriggerAutomation, so enumerated
            // wrappers are never the same objects as those returned by Item or Add.
            return new AutomationEnumerator(Owner, obj => new DurationTriggerAutomation(obj as DurationTrigger));
        }

        /// <summary>
        /// A string selects by name; anything else is converted to an int and used as an index into
        /// Owner.
        /// </summary>
        IXaMeasurementDurationTrigger IXaMeasurementDurationTriggersInternal.Item(object durationTrigger)
        {
            // If there is no active experiment, throw an exception.
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                // This sits outside the try block, so it reaches the caller as
                // InvalidOperationException instead of being turned into ArgumentException.
                throw new InvalidOperationException(Properties.Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            try
            {
                if (durationTrigger is string)
                {
                    // First throws InvalidOperationException when no trigger has that name, which
                    // the catch below reports as ArgumentException; with duplicate names the first
                    // match wins.
                    return new DurationTriggerAutomation(Owner.First<DurationTrigger>(p => p.Name == (string)durationTrigger));
                }
                else
                {
                    // Convert.ToInt32 rounds halves to even, so 2.5 selects index 2 and 2.6
                    // selects index 3. A null argument converts to 0. Unconvertible arguments
                    // throw InvalidCastException or OverflowException.
                    return new DurationTriggerAutomation(Owner[Convert.ToInt32(durationTrigger)]);
                }
            }
            catch (SystemException)
            {
                // Any SystemException from lookup, conversion or indexing is replaced by a bare
                // ArgumentException, so the client sees neither the original type nor its message.
                throw new ArgumentException();
            }
        }
        #endregion
 
        #region AutomationExperimentTriggers Methods

        /// <summary>
        /// This also implements the internal interface's Add, which the COM-facing Add forwards to,
        /// so the experiment check lives here.
        /// </summary>
        public IXaMeasurementDurationTrigger Add(string name)
        {
            // If there is no active experiment, throw an exception.
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                throw new InvalidOperationException(Properties.Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            try
            {
                // The created trigger is wrapped in a new DurationTriggerAutomation, whose
                // constructor subscribes to that trigger's Disposing event.
                return new DurationTriggerAutomation(Owner.AddDurationTrigger(name));
            }
            catch (ArgumentOutOfRangeException)
            {
                // ArgumentOutOfRangeException is itself a SystemException, so this clause has to
                // stay ahead of the next one for the exception to reach the caller with its
                // original type and message.
                throw;
            }
            catch (SystemException)
            {
                // Every other system exception from AddDurationTrigger becomes an
                // ArgumentException without a message.
                throw new ArgumentException();
            }
        }

        #endregion
    }
}
