using System;
using System.Runtime.InteropServices;

using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// COM-visible wrapper around a Platform. Each public member first moves the call to the STA
    /// thread if needed, then checks that the owner still exists. The
    /// IXaMeasurementPlatformInternal members below do the actual work and rely on that check
    /// having been made.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementPlatform))]
    public class PlatformAutomation
        : IXaMeasurementPlatform
        , IInternalObjectProvider
        , IXaMeasurementPlatformInternal
    {

        #region IXaMeasurementPlatform

        /// <summary>
        /// Returns an interface object of the automation root object <see cref="IXaMeasurementHardwarePollingRasters"/>.
        /// </summary>
        IXaMeasurementHardwarePollingRasters IXaMeasurementPlatform.HardwarePollingRasters
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The string must equal the compiler's name for the explicit interface
                    // accessor, including the namespace. If the interface is renamed or moved,
                    // CreateDelegate throws ArgumentException at run time, not at compile time.
                    STAInvoker.STACallWrapper<IXaMeasurementHardwarePollingRasters> d = (STAInvoker.STACallWrapper<IXaMeasurementHardwarePollingRasters>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IXaMeasurementHardwarePollingRasters>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatform.get_HardwarePollingRasters");
                    // Runs this same getter again on the STA thread, where InvokeRequired is
                    // false, so the code below executes there.
                    return m_STAInvoker.Call<IXaMeasurementHardwarePollingRasters>(d);
                }

                // The flag lasts only for this using block. It is disposed even when the
                // invalid-object check below throws.
                using (new AutomationFlag(true))
                {
                    // Owner becomes null once the platform raises Disposing. From then on every
                    // call fails with a COMException instead of a NullReferenceException.
                    if (IsValid)
                    {
                        // Each read builds a new wrapper object, so two reads never return the
                        // same instance.
                        return (this as IXaMeasurementPlatformInternal).HardwarePollingRasters;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Gets the name of the platform.
        /// </summary>
        string IXaMeasurementPlatform.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> d = (STAInvoker.STACallWrapper<string>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatform.get_Name");
                    return m_STAInvoker.Call<string>(d);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaMeasurementPlatformInternal).Name;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Returns an interface object of the automation root object <see cref="IXaMeasurementTriggers"/>.
        /// </summary>
        IXaMeasurementTriggers IXaMeasurementPlatform.PlatformTriggers
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaMeasurementTriggers> d = (STAInvoker.STACallWrapper<IXaMeasurementTriggers>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IXaMeasurementTriggers>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatform.get_PlatformTriggers");
                    return m_STAInvoker.Call<IXaMeasurementTriggers>(d);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaMeasurementPlatformInternal).PlatformTriggers;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Returns an interface object of the automation root object <see cref="IXaMeasurementRasters"/>.
        /// </summary>
        IXaMeasurementRasters IXaMeasurementPlatform.Rasters
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaMeasurementRasters> d = (STAInvoker.STACallWrapper<IXaMeasurementRasters>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IXaMeasurementRasters>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatform.get_Rasters");
                    return m_STAInvoker.Call<IXaMeasurementRasters>(d);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaMeasurementPlatformInternal).Rasters;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// If activated, the platform default raster will be used automatically for parameters, which are not in any raster.
        /// Parameters in rasters are not be affected by this setting.
        /// <br/><b><see langword="True"/>:</b> The platform default raster will be used automatically for parameters, which are not in any raster.
        /// <br/><b>Default:</b> <see langword="False"/>
        /// </summary>
        bool IXaMeasurementPlatform.UsePlatformDefaultRasterForParametersEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> d = (STAInvoker.STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatform.get_UsePlatformDefaultRasterForParametersEnabled");
                    return m_STAInvoker.Call<bool>(d);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaMeasurementPlatformInternal).UsePlatformDefaultRasterForParametersEnabled;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> d = (STAInvoker.STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatform.set_UsePlatformDefaultRasterForParametersEnabled");
                    // The value is passed as the delegate argument. The return stops the calling
                    // thread from also writing the value itself.
                    m_STAInvoker.Call<bool>(d, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        (this as IXaMeasurementPlatformInternal).UsePlatformDefaultRasterForParametersEnabled = value;
                        return;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        #endregion IXaMeasurementPlatform

        #region Internal members

        private bool IsValid
        {
            get { return Owner != null; }
        }

        private void EstablishDisposingHandling()
        {
            // Without IDisposingProvider no handler is attached, so Owner never becomes null and
            // this wrapper reports itself valid for its whole lifetime.
            if ((Owner != null) && ((Owner as IDisposingProvider) != null))
            {
                (Owner as IDisposingProvider).Disposing += new EventHandler(Owner_Disposing);
            }
        }

        /// <summary>
        /// Unsubscribing reads Owner, so it must happen before Owner is cleared. A new EventHandler
        /// for the same target and method compares equal, so it removes the handler added earlier.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            (Owner as IDisposingProvider).Disposing -= new EventHandler(Owner_Disposing);
            Owner = null;
        }

        object IInternalObjectProvider.InternalObject
        {
            get
            {
                // Null once the owner has been disposed.
                return Owner;
            }
        }

        private Platform Owner { get; set; }

        /// <summary>
        /// Each wrapper has its own invoker; nothing is shared between wrappers.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        #region Contructor

        internal PlatformAutomation(Platform owner)
        {
            Owner = owner;
            // After subscribing, the owner holds a reference to this wrapper until Disposing
            // fires.
            EstablishDisposingHandling();
        }

        #endregion
        #region IXaMeasurementPlatformInternal

        /// <summary>
        /// Gets the name of the platform.
        /// </summary>
        string IXaMeasurementPlatformInternal.Name
            => Owner.DisplayName;

        /// <summary>
        /// Returns an interface object of the automation root object <see cref="IXaMeasurementHardwarePollingRasters"/>.
        /// </summary>
        IXaMeasurementHardwarePollingRasters IXaMeasurementPlatformInternal.HardwarePollingRasters
            => new HardwarePollingRastersAutomation(Owner.HardwarePollingRasters);

        /// <summary>
        /// Returns an interface object of the automation root object <see cref="IXaMeasurementTriggers"/>.
        /// </summary>
        IXaMeasurementTriggers IXaMeasurementPlatformInternal.PlatformTriggers
            => new TriggersAutomation(Owner.Triggers);

        /// <summary>
        /// Returns an interface object of the automation root object <see cref="IXaMeasurementRasters"/>.
        /// </summary>
        IXaMeasurementRasters IXaMeasurementPlatformInternal.Rasters
            => new RastersAutomation(Owner.Rasters);

        /// <summary>
        /// If activated, the platform default raster will be used automatically for parameters, which are not in any raster.
        /// Parameters in rasters are not be affected by this setting.
        /// <br/><b><see langword="True"/>:</b> The platform default raster will be used automatically for parameters, which are not in any raster.
        /// <br/><b>Default:</b> <see langword="False"/>
        /// </summary>
        bool IXaMeasurementPlatformInternal.UsePlatformDefaultRasterForParametersEnabled
        {
            // These members do not check Owner, so a call after disposing throws
            // NullReferenceException. Reach them only through the checked public members.
            get => Owner.UseDefaultRasterForParameters;
            set => Owner.UseDefaultRasterForParameters = value;
        }

        #endregion

    }
}
