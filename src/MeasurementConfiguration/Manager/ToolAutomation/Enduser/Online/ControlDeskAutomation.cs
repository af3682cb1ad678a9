/*
 * Exposes one data logger signal to COM automation clients as IXaDataLoggerSignal and wraps an
 * ISignalInternal held in Owner. Each public member follows the same pattern: when m_STAInvoker
 * reports InvokeRequired, the member re-enters itself through the invoker; otherwise it runs
 * inside an AutomationFlag scope, checks IsValid and forwards to the matching
 * IXaDataLoggerSignalInternal member, which reads or changes Owner. The wrapper listens to the
 * owner's Disposing event and clears Owner, so later calls throw COMException instead of reaching
 * a disposed signal. Setting Active, changing RasterName and Remove first call
 * DataLoggerAutomation.ThrowExceptionWhenActive, and a raster change swaps Owner for the signal
 * found on the new raster.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.MeasurementConfiguration.Manager.DataLogging;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.Common.Types.Utilities;
using torneTec.Common.MeasurementConfiguration;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaDataLoggerSignal))]
    public class DataLoggerSignalAutomation : IXaDataLoggerSignal, IInternalObjectProvider, IXaDataLoggerSignalInternal
    {
        #region fields
        /// <summary>
        /// One invoker per wrapper; every public member asks it whether the call must be marshalled
        /// before doing any work.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        #endregion

        /// <summary>
        /// Subscribes to the owner's disposal right away, so a wrapper built around a signal that
        /// is disposed later becomes invalid instead of keeping a stale reference.
        /// </summary>
        internal DataLoggerSignalAutomation(ISignalInternal owner)
        {
            Owner = owner;
            EstablishDisposingHandling();
        }

        #region IXaDataLoggerSignal implementation
        bool IXaDataLoggerSignal.Active
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The lambda calls this same public getter again, so the marshalled call
                    // repeats the InvokeRequired check and, where that check is false, takes the
                    // else branch below.
                    STACallWrapper<bool> del = () => ((IXaDataLoggerSignal)this).Active;
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    // The flag is disposed when the block ends, including when the invalid-object
                    // exception below is thrown.
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaDataLoggerSignalInternal)this).Active;
                        }
                        else
                        {
                            // Owner is null only after the wrapped signal raised Disposing, or
                            // after a raster change found no signal; clients then get a
                            // COMException for every member.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The new value is passed to the invoker as an argument rather than captured,
                    // and the lambda re-enters this setter.
                    STACallWrapperVoid<bool> del = v => ((IXaDataLoggerSignal)this).Active = v;
                    m_STAInvoker.Call(del, value);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaDataLoggerSignalInternal)this).Active = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        object IXaDataLoggerSignal.Definition
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Definition, Identifier, PlatformName and VariableName are read-only, so they
                    // have only this getter pattern.
                    STACallWrapper<object> del = () => ((IXaDataLoggerSignal)this).Definition;
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaDataLoggerSignalInternal)this).Definition;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        IXaVariableIdentifier IXaDataLoggerSignal.Identifier
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<IXaVariableIdentifier> del = () => ((IXaDataLoggerSignal)this).Identifier;
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaDataLoggerSignalInternal)this).Identifier;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        string IXaDataLoggerSignal.PlatformName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> del = () => ((IXaDataLoggerSignal)this).PlatformName;
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaDataLoggerSignalInternal)this).PlatformName;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        string IXaDataLoggerSignal.RasterName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> del = () => ((IXaDataLoggerSignal)this).RasterName;
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaDataLoggerSignalInternal)this).RasterName;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<string> del = v => ((IXaDataLoggerSignal)this).RasterName = v;
                    m_STAInvoker.Call(del, value);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaDataLoggerSignalInternal)this).RasterName = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        string IXaDataLoggerSignal.VariableName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> del = () => ((IXaDataLoggerSignal)this).VariableName;
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaDataLoggerSignalInternal)this).VariableName;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        void IXaDataLoggerSignal.Remove()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Remove returns nothing, so the parameterless void wrapper is used.
                STACallWrapperVoid del = () => ((IXaDataLoggerSignal)this).Remove();
                m_STAInvoker.Call(del);
            }
            else
            {
                using (AutomationFlag flag = new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaDataLoggerSignalInternal)this).Remove();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }
        #endregion

        #region validity
        /// <summary>
        /// False once Owner is cleared; nothing sets it back except the raster switch, which
        /// assigns a newly looked-up signal.
        /// </summary>
        private bool IsValid
        {
            get { return Owner != null; }
        }

        private void EstablishDisposingHandling()
        {
            // Owners that do not implement IDisposingProvider are wrapped without any disposal
            // tracking, so such a wrapper never becomes invalid on its own.
            if ((Owner != null) &&
                (Owner is IDisposingProvider))
            {
                ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
            }
        }

        /// <summary>
        /// Unsubscribes before clearing Owner, because the cast below would fail once Owner is
        /// null.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
            Owner = null;
        }
        #endregion

        #region internal object provider
        /// <summary>
        /// Hands out the wrapped signal itself, or null once the wrapper has become invalid.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get { return Owner; }
        }
        #endregion

        #region owner
        private ISignalInternal Owner {  get; set; }
        #endregion

        #region  IXaDataLoggerSignalInternal implementation
        /// <summary>
        /// The definition is the SPPath string of the identifier, so it goes through the variables
        /// management service on each read.
        /// </summary>
        object IXaDataLoggerSignalInternal.Definition
        {
            get { return ((IXaDataLoggerSignalInternal)this).Identifier.SPPath; }
        }

        string IXaDataLoggerSignalInternal.PlatformName
        {
            // Shows the platform's display name, not its Name, which is what FindSignal in the
            // collection wrapper compares against.
            get { return Owner.Origin.Platform.DisplayName; }
        }

        string IXaDataLoggerSignalInternal.RasterName
        {
            get
            {
                return Owner.Raster.Name;
            }
            set
            {
                // Assigning the current raster name does nothing, and does not even check whether
                // the logger is active.
                if (Owner.Raster.Name != value)
                {
                    DataLoggerAutomation.ThrowExceptionWhenActive(Owner.Origin.RasterContainer);

                    // Only rasters defined on the signal's platform are accepted; an unknown name
                    // throws ArgumentException before anything changes.
                    if (!Owner.Origin.Platform.Rasters.Any(r => r.Name == value))
                    {
                        throw new ArgumentException();
                    }

                    // These values are read before SwitchRaster so that the lookup below uses the
                    // container name and display name from before the switch.
                    var origin = Owner.Origin;
                    var oldName = origin.RasterContainer.Name;
                    var displayName = origin.DisplayName;
                    ((ISignalModification)Owner).SwitchRaster(value);
                    // Detaching from the old signal first keeps a later disposal of that signal
                    // from running Owner_Disposing and clearing the new Owner.
                    if (Owner is IDisposingProvider)
                    {
                        ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
                    }
                    // The wrapper now points at the signal on the new raster; if the lookup
                    // returns null, Owner becomes null and the wrapper reports itself as invalid.
                    Owner = MeasurementSignalList.Instance.SignalManager.GetSignal(oldName, value, displayName, false, false);
                    // Handles a null result safely, because EstablishDisposingHandling checks
                    // Owner for null before subscribing.
                    EstablishDisposingHandling();
                }
            }
        }

        string IXaDataLoggerSignalInternal.VariableName
        {
            get { return Owner.Origin.DisplayName; }
        }

        IXaVariableIdentifier IXaDataLoggerSignalInternal.Identifier
        {
            get
            {
                // Builds a fresh automation identifier from the signal's SignalIdentifier on each
                // read, through the service found via ServiceAccess.
                return ServiceAccess.GetService<IVariablesManagementToolAutomationProvider>().GetVariableIdentifier(Owner.SignalIdentifier);
            }
        }

        bool IXaDataLoggerSignalInternal.Active
        {
            get { return Owner.Origin.Active; }
            set
            {
                // Activity can only change while the logger's raster container is not active; the
                // check runs before the value is written, so a refused call leaves Active
                // unchanged.
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.Origin.RasterContainer);

                Owner.Origin.Active = value;
            }
        }

        void IXaDataLoggerSignalInternal.Remove()
        {
            // The same active-logger check guards removal, so a signal can't leave a running
            // logger.
            DataLoggerAutomation.ThrowExceptionWhenActive(Owner.Origin.RasterContainer);

            Owner.Remove();
        }
        #endregion
    }
}
