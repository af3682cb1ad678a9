/*
 * Exposes a platform trigger to COM automation by wrapping an IDomainPlatformTrigger held in
 * Owner. Each IXaMeasurementPlatformTrigger member first hands the call to the invoker when a
 * thread switch is needed, re-entering itself there. It then checks that Owner is still set and
 * forwards to the matching IXaMeasurementPlatformTriggerInternal member, which reads or writes
 * Owner directly. When the owner raises Disposing, the wrapper drops its reference, so later COM
 * calls fail with COMException. The owner keeps the timeout as a nullable value, which two
 * properties present as a flag plus a number.
 */
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.Test.ControlDesk.MeasurementConfiguration;
using torneTec.ToolAutomation.ControlDeskNG;
using System;
using System.Runtime.InteropServices;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Marked visible to COM with IXaMeasurementPlatformTrigger as the default interface, so COM
    /// clients reach the explicitly implemented members, which switch threads and check validity,
    /// rather than the bare public ones.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementPlatformTrigger))]
    public class PlatformTriggerAutomation : IXaMeasurementPlatformTrigger, IInternalObjectProvider, IXaMeasurementPlatformTriggerInternal
    {
        /// <summary>
        /// Each wrapper has its own invoker: InvokeRequired says whether the current thread must
        /// hand the call over, and Call runs a wrapped delegate through the invoker and passes back
        /// its result.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// The public members implement the internal interface by passing straight through to
        /// Owner, with no thread switch or validity check; the explicit COM members perform both
        /// before calling them.
        /// </summary>
        public string Name
        {
            get
            {
                return Owner.Name;
            }

            set
            {
                Owner.Name = value;
            }
        }

        /// <summary>
        /// Returns the owner's own validity; the COM IsValid getter reaches this only after
        /// confirming that Owner is non-null.
        /// </summary>
        bool IXaMeasurementPlatformTriggerInternal.IsValid
        {
            get
            {
                return Owner.IsValid;
            }
        }

        public double Delay
        {
            get
            {
                return Owner.Delay;
            }

            set
            {
                Owner.Delay = value;
            }
        }

        public string Condition
        {
            get
            {
                return Owner.Condition;
            }

            set
            {
                Owner.Condition = value;
            }
        }

        /// <summary>
        /// Builds a new PlatformTriggerDefinesAutomation around Owner.Defines on every read, so two
        /// reads return distinct wrapper objects.
        /// </summary>
        public object Defines
        {
            get
            {
                return new PlatformTriggerDefinesAutomation(Owner.Defines);
            }
        }

        /// <summary>
        /// The timeout counts as enabled whenever Owner.Timeout holds a value. Setting true stores
        /// 1 and replaces any existing timeout, so a trigger with timeout 5 reads 1 afterwards;
        /// setting false clears it to null.
        /// </summary>
        public bool UseTimeout
        {
            get
            {
                return Owner.Timeout != null;
            }

            set
            {
                Owner.Timeout = value ? 1 : null;
            }
        }

        /// <summary>
        /// Reads 0 when no timeout is set, through GetValueOrDefault. Writing any value, including
        /// 0, stores it and so also turns UseTimeout on.
        /// </summary>
        public double Timeout
        {
            get
            {
                return Owner.Timeout.GetValueOrDefault();
            }

            set
            {
                Owner.Timeout = value;
            }
        }

        public void Remove()
        {
            Owner.Remove();
        }

        /// <summary>
        /// Internal, so only code in this assembly creates wrappers. Subscribing to disposal here
        /// makes the wrapper follow the owner's lifetime from the start; a null owner is accepted
        /// but leaves the wrapper invalid.
        /// </summary>
        internal PlatformTriggerAutomation(IDomainPlatformTrigger owner)
        {
            Owner = owner;
            EstablishDisposingHandling();
        }

        /// <summary>
        /// Every explicit COM member follows one pattern. If a thread switch is needed, the same
        /// member is wrapped in a delegate, run through the invoker and its result returned. On the
        /// right thread the call runs inside an AutomationFlag scope and forwards to the internal
        /// member, and a detached owner raises COMException instead of a NullReferenceException.
        /// </summary>
        string IXaMeasurementPlatformTrigger.Condition
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<string>(() => ((IXaMeasurementPlatformTrigger)this).Condition);
                    return m_STAInvoker.Call(dlg);
                }
                // The using block disposes the flag on every exit path, including the throw below.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerInternal)this).Condition;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapperVoid<string>(v => ((IXaMeasurementPlatformTrigger)this).Condition = v);
                    m_STAInvoker.Call(dlg, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementPlatformTriggerInternal)this).Condition = value;
                        return;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        object IXaMeasurementPlatformTrigger.Defines
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<object>(() => ((IXaMeasurementPlatformTrigger)this).Defines);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerInternal)this).Defines;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        double IXaMeasurementPlatformTrigger.Delay
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<double>(() => ((IXaMeasurementPlatformTrigger)this).Delay);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerInternal)this).Delay;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapperVoid<double>(v => ((IXaMeasurementPlatformTrigger)this).Delay = v);
                    m_STAInvoker.Call(dlg, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementPlatformTriggerInternal)this).Delay = value;
                        return;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// The Owner null check runs first, so after disposal this getter throws COMException
        /// instead of returning false; it returns a value only for a live owner, and that value is
        /// the owner's own IsValid.
        /// </summary>
        bool IXaMeasurementPlatformTrigger.IsValid
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<bool>(() => ((IXaMeasurementPlatformTrigger)this).IsValid);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerInternal)this).IsValid;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        string IXaMeasurementPlatformTrigger.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<string>(() => ((IXaMeasurementPlatformTrigger)this).Name);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerInternal)this).Name;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapperVoid<string>(v => ((IXaMeasurementPlatformTrigger)this).Name = v);
                    m_STAInvoker.Call(dlg, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementPlatformTriggerInternal)this).Name = value;
                        return;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        double IXaMeasurementPlatformTrigger.Timeout
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<double>(() => ((IXaMeasurementPlatformTrigger)this).Timeout);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerInternal)this).Timeout;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapperVoid<double>(v => ((IXaMeasurementPlatformTrigger)this).Timeout = v);
                    m_STAInvoker.Call(dlg, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementPlatformTriggerInternal)this).Timeout = value;
                        return;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        bool IXaMeasurementPlatformTrigger.UseTimeout
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<bool>(() => ((IXaMeasurementPlatformTrigger)this).UseTimeout);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerInternal)this).UseTimeout;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapperVoid<bool>(v => ((IXaMeasurementPlatformTrigger)this).UseTimeout = v);
                    m_STAInvoker.Call(dlg, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementPlatformTriggerInternal)this).UseTimeout = value;
                        return;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Forwards removal to the owner through the internal interface; the wrapper becomes
        /// invalid only if the owner later raises Disposing.
        /// </summary>
        void IXaMeasurementPlatformTrigger.Remove()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                var dlg = new STACallWrapperVoid(((IXaMeasurementPlatformTrigger)this).Remove);
                m_STAInvoker.Call(dlg);
                return;
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IXaMeasurementPlatformTriggerInternal)this).Remove();
                    return;
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Valid here means only that an owner is still attached; Owner_Disposing sets it to null.
        /// </summary>
        private bool IsValid
        {
            get
            {
                return Owner != null;
            }
        }

        /// <summary>
        /// Owners that do not implement IDisposingProvider get no subscription, so their wrappers
        /// stay valid for as long as the wrappers exist.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            if (Owner != null && Owner is IDisposingProvider)
            {
                ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
            }
        }

        /// <summary>
        /// Unsubscribes before clearing Owner, because the cast needs the reference; clearing it
        /// then makes IsValid false and drops this wrapper's hold on the domain object.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
            Owner = null;
        }

        /// <summary>
        /// Hands internal code the wrapped domain object instead of the COM surface; returns null
        /// once the owner has been disposed.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get
            {
                return Owner;
            }
        }

        /// <summary>
        /// Only this class changes the owner: the constructor sets it once and disposal clears it.
        /// </summary>
        internal IDomainPlatformTrigger Owner { get; private set; }
    }
}
