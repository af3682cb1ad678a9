/*
 * Exposes one define of a platform trigger, its symbol name and resource identifier, to COM
 * automation by wrapping an IDomainPlatformTriggerDefine held in Owner. COM calls enter through
 * the explicit IXaMeasurementPlatformTriggerDefine members. These hand themselves to the invoker
 * when a thread switch is needed, confirm that an owner is still attached, then forward to the
 * public internal-interface members that touch Owner directly. The owner's Disposing event
 * detaches the wrapper, and after that COM calls raise COMException.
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
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementPlatformTriggerDefine))]
    public class PlatformTriggerDefineAutomation : IXaMeasurementPlatformTriggerDefine, IInternalObjectProvider, IXaMeasurementPlatformTriggerDefineInternal
    {
        private STAInvoker m_STAInvoker = new STAInvoker();

        public string SymbolName
        {
            get
            {
                return Owner.SymbolName;
            }

            set
            {
                Owner.SymbolName = value;
            }
        }

        /// <summary>
        /// The COM name UniformResourceIdentifier maps to the owner's Uri property for both reading
        /// and writing.
        /// </summary>
        public string UniformResourceIdentifier
        {
            get
            {
                return Owner.Uri;
            }

            set
            {
                Owner.Uri = value;
            }
        }

        /// <summary>
        /// Passes straight through with no thread or validity checks; the explicit COM Remove
        /// supplies those.
        /// </summary>
        public void Remove()
        {
            Owner.Remove();
        }

        /// <summary>
        /// Subscribes to the owner's disposal right away, so a later Disposing from the owner
        /// invalidates this wrapper; a null owner leaves it invalid from the start.
        /// </summary>
        internal PlatformTriggerDefineAutomation(IDomainPlatformTriggerDefine owner)
        {
            Owner = owner;
            EstablishDisposingHandling();
        }

        /// <summary>
        /// As with every explicit member here: when InvokeRequired is true, the same member is
        /// wrapped and re-run through the invoker. Otherwise, inside an AutomationFlag scope, it
        /// forwards to the internal member if an owner is attached and throws COMException if not.
        /// </summary>
        string IXaMeasurementPlatformTriggerDefine.SymbolName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<string>(() => ((IXaMeasurementPlatformTriggerDefine)this).SymbolName);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerDefineInternal)this).SymbolName;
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
                    var dlg = new STACallWrapperVoid<string>(v => ((IXaMeasurementPlatformTriggerDefine)this).SymbolName = v);
                    m_STAInvoker.Call(dlg, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementPlatformTriggerDefineInternal)this).SymbolName = value;
                        return;
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        string IXaMeasurementPlatformTriggerDefine.UniformResourceIdentifier
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var dlg = new STACallWrapper<string>(() => ((IXaMeasurementPlatformTriggerDefine)this).UniformResourceIdentifier);
                    return m_STAInvoker.Call(dlg);
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementPlatformTriggerDefineInternal)this).UniformResourceIdentifier;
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
                    var dlg = new STACallWrapperVoid<string>(v => ((IXaMeasurementPlatformTriggerDefine)this).UniformResourceIdentifier = v);
                    m_STAInvoker.Call(dlg, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementPlatformTriggerDefineInternal)this).UniformResourceIdentifier = value;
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
        /// Remove takes no argument and returns nothing, so it uses the non-generic
        /// STACallWrapperVoid built straight from the method group.
        /// </summary>
        void IXaMeasurementPlatformTriggerDefine.Remove()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                var dlg = new STACallWrapperVoid(((IXaMeasurementPlatformTriggerDefine)this).Remove);
                m_STAInvoker.Call(dlg);
                return;
            }
            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    ((IXaMeasurementPlatformTriggerDefineInternal)this).Remove();
                    return;
                }
                else
                {
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// True while an owner is attached; only Owner_Disposing clears it.
        /// </summary>
        private bool IsValid
        {
            get
            {
                return Owner != null;
            }
        }

        /// <summary>
        /// Owners lacking IDisposingProvider get no subscription, so their wrappers never become
        /// invalid on their own.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            if (Owner != null && Owner is IDisposingProvider)
            {
                ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
            }
        }

        /// <summary>
        /// Detaches the handler while Owner is still available for the cast, then drops the
        /// reference so that IsValid turns false.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
            Owner = null;
        }

        /// <summary>
        /// Gives internal callers the wrapped domain object; returns null after disposal.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get
            {
                return Owner;
            }
        }

        internal IDomainPlatformTriggerDefine Owner { get; private set; }
    }
}
