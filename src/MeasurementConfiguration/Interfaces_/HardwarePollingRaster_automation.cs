/*
 * Exposes one measurement raster to automation clients as a hardware polling raster. Every public
 * interface member follows the same path. If the STAInvoker reports that the caller is on the
 * wrong thread, the member builds a delegate to itself by its full explicit-interface name and
 * lets STAInvoker run it. Otherwise, inside an AutomationFlag scope, it checks that the owner
 * still exists and forwards to the matching internal interface member, or throws COMException.
 * When the owner raises Disposing, the owner reference is cleared, so every later call fails that
 * check. Enabled decides whether the platform holds a hardware polling raster with the owner's
 * name, and adds or removes one.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.DataTypes;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// COM clients see IXaMeasurementHardwarePollingRaster as the default interface. The same
    /// raster object is passed to the base class and kept in Owner, which this class clears on
    /// disposal.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementHardwarePollingRaster))]
    public class HardwarePollingRasterAutomation : RasterAutomation, IXaMeasurementHardwarePollingRaster,
        IXaMeasurementHardwarePollingRasterInternal, IInternalObjectProvider
    {
        /// <summary>
        /// Subscribing to disposal here ties the wrapper's validity to the owner's lifetime. A null
        /// owner is stored as is, and every public member then throws COMException.
        /// </summary>
        internal HardwarePollingRasterAutomation(torneTec.Common.MeasurementConfiguration.IRaster owner) :
            base(owner)
        {
            Owner = owner;
            EstablishDisposingHandling();
        }

        #region IXaMeasurementHardwarePollingRaster implementation

        bool IXaMeasurementHardwarePollingRaster.Enabled
        {
            get
            {
                // When marshalling is needed, the call goes back through this same member on the
                // invoker's thread, where InvokeRequired is false and the else branch runs.
                if (m_STAInvoker.InvokeRequired)
                {
                    // The string must match the explicit member name exactly, including the
                    // interface namespace and the get_/set_ prefix. Renaming the interface or the
                    // property makes CreateDelegate throw at runtime, not at compile time.
                    STAInvoker.STACallWrapper<bool> del = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.get_Enabled");
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    // The using block disposes the flag even when the forwarded call or the
                    // validity check throws.
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            // Forwards to the internal Enabled further down, which queries the
                            // platform live rather than reading a cached value.
                            return ((IXaMeasurementHardwarePollingRasterInternal)this).Enabled;
                        }
                        else
                        {
                            // Reached once Owner_Disposing has cleared the owner, or if the
                            // wrapper was built with a null owner.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }

            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Setters use the void wrapper type and pass value through the invoker as the
                    // single argument.
                    STAInvoker.STACallWrapperVoid<bool> del = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.set_Enabled");
                    m_STAInvoker.Call(del, value);
                }
                else
                {
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            ((IXaMeasurementHardwarePollingRasterInternal)this).Enabled = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Read-only here. Unlike Enabled, this member and the following ones forward to the
        /// general raster internal interface, not the hardware polling one.
        /// </summary>
        bool IXaMeasurementHardwarePollingRaster.IsDefault
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> del = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.get_IsDefault");
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).IsDefault;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Both get and set are exposed, and each direction is marshalled separately with its own
        /// delegate name.
        /// </summary>
        double IXaMeasurementHardwarePollingRaster.MinimumSamplingPeriod
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> del = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.get_MinimumSamplingPeriod");
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod;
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
                    STAInvoker.STACallWrapperVoid<double> del = (STAInvoker.STACallWrapperVoid<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapperVoid<double>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.set_MinimumSamplingPeriod");
                    m_STAInvoker.Call(del, value);
                }
                else
                {
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Read-only name, forwarded to the raster internal interface. The internal Enabled logic
        /// compares this owner name against the platform's rasters.
        /// </summary>
        string IXaMeasurementHardwarePollingRaster.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> del = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.get_Name");
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).Name;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Read-only, unlike MinimumSamplingPeriod above.
        /// </summary>
        double IXaMeasurementHardwarePollingRaster.SamplingPeriod
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> del = (STAInvoker.STACallWrapper<double>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<double>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.get_SamplingPeriod");
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).SamplingPeriod;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Reports the raster type through the internal raster interface. This is separate from the
        /// RasterTypes value the internal Enabled compares against.
        /// </summary>
        MeasurementRasterType IXaMeasurementHardwarePollingRaster.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<MeasurementRasterType> del = (STAInvoker.STACallWrapper<MeasurementRasterType>)Delegate.CreateDelegate(
                        typeof(STAInvoker.STACallWrapper<MeasurementRasterType>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.get_Type");
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (new AutomationFlag())
                    {
                        if (IsValid)
                        {
                            return ((IXaMeasurementRasterInternal)this).Type;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The argument is passed through unchanged to the internal implementation; its accepted
        /// types are decided there.
        /// </summary>
        bool IXaMeasurementHardwarePollingRaster.IsVariableSupported(object Variable)
        {

            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, object> del = (STAInvoker.STACallWrapper<bool, object>)Delegate.CreateDelegate(
                    typeof(STAInvoker.STACallWrapper<bool, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.IsVariableSupported");
                return m_STAInvoker.Call(del, Variable);
            }
            else
            {
                using (new AutomationFlag())
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementRasterInternal)this).IsVariableSupported(Variable);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        void IXaMeasurementHardwarePollingRaster.SetAsDefault()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // A parameterless void member uses the non-generic wrapper type.
                STAInvoker.STACallWrapperVoid del = (STAInvoker.STACallWrapperVoid)Delegate.CreateDelegate(
                    typeof(STAInvoker.STACallWrapperVoid), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementHardwarePollingRaster.SetAsDefault");

                m_STAInvoker.Call(del);
            }
            else
            {
                using (new AutomationFlag())
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementRasterInternal)this).SetAsDefault();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }
        #endregion IXaMeasurementHardwarePollingRaster implementation

        #region IXaMeasurementHardwarePollingRasterInternal implementation

        bool IXaMeasurementHardwarePollingRasterInternal.Enabled
        {
            get
            {
                // True when any raster on the owner's platform has the same name and type
                // HardwarePolling. For example, for an owner named "A", the result is true only if
                // the platform lists an "A" entry of that type; a same-named entry of another type
                // does not count.
                return Owner.Platform.Rasters.Any(r => r.Name == Owner.Name && r.Type == RasterTypes.HardwarePolling);
            }
            set
            {
                // Comparing first makes the setter idempotent. Setting true twice inserts once,
                // and setting false on a disabled raster touches nothing.
                if (((IXaMeasurementHardwarePollingRasterInternal)this).Enabled != value)
                {
                    // A platform that is not an MpPlatform is handled through a direct cast to
                    // Platform. Any other platform type makes that cast throw
                    // InvalidCastException.
                    MpPlatform mpPlatform = Owner.Platform as MpPlatform;
                    if (value)
                    {
                        if (mpPlatform != null)
                        {
                            mpPlatform.InsertHardwarePollingRaster(Owner.Name);
                        }
                        else
                        {
                            ((Platform)Owner.Platform).InsertHardwarePollingRaster(Owner.Name);
                        }
                    }
                    else if (mpPlatform != null)
                    {
                        // On an MpPlatform, the first raster entry with the owner's name is
                        // expected to be a RasterGroup, and the hardware polling raster is removed
                        // from that group. If the entry is not a RasterGroup, nothing is removed.
                        RasterGroup rasterGroup = mpPlatform.Rasters.FirstOrDefault<IRasterInternal>(group => group.Name == Owner.Name) as RasterGroup;
                        if (rasterGroup != null)
                        {
                            rasterGroup.RemoveHardwarePollingRaster();
                        }
                    }
                    else
                    {
                        // First throws InvalidOperationException when no raster has the name. The
                        // as cast yields null for an entry that is not a Raster, and then nothing
                        // is removed. Only the first same-named entry is considered.
                        Raster raster = Owner.Platform.Rasters.First(r => r.Name == Owner.Name) as Raster;
                        if (raster != null)
                        {
                            raster.RemoveHardwarePollingRaster();
                        }
                    }
                }
            }
        }

        #endregion IXaMeasurementHardwarePollingRasterInternal implementation

        #region private

        /// <summary>
        /// The only validity criterion is a non-null owner, so the wrapper stays usable until the
        /// owner raises Disposing.
        /// </summary>
        private bool IsValid
        {
            get
            {
                return Owner != null;
            }
        }

        /// <summary>
        /// Owners that do not implement IDisposingProvider never invalidate the wrapper.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            if (Owner != null && Owner is IDisposingProvider)
            {
                ((IDisposingProvider)(Owner)).Disposing += Owner_Disposing;
            }
        }

        /// <summary>
        /// Unsubscribing must come before clearing Owner, because the cast needs the owner
        /// instance. In the reverse order, the handler would throw NullReferenceException.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)(Owner)).Disposing -= Owner_Disposing;
            Owner = null;
        }

        /// <summary>
        /// Gives internal code the wrapped raster, or null after disposal.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get
            {
                return Owner;
            }
        }

        /// <summary>
        /// Each wrapper has its own invoker, which decides whether a call must be marshalled.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        private torneTec.Common.MeasurementConfiguration.IRaster Owner { get; set; }
        #endregion
    }

}
