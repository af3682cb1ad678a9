/*
 * Exposes one additional triggered raster to COM automation clients by wrapping an
 * IAdditionalRaster owner and forwarding each property and method to the internal raster
 * interfaces reached by casting this object. Every public member follows the same path: when
 * m_STAInvoker reports InvokeRequired, it hands a private *_STA_Invoker callback to
 * m_STAInvoker.Call and returns that result; otherwise it runs the same body inline. That body
 * opens an AutomationFlag scope, checks IsValid and either forwards or throws a COMException.
 * Validity is state shared by all members: the constructor subscribes to the owner's Disposing
 * event, and the handler clears Owner, so every later call fails instead of reaching a disposed
 * owner. Removal adds its own rule: it is refused while the data logger is active or while the
 * raster still holds signals.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Encapsulates additional raster (triggered) settings.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementAdditionalTriggeredRaster))]
    public class AdditionalTriggeredRasterAutomation : TriggeredRasterAutomation, IXaMeasurementAdditionalTriggeredRaster, IInternalObjectProvider, IXaMeasurementAdditionalTriggeredRasterInternal
    {
        #region IXaMeasurementAdditionalTriggeredRaster Members

        /// <summary>
        /// Read-write auto-repeat mode, forwarded to the triggered-raster internal interface; the
        /// getter and setter each pick between m_STAInvoker and direct execution on their own.
        /// </summary>
        AutoRepeatBehaviorType IXaMeasurementAdditionalTriggeredRaster.AutoRepeatBehavior
        {
            get
            {
                // InvokeRequired is checked before the validity test, so when it is true the whole
                // call, including the IsValid check, runs inside the callback that m_STAInvoker
                // executes.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The delegate binds the private callback that repeats the inline body below,
                    // so both routes produce the same result or the same exception.
                    STAInvoker.STACallWrapper<AutoRepeatBehaviorType> d = new STAInvoker.STACallWrapper<AutoRepeatBehaviorType>(this.get_AutoRepeatBehavior_STA_Invoker);
                    return this.m_STAInvoker.Call<AutoRepeatBehaviorType>(d);
                }
                // The flag is created in a using block, so it is disposed when the block ends,
                // whether the forwarded call returns or throws.
                using (new AutomationFlag(true))
                {
                    // IsValid is false once the owner has raised Disposing and Owner was cleared;
                    // from then on the raster can no longer be read or changed through this
                    // wrapper.
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatBehavior;
                    }
                    // A COMException is used so that a COM client receives a failure HRESULT for a
                    // stale wrapper; the message is the same in every member of this class.
                    throw new COMException("Object is invalid.");
                }
            }
            // The setter repeats the getter's pattern, passing value through Call as the single
            // argument of the void callback.
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // STACallWrapperVoid with one type argument fits a callback that takes one
                    // parameter and returns nothing, which matches the set_*_STA_Invoker
                    // signatures.
                    STAInvoker.STACallWrapperVoid<AutoRepeatBehaviorType> d = new STAInvoker.STACallWrapperVoid<AutoRepeatBehaviorType>(this.set_AutoRepeatBehavior_STA_Invoker);
                    this.m_STAInvoker.Call<AutoRepeatBehaviorType>(d, value);
                    // The return stops execution from falling through to the inline path, which
                    // would otherwise apply the same value a second time.
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatBehavior = value;
                        return;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-write switch for auto-repeat, forwarded to the triggered-raster internal interface
        /// through the same dispatch and validity pattern.
        /// </summary>
        bool IXaMeasurementAdditionalTriggeredRaster.AutoRepeatEnabled
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> d = new STAInvoker.STACallWrapper<bool>(this.get_AutoRepeatEnabled_STA_Invoker);
                    return this.m_STAInvoker.Call<bool>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatEnabled;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> d = new STAInvoker.STACallWrapperVoid<bool>(this.set_AutoRepeatEnabled_STA_Invoker);
                    this.m_STAInvoker.Call<bool>(d, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatEnabled = value;
                        return;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// The capture state is read-only here: there is no setter, and the state changes only
        /// through StartCapture and StopCapture below.
        /// </summary>
        CaptureState IXaMeasurementAdditionalTriggeredRaster.CaptureState
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<CaptureState> d = new STAInvoker.STACallWrapper<CaptureState>(this.get_CaptureState_STA_Invoker);
                    return this.m_STAInvoker.Call<CaptureState>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementTriggeredRasterInternal)this).CaptureState;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-write downsampling factor as an int; this wrapper forwards the value unchanged and
        /// checks no range itself.
        /// </summary>
        int IXaMeasurementAdditionalTriggeredRaster.Downsampling
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> d = new STAInvoker.STACallWrapper<int>(this.get_Downsampling_STA_Invoker);
                    return this.m_STAInvoker.Call<int>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementTriggeredRasterInternal)this).Downsampling;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<int> d = new STAInvoker.STACallWrapperVoid<int>(this.set_Downsampling_STA_Invoker);
                    this.m_STAInvoker.Call<int>(d, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).Downsampling = value;
                        return;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-only; the default flag comes from the general raster internal interface, and
        /// SetAsDefault below is the only member here that changes it.
        /// </summary>
        bool IXaMeasurementAdditionalTriggeredRaster.IsDefault
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> d = new STAInvoker.STACallWrapper<bool>(this.get_IsDefault_STA_Invoker);
                    return this.m_STAInvoker.Call<bool>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementRasterInternal)this).IsDefault;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-write minimum sampling period, forwarded to the general raster internal interface,
        /// while the effective SamplingPeriod further below is read-only.
        /// </summary>
        double IXaMeasurementAdditionalTriggeredRaster.MinimumSamplingPeriod
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> d = new STAInvoker.STACallWrapper<double>(this.get_MinimumSamplingPeriod_STA_Invoker);
                    // Call<double> already returns a double, so the cast leaves the value
                    // unchanged.
                    return (double)this.m_STAInvoker.Call<double>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<double> d = new STAInvoker.STACallWrapperVoid<double>(this.set_MinimumSamplingPeriod_STA_Invoker);
                    this.m_STAInvoker.Call<double>(d, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod = value;
                        return;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-write flag for multi-capture history, forwarded to the triggered-raster internal
        /// interface.
        /// </summary>
        bool IXaMeasurementAdditionalTriggeredRaster.MultiCaptureHistoryEnabled
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> d = new STAInvoker.STACallWrapper<bool>(this.get_MultiCaptureHistoryEnabled_STA_Invoker);
                    return this.m_STAInvoker.Call<bool>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementTriggeredRasterInternal)this).MultiCaptureHistoryEnabled;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<bool> d = new STAInvoker.STACallWrapperVoid<bool>(this.set_MultiCaptureHistoryEnabled_STA_Invoker);
                    this.m_STAInvoker.Call<bool>(d, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).MultiCaptureHistoryEnabled = value;
                        return;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-only name; this wrapper offers no rename, so the name stays as given when the
        /// raster was added.
        /// </summary>
        string IXaMeasurementAdditionalTriggeredRaster.Name
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> d = new STAInvoker.STACallWrapper<string>(this.get_Name_STA_Invoker);
                    return this.m_STAInvoker.Call<string>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementRasterInternal)this).Name;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Returns the raster this additional raster was derived from, built by the internal
        /// OriginalRaster implementation further below, which creates a new wrapper on each read.
        /// </summary>
        IXaMeasurementTriggeredRaster IXaMeasurementAdditionalTriggeredRaster.OriginalRaster
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaMeasurementTriggeredRaster> d = new STAInvoker.STACallWrapper<IXaMeasurementTriggeredRaster>(this.get_OriginalRaster_STA_Invoker);
                    return this.m_STAInvoker.Call<IXaMeasurementTriggeredRaster>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementAdditionalTriggeredRasterInternal)this).OriginalRaster;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-only effective sampling period from the general raster internal interface; clients
        /// change MinimumSamplingPeriod instead.
        /// </summary>
        double IXaMeasurementAdditionalTriggeredRaster.SamplingPeriod
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<double> d = new STAInvoker.STACallWrapper<double>(this.get_SamplingPeriod_STA_Invoker);
                    return (double)this.m_STAInvoker.Call<double>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementRasterInternal)this).SamplingPeriod;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// The start trigger is passed as a plain object in both directions, so this wrapper does
        /// not check its type; the internal implementation decides what it accepts.
        /// </summary>
        object IXaMeasurementAdditionalTriggeredRaster.StartTrigger
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> d = new STAInvoker.STACallWrapper<object>(this.get_StartTrigger_STA_Invoker);
                    return this.m_STAInvoker.Call<object>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementTriggeredRasterInternal)this).StartTrigger;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> d = new STAInvoker.STACallWrapperVoid<object>(this.set_StartTrigger_STA_Invoker);
                    this.m_STAInvoker.Call<object>(d, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).StartTrigger = value;
                        return;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// The stop trigger is handled exactly like the start trigger, as an object that is
        /// forwarded without a type check.
        /// </summary>
        object IXaMeasurementAdditionalTriggeredRaster.StopTrigger
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<object> d = new STAInvoker.STACallWrapper<object>(this.get_StopTrigger_STA_Invoker);
                    return this.m_STAInvoker.Call<object>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementTriggeredRasterInternal)this).StopTrigger;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapperVoid<object> d = new STAInvoker.STACallWrapperVoid<object>(this.set_StopTrigger_STA_Invoker);
                    this.m_STAInvoker.Call<object>(d, value);
                    return;
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).StopTrigger = value;
                        return;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Read-only raster type taken from the general raster internal interface.
        /// </summary>
        MeasurementRasterType IXaMeasurementAdditionalTriggeredRaster.Type
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<MeasurementRasterType> d = new STAInvoker.STACallWrapper<MeasurementRasterType>(this.get_Type_STA_Invoker);
                    return this.m_STAInvoker.Call<MeasurementRasterType>(d);
                }
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaMeasurementRasterInternal)this).Type;
                    }
                    throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Creates a further additional raster by forwarding Name to the triggered-raster internal
        /// interface, so rasters can be added from an additional raster as well as from the
        /// original one.
        /// </summary>
        IXaMeasurementAdditionalTriggeredRaster IXaMeasurementAdditionalTriggeredRaster.AddAdditionalRaster(string Name)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                // The two-argument STACallWrapper form carries both the return type and the single
                // string parameter of the callback.
                STAInvoker.STACallWrapper<IXaMeasurementAdditionalTriggeredRaster, string> d = new STAInvoker.STACallWrapper<IXaMeasurementAdditionalTriggeredRaster, string> (this.AddAdditionalRaster_STA_Invoker);
                return this.m_STAInvoker.Call<IXaMeasurementAdditionalTriggeredRaster, string>(d, Name);
            }
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).AddAdditionalRaster(Name);
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Asks the general raster internal interface whether a variable can be measured with this
        /// raster; the variable is passed through as an object without conversion.
        /// </summary>
        bool IXaMeasurementAdditionalTriggeredRaster.IsVariableSupported(object Variable)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, object> d = new STAInvoker.STACallWrapper<bool, object>(this.IsVariableSupported_STA_Invoker);
                return this.m_STAInvoker.Call<bool, object>(d, Variable);
            }
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementRasterInternal)this).IsVariableSupported(Variable);
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Removes the underlying raster; the rules that can refuse removal are in the internal
        /// Remove implementation further below and apply on both dispatch routes.
        /// </summary>
        void IXaMeasurementAdditionalTriggeredRaster.Remove()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(this.Remove_STA_Invoker);
                this.m_STAInvoker.Call(d);
                return;
            }
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementAdditionalTriggeredRasterInternal)this).Remove();
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Makes this raster the default by forwarding to the general raster internal interface;
        /// IsDefault above then reads the result from the same interface.
        /// </summary>
        void IXaMeasurementAdditionalTriggeredRaster.SetAsDefault()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(this.SetAsDefault_STA_Invoker);
                this.m_STAInvoker.Call(d);
                return;
            }
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementRasterInternal)this).SetAsDefault();
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Starts capturing on this raster through the triggered-raster internal interface; the
        /// progress can then be read through CaptureState.
        /// </summary>
        void IXaMeasurementAdditionalTriggeredRaster.StartCapture()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(this.StartCapture_STA_Invoker);
                this.m_STAInvoker.Call(d);
                return;
            }
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).StartCapture();
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Stops capturing through the triggered-raster internal interface, the counterpart of
        /// StartCapture.
        /// </summary>
        void IXaMeasurementAdditionalTriggeredRaster.StopCapture()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid d = new STAInvoker.STACallWrapperVoid(this.StopCapture_STA_Invoker);
                this.m_STAInvoker.Call(d);
                return;
            }
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).StopCapture();
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        #endregion

        #region Auxiliaries

        /// <summary>
        /// Validity depends only on Owner being set, so it becomes false at the moment
        /// Owner_Disposing clears the reference.
        /// </summary>
        private bool IsValid
        {
            get { return this.Owner != null; }
        }

        #endregion

        /// <summary>
        /// Each wrapper has its own invoker; as an instance field initializer it is created before
        /// the base constructor runs, so it already exists when any member can be called.
        /// </summary>
        private STAInvoker m_STAInvoker
            = new STAInvoker();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AdditionalTriggeredRasterAutomation" /> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        internal AdditionalTriggeredRasterAutomation(IAdditionalRaster owner)
            : base(owner as ITriggeredRaster)
        {
            // The owner is kept here as an IAdditionalRaster in addition to the ITriggeredRaster
            // view passed to the base constructor; if owner does not implement ITriggeredRaster,
            // the base constructor receives null while Owner still holds the object.
            this.Owner = owner;
            // The subscription must follow the assignment to Owner, because
            // EstablishDisposingHandling reads Owner to find the event source.
            this.EstablishDisposingHandling();
        }

        #endregion

        #region Disposing

        /// <summary>
        /// Subscribes to the owner's Disposing event so that the wrapper can mark itself invalid;
        /// owners that do not implement IDisposingProvider are never unsubscribed and keep IsValid
        /// true.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            // The is test is already false for null, so an owner that is missing or lacks
            // IDisposingProvider just skips the subscription without an error.
            if (this.Owner != null && this.Owner is IDisposingProvider)
            {
                (this.Owner as IDisposingProvider).Disposing += new EventHandler(this.Owner_Disposing);
            }
        }

        /// <summary>
        /// Handles the owner's Disposing event by first detaching from it and then dropping the
        /// reference to the owner.
        /// </summary>
        private void Owner_Disposing(Object sender, EventArgs e)
        {
            (this.Owner as IDisposingProvider).Disposing -= new EventHandler(this.Owner_Disposing);
            // Detaching has to come first because it reads Owner; once Owner is null, every public
            // member throws the COMException and InternalObject returns null.
            this.Owner = null;
        }

        #endregion

        #region IInternalObjectProvider Members

        /// <summary>
        /// Gives internal code access to the wrapped owner object; the value is null after the
        /// owner has been disposed.
        /// </summary>
        Object IInternalObjectProvider.InternalObject
        {
            get { return this.Owner; }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Private auto-property holding the wrapped raster; it is the only state IsValid,
        /// InternalObject and the internal members read.
        /// </summary>
        private IAdditionalRaster Owner
        {
            get;
            set;
        }
        #endregion

        #region IXaMeasurementAdditionalTriggeredRasterInternal Members

        /// <summary>
        /// Builds the result from Owner.OriginalRaster seen as ITriggeredRaster; if the original
        /// raster is not of that type, the new wrapper is constructed with null.
        /// </summary>
        IXaMeasurementTriggeredRaster IXaMeasurementAdditionalTriggeredRasterInternal.OriginalRaster
        {
            // A new TriggeredRasterAutomation is created on every read, so two reads return
            // distinct objects that wrap the same original raster.
            get { return new TriggeredRasterAutomation(this.Owner.OriginalRaster as ITriggeredRaster); }
        }

        /// <summary>
        /// Removes the owner raster only after two checks, in this order: the data logger state
        /// first and the signal count second, so an active logger is reported even when signals
        /// would also block removal.
        /// </summary>
        void IXaMeasurementAdditionalTriggeredRasterInternal.Remove()
        {
            // The raster container is taken from the original raster; if that raster is not
            // IRasterInternal, the null-conditional operator passes null instead of throwing here.
            DataLoggerAutomation.ThrowExceptionWhenActive((this.Owner.OriginalRaster as IRasterInternal)?.RasterContainer);

            // Removal needs the owner to be an IRaster with an empty Signals collection; for
            // example, a raster with 3 signals fails this test and nothing is removed.
            if (this.Owner is IRaster && (this.Owner as IRaster).Signals.Count == 0)
            {
                this.Owner.Remove();
            }
            else
            {
                // An owner that is not an IRaster or still has any signal raises
                // InvalidOperationException, leaving the raster unchanged; clients must remove its
                // signals first.
                throw new InvalidOperationException();
            }
        }

        #endregion

        #region IXaMeasurementAdditionalTriggeredRaster Member Callback Members

        /// <summary>
        /// Callback run by m_STAInvoker for the AutoRepeatBehavior getter; it repeats the inline
        /// body so the flag scope and validity check also apply on that route.
        /// </summary>
        private AutoRepeatBehaviorType get_AutoRepeatBehavior_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatBehavior;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Setter callback; the parameter name matches the property only by convention and receives
        /// the value passed to Call.
        /// </summary>
        private void set_AutoRepeatBehavior_STA_Invoker(AutoRepeatBehaviorType AutoRepeatBehavior)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatBehavior = AutoRepeatBehavior;
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the AutoRepeatEnabled getter, with the same flag scope and validity check
        /// as the inline path.
        /// </summary>
        private bool get_AutoRepeatEnabled_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatEnabled;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the AutoRepeatEnabled setter, applying the forwarded bool only while Owner
        /// is still set.
        /// </summary>
        private void set_AutoRepeatEnabled_STA_Invoker(bool AutoRepeatEnabled)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatEnabled = AutoRepeatEnabled;
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the CaptureState getter; there is no setter callback, matching the
        /// read-only property.
        /// </summary>
        private CaptureState get_CaptureState_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).CaptureState;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the Downsampling getter, returning the internal value unchanged.
        /// </summary>
        private int get_Downsampling_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).Downsampling;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the Downsampling setter, passing the int through without any range check.
        /// </summary>
        private void set_Downsampling_STA_Invoker(int Downsampling)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).Downsampling = Downsampling;
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the IsDefault getter, read from the general raster internal interface.
        /// </summary>
        private bool get_IsDefault_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementRasterInternal)this).IsDefault;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the MinimumSamplingPeriod getter.
        /// </summary>
        private double get_MinimumSamplingPeriod_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the MinimumSamplingPeriod setter, forwarding the double unchanged.
        /// </summary>
        private void set_MinimumSamplingPeriod_STA_Invoker(double MinimumSamplingPeriod)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod = MinimumSamplingPeriod;
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the MultiCaptureHistoryEnabled getter.
        /// </summary>
        private bool get_MultiCaptureHistoryEnabled_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).MultiCaptureHistoryEnabled;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the MultiCaptureHistoryEnabled setter.
        /// </summary>
        private void set_MultiCaptureHistoryEnabled_STA_Invoker(bool MultiCaptureHistoryEnabled)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).MultiCaptureHistoryEnabled = MultiCaptureHistoryEnabled;
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the Name getter; the name is read from the general raster internal
        /// interface.
        /// </summary>
        private string get_Name_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementRasterInternal)this).Name;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for OriginalRaster; it reaches the same internal implementation, so it also
        /// returns a new wrapper on each call.
        /// </summary>
        private IXaMeasurementTriggeredRaster get_OriginalRaster_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementAdditionalTriggeredRasterInternal)this).OriginalRaster;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the SamplingPeriod getter, read-only like the property it serves.
        /// </summary>
        private double get_SamplingPeriod_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementRasterInternal)this).SamplingPeriod;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the StartTrigger getter, returning the trigger as an object.
        /// </summary>
        private object get_StartTrigger_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).StartTrigger;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the StartTrigger setter, forwarding the object without a type check.
        /// </summary>
        private void set_StartTrigger_STA_Invoker(object StartTrigger)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).StartTrigger = StartTrigger;
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the StopTrigger getter.
        /// </summary>
        private object get_StopTrigger_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).StopTrigger;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the StopTrigger setter, forwarding the object unchanged.
        /// </summary>
        private void set_StopTrigger_STA_Invoker(object StopTrigger)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).StopTrigger = StopTrigger;
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for the Type getter.
        /// </summary>
        private MeasurementRasterType get_Type_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementRasterInternal)this).Type;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for AddAdditionalRaster; the returned new raster comes back to the caller as
        /// the result of m_STAInvoker.Call.
        /// </summary>
        private IXaMeasurementAdditionalTriggeredRaster AddAdditionalRaster_STA_Invoker(string Name)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementTriggeredRasterInternal)this).AddAdditionalRaster(Name);
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for IsVariableSupported, forwarding the variable object unchanged.
        /// </summary>
        private bool IsVariableSupported_STA_Invoker(object Variable)
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    return ((IXaMeasurementRasterInternal)this).IsVariableSupported(Variable);
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for Remove; exceptions from the data logger check or the signal check propagate
        /// out of it in the same way as on the inline path.
        /// </summary>
        private void Remove_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementAdditionalTriggeredRasterInternal)this).Remove();
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for SetAsDefault, forwarding to the general raster internal interface.
        /// </summary>
        private void SetAsDefault_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementRasterInternal)this).SetAsDefault();
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for StartCapture, forwarding to the triggered-raster internal interface.
        /// </summary>
        private void StartCapture_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).StartCapture();
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Callback for StopCapture; like every callback here, it throws the COMException once
        /// Owner has been cleared.
        /// </summary>
        private void StopCapture_STA_Invoker()
        {
            using (new AutomationFlag(true))
            {
                if (this.IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).StopCapture();
                    return;
                }
                throw new COMException("Object is invalid.");
            }
        }

        #endregion
    }
}
