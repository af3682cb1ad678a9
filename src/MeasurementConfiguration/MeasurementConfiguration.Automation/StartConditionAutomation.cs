/*
 * Exposes a recorder start condition to COM clients: whether it is enabled, how many cycles are
 * recorded, which trigger rule applies and the trigger delay. Every getter and setter has the same
 * shape. When the STAInvoker reports that a thread switch is needed, the accessor calls itself
 * back through the invoker. Otherwise, inside an AutomationFlag scope, it checks that the owner is
 * still set and forwards to the IXaStartConditionInternal implementation, which reads or writes
 * the owner. Owner disposal clears the reference, after which all accessors throw a COMException.
 */
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using System;
using System.Runtime.InteropServices;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{

    /// <summary>
    /// Implements the start condition automation.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaStartCondition))]
    public partial class StartConditionAutomation : IXaStartCondition, IInternalObjectProvider, IXaStartConditionInternal
    {
        /// <summary>
        /// Each wrapper instance holds its own invoker, which all eight accessors use to decide on
        /// and perform the thread switch.
        /// </summary>
        STAInvoker m_STAInvoker = new STAInvoker();

        #region IXaStartCondition Members

        /// <summary>
        /// Gets or sets whether the start condition is enabled
        /// </summary>
        bool IXaStartCondition.Enabled
        {
            get
            {
                // The marshalled delegate re-enters this getter and its result is returned
                // unchanged.
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> action = delegate()
                    {
                        return ((IXaStartCondition)this).Enabled;
                    };
                    return m_STAInvoker.Call(action);
                }
                // The flag scope closes on every exit, including the COMException path.
                using (new AutomationFlag(true))
                {
                    // Forwards to the internal implementation, which returns the owner's Enabled
                    // value directly.
                    if (IsValid == true)
                        return ((IXaStartConditionInternal)this).Enabled;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> action = delegate(bool p0)
                    {
                        ((IXaStartCondition)this).Enabled = p0;
                    };
                    // Setters pass the new value to the invoker as the delegate parameter p0
                    // rather than capturing it.
                    m_STAInvoker.Call(action, value);
                    // Returning stops the value from being assigned a second time on this thread.
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid == true)
                        ((IXaStartConditionInternal)this).Enabled = value;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of to be measured and recorded cycles
        /// </summary>
        int IXaStartCondition.RecordingCycles
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> action = delegate()
                    {
                        return ((IXaStartCondition)this).RecordingCycles;
                    };
                    return m_STAInvoker.Call(action);
                }
                using (new AutomationFlag(true))
                {
                    // The internal implementation maps RecordingCycles onto the owner's
                    // RecordingCycleCount without range checks of its own.
                    if (IsValid == true)
                        return ((IXaStartConditionInternal)this).RecordingCycles;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> action = delegate(int p0)
                    {
                        ((IXaStartCondition)this).RecordingCycles = p0;
                    };
                    m_STAInvoker.Call(action, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid == true)
                        ((IXaStartConditionInternal)this).RecordingCycles = value;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the related trigger rule
        /// </summary>
        IXaTriggerRule IXaStartCondition.Trigger
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaTriggerRule> action = delegate()
                    {
                        return ((IXaStartCondition)this).Trigger;
                    };
                    return m_STAInvoker.Call(action);
                }
                using (new AutomationFlag(true))
                {
                    // The internal getter looks up the owner's SelectedTriggerRule through
                    // MeasureDataManagementAccess and casts it with as, so a result that is not an
                    // IXaTriggerRule comes back as null.
                    if (IsValid == true)
                        return ((IXaStartConditionInternal)this).Trigger;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<IXaTriggerRule> action = delegate(IXaTriggerRule p0)
                    {
                        ((IXaStartCondition)this).Trigger = p0;
                    };
                    m_STAInvoker.Call(action, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // Only the rule's Name is stored on the owner, so the getter later returns
                    // whatever rule that name resolves to at that time.
                    if (IsValid == true)
                        ((IXaStartConditionInternal)this).Trigger = value;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Gets or sets the trigger delay
        /// </summary>
        double IXaStartCondition.TriggerDelay
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> action = delegate()
                    {
                        return ((IXaStartCondition)this).TriggerDelay;
                    };
                    return m_STAInvoker.Call(action);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid == true)
                        return ((IXaStartConditionInternal)this).TriggerDelay;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> action = delegate(double p0)
                    {
                        ((IXaStartCondition)this).TriggerDelay = p0;
                    };
                    m_STAInvoker.Call(action, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    // The delay is passed through to the owner's TriggerDelay unchanged.
                    if (IsValid == true)
                        ((IXaStartConditionInternal)this).TriggerDelay = value;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        #endregion

        #region internal methods
        #region Internal properties
        /// <summary>
        /// Validity of the automation object considering also the owner validity.
        /// </summary>
        private bool IsValid
        {
            get
            {
                // True only while an owner is referenced; Owner_Disposing sets it to null.
                return ((Owner != null) ? true : false);
            }
        }
        #endregion

        #region internal methods
        void EstablishDisposingHandling()
        {
            // Subscribes only when the owner implements IDisposingProvider; otherwise the wrapper
            // never becomes invalid on its own.
            if ((Owner != null) && (Owner is IDisposingProvider))
                ((IDisposingProvider)Owner).Disposing += new EventHandler(Owner_Disposing);
        }

        /// <summary>
        /// Unsubscribes with an equal delegate, then drops the owner so every later accessor throws
        /// a COMException.
        /// </summary>
        void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);
            Owner = null;
        }
        #endregion
        #endregion

        #region IInternalObjectProvider Members
        /// <summary>
        /// Provides the owner instance of the automation wrapper object.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get
            {
                // Returns null once the owner has been disposed.
                return this.Owner;
            }
        }
        /// <summary>
        /// Gets the owner of the object
        /// </summary>
        private IRecorderStartCondition Owner
        {
            get;
            set;
        }
        #endregion

        #region internal

        internal StartConditionAutomation(IRecorderStartCondition owner)
        {
            Owner = owner;
            // Needs Owner already assigned, because it reads Owner to decide whether to subscribe
            // to disposal.
            EstablishDisposingHandling();
        }
        #endregion
    }
}
