/*
 * Exposes one duration trigger to COM automation clients as a thin wrapper around an internal
 * DurationTrigger held in Owner. Each public interface member first asks m_STAInvoker whether the
 * call must move to another thread and, if so, re-enters the same member there. Otherwise it
 * validates the wrapper and forwards to the matching internal interface member, which reads or
 * writes Owner. The constructor subscribes to the owner's Disposing event, and once that event
 * fires Owner is cleared and every public member throws COMException.
 */
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using System;
    using System.Runtime.InteropServices;

    using torneTec.Common.Automation.Implementation;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;
    using torneTec.Common.Automation;
    using torneTec.MeasurementConfiguration.Manager;

    #region Documentation in the Automation Interfaces Reference

    /// <summary>
    /// CLASS documentation in the Automation Interfaces Reference.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementDurationTrigger))]
    public class DurationTriggerAutomation : IXaMeasurementDurationTrigger, IInternalObjectProvider, IXaMeasurementDurationTriggerInternal
    {
        /// <summary>
        /// Decides for each call whether it has to be re-dispatched, and performs that dispatch;
        /// each wrapper instance gets its own invoker.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        double IXaMeasurementDurationTrigger.Duration
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Delegate.CreateDelegate binds to the explicit implementation by its full
                    // name: namespace, interface and accessor. Renaming the interface or its
                    // namespace therefore fails only at run time, with an ArgumentException, and
                    // only when a call actually needs dispatch.
                    STAInvoker.STACallWrapper<double> sta_call = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTrigger.get_Duration");
                    // The redirected call runs this same getter again, where InvokeRequired is
                    // expected to be false, so it falls through to the checked path below.
                    return m_STAInvoker.Call<double>(sta_call);
                }
                
                // The flag is held only for the validity check and the forwarded read, and the
                // using block disposes it even when COMException is thrown.
                using (var automation_flag = new AutomationFlag(true))
                {
                    if (!IsValid)
                    {
                        // Raised once Owner_Disposing has cleared Owner; without it the forwarded
                        // read would reach a null Owner and fail with a NullReferenceException
                        // instead.
                        throw new COMException("Object is invalid.");
                    }

                    // The cast is needed because both Duration implementations are explicit; it
                    // reaches the internal one, which reads Owner directly.
                    return ((IXaMeasurementDurationTriggerInternal)this).Duration;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> sta_call = (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTrigger.set_Duration");
                    // The setter uses the void wrapper and passes the value along; the else branch
                    // keeps the local path from running a second time on this thread after the
                    // dispatched call returns.
                    m_STAInvoker.Call<double>(sta_call, value);
                }
                else
                {
                    using (var automation_flag = new AutomationFlag(true))
                    {
                        if (!IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaMeasurementDurationTriggerInternal)this).Duration = value;
                    }
                }
            }
        }

        bool IXaMeasurementDurationTrigger.Enabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> sta_call = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTrigger.get_Enabled");
                    return m_STAInvoker.Call<bool>(sta_call);
                }

                using (var automation_flag = new AutomationFlag(true))
                {
                    if (!IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }

                    return ((IXaMeasurementDurationTriggerInternal)this).Enabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> sta_call = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTrigger.set_Enabled");
                    m_STAInvoker.Call<bool>(sta_call, value);
                }
                else
                {
                    using (var automation_flag = new AutomationFlag(true))
                    {
                        if (!IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaMeasurementDurationTriggerInternal)this).Enabled = value;
                    }
                }
            }
        }

        string IXaMeasurementDurationTrigger.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> sta_call = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTrigger.get_Name");
                    return m_STAInvoker.Call<string>(sta_call);
                }
                
                using (var automation_flag = new AutomationFlag(true))
                {
                    if (!IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }

                    return ((IXaMeasurementDurationTriggerInternal)this).Name;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<string> sta_call = (STAInvoker.STACallWrapperVoid<string>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTrigger.set_Name");
                    m_STAInvoker.Call<string>(sta_call, value);
                }
                else
                {
                    using (var automation_flag = new AutomationFlag(true))
                    {
                        if (!IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaMeasurementDurationTriggerInternal)this).Name = value;
                    }
                }
            }
        }

        void IXaMeasurementDurationTrigger.Remove()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Remove takes no argument and returns nothing, so the non-generic void wrapper is
                // used.
                STAInvoker.STACallWrapperVoid sta_call = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(
                    typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementDurationTrigger.Remove");
                m_STAInvoker.Call(sta_call);
            }
            else
            {
                using (var automation_flag = new AutomationFlag(true))
                {
                    if (!IsValid)
                    {
                        throw new COMException("Object is invalid.");
                    }

                    ((IXaMeasurementDurationTriggerInternal)this).Remove();
                }
            }
        }

        #endregion

        /// <summary>
        /// Internal and automation object are possible invalid. We have to protect us against these objects.
        /// </summary>
        private bool IsValid
        {
            get
            {
                // Owner is null only if the constructor received null or after the owner raised
                // Disposing; in both cases the wrapper can no longer serve calls.
                return null != Owner;
            }
        }

        private void EstablishDisposingHandling()
        {
            // Subscription is skipped for a null owner. A non-null owner must implement
            // IDisposingProvider, or the cast below throws InvalidCastException out of the
            // constructor.
            if (null != Owner)
            {
                if (null != Owner)
                {
                    ((Manager.InternalInterfaces.IDisposingProvider)Owner).Disposing += Owner_Disposing;
                }
            }
        }

        /// <summary>
        /// Detaches this handler while Owner is still set, because the cast reads it. It then
        /// clears Owner, so IsValid turns false and later public calls throw COMException instead
        /// of touching a disposed object.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((Manager.InternalInterfaces.IDisposingProvider)Owner).Disposing -= Owner_Disposing;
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
                // Returns null once the owner has been disposed, so code unwrapping the automation
                // object has to handle that.
                return Owner;
            }
        }

        /// <summary>
        /// Only the constructor and Owner_Disposing assign it; the internal getter lets other code
        /// in the assembly reach the wrapped trigger.
        /// </summary>
        internal DurationTrigger Owner { get; private set; }
          
        #region Constructor, Destructor

        /// <summary>
        /// Creates an automation DurationTrigger using the DurationTrigger passed.
        /// </summary>
        /// <param name="owner">The DurationTrigger for the new automation instance.</param>
        internal DurationTriggerAutomation(DurationTrigger owner)
        {
            // Owner is assigned before EstablishDisposingHandling because that method subscribes
            // through it.
            Owner = owner;
            EstablishDisposingHandling();
        }

        #endregion

        #region IXaTriger Member

        /// <summary>
        /// The internal members do no thread dispatch or validity check and assume a non-null
        /// Owner; the public members above supply both before forwarding here.
        /// </summary>
        double IXaMeasurementDurationTriggerInternal.Duration
        {
            get { return Owner.Duration; }
            set
            {
                // Each write and Remove is first passed to
                // TriggerAutomation.ThrowExceptionWhenActive, so any exception it raises leaves
                // the owner unchanged; reads skip this check.
                TriggerAutomation.ThrowExceptionWhenActive(Owner);
                Owner.Duration = value;
            }
        }

        bool IXaMeasurementDurationTriggerInternal.Enabled
        {
            get { return Owner.Enabled; }
            set
            {
                TriggerAutomation.ThrowExceptionWhenActive(Owner);
                Owner.Enabled = value;
            }
        }

        string IXaMeasurementDurationTriggerInternal.Name
        {
            get { return Owner.Name; }
            set
            {
                TriggerAutomation.ThrowExceptionWhenActive(Owner);
                Owner.Name = value;
            }
        }

        /// <summary>
        /// This is public rather than explicit, so code holding the class type can call it
        /// directly, without the thread dispatch and IsValid check that the interface member adds.
        /// </summary>
        public void Remove()
        {
            TriggerAutomation.ThrowExceptionWhenActive(Owner);
            // Removal is delegated to the owner. This wrapper keeps its Owner reference
            // afterwards, so IsValid stays true unless the owner also raises Disposing.
            Owner.Remove();
        }

        #endregion
    }
}
