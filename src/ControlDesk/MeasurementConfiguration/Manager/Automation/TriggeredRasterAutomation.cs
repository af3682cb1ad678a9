/*
 * Exposes a triggered measurement raster to COM automation clients by wrapping an internal raster
 * object held in Owner. Each member of the automation interface first checks
 * m_STAInvoker.InvokeRequired and, if it is set, re-enters itself through m_STAInvoker.Call.
 * Otherwise it runs inside an AutomationFlag scope, throws a COMException when Owner is null, and
 * forwards to either the triggered-raster internal interface implemented at the end of the class
 * or the raster internal interface. The internal members do the real work: they run
 * DataLoggerAutomation.ThrowExceptionWhenActive before changes, check platform capabilities and
 * raster types, and translate between internal trigger objects and their automation wrappers.
 * Owner is set once in the constructor and cleared when the wrapped object raises Disposing, after
 * which every automation member throws.
 */
using System;
using System.Linq;

using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;

using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Visible to COM with IXaMeasurementTriggeredRaster as its default interface, so COM clients
    /// reach the explicit implementations below. IInternalObjectProvider and the internal interface
    /// are also implemented explicitly and can only be reached through a reference of that
    /// interface type.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IXaMeasurementTriggeredRaster))]
    public class TriggeredRasterAutomation 
        : RasterAutomation, IXaMeasurementTriggeredRaster, IInternalObjectProvider, IXaMeasurementTriggeredRasterInternal
    {
        #region IMPLEMENTATION OF INTERFACE IXaMeasurementTriggeredRaster

        /// <summary>
        /// Auto repeat behavior for the triggered raster.
        /// </summary>
        AutoRepeatBehaviorType IXaMeasurementTriggeredRaster.AutoRepeatBehavior
        {
            get
            {
                // When InvokeRequired is true, the call is handed to m_STAInvoker and the lambda
                // reads this same property again, so the body below runs on the pass where
                // InvokeRequired is false. Every member of this interface uses this same two-pass
                // pattern.
                if (m_STAInvoker.InvokeRequired)
                {
                    // The wrapper casts this to the public interface, so it re-enters this getter
                    // rather than the internal one, and the AutomationFlag and validity checks are
                    // not skipped.
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<AutoRepeatBehaviorType> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).AutoRepeatBehavior;
                    return m_STAInvoker.Call(stacWrapper);
                }

                // The AutomationFlag object lives for the validity check and the forwarded call,
                // and it is disposed when the block is left, whether by return or by the
                // exception.
                using (new AutomationFlag(true))
                {
                    // IsValid turns false once Owner_Disposing has cleared Owner. A client that
                    // still holds this object after the wrapped raster is gone therefore gets a
                    // COMException instead of a null dereference in the internal member.
                    if (IsValid)
                    {
                        // The internal getter reads Owner.AutoRepeatBehavior directly, with no
                        // further checks.
                        return ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatBehavior;
                    }
                    // A COMException created with only a message carries the generic E_FAIL error
                    // code, so COM clients see a general failure with this text.
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
            set
            {
                // The setter follows the same pattern. STACallWrapperVoid takes the new value as
                // its argument and m_STAInvoker.Call receives value, so the re-entered setter gets
                // the same value.
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<AutoRepeatBehaviorType> stacWrapper = newValue => ((IXaMeasurementTriggeredRaster)this).AutoRepeatBehavior = newValue;
                    m_STAInvoker.Call(stacWrapper, value);
                    return;
                }

                // Validation of the value, the platform capability and the data logger state
                // happens in the internal setter. Its exceptions pass through this block
                // unchanged, because nothing here catches them.
                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatBehavior = value;
                        return;
                    }
                     throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Option for repetition of a recording when platform buffer is completely recorded.
        /// </summary>
        bool IXaMeasurementTriggeredRaster.AutoRepeatEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).AutoRepeatEnabled;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal getter returns Owner.AutoRepeatEnabled unchanged.
                        return ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatEnabled;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool> stacWrapper = newValue => ((IXaMeasurementTriggeredRaster)this).AutoRepeatEnabled = newValue;
                    m_STAInvoker.Call(stacWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // The internal setter only runs the data logger check. It does not require the
                    // AutoRepeat platform capability that the AutoRepeatBehavior setter demands.
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).AutoRepeatEnabled = value;
                        return;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Current state of the capture.
        /// </summary>
        CaptureState IXaMeasurementTriggeredRaster.CaptureState
        {
            get
            {
                // Read-only through this interface. StartCapture and StopCapture consult this same
                // state before acting.
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<CaptureState> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).CaptureState;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaMeasurementTriggeredRasterInternal)this).CaptureState;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Downsampling for all acquired data.
        /// </summary>
        int IXaMeasurementTriggeredRaster.Downsampling
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<int> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).Downsampling;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal getter casts Owner to IRasterDownsampling. An Owner lacking
                        // that interface therefore surfaces as an InvalidCastException rather than
                        // the COMException used for an invalid object.
                        return ((IXaMeasurementTriggeredRasterInternal)this).Downsampling;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<int> stacWrapper = newValue => ((IXaMeasurementTriggeredRaster)this).Downsampling = newValue;
                    m_STAInvoker.Call(stacWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // The internal setter passes value on after the data logger check. Zero or
                    // negative factors are not filtered in this class.
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).Downsampling = value;
                        return;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Device dependent default parameters
        /// </summary>
        bool IXaMeasurementTriggeredRaster.IsDefault
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).IsDefault;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // This member goes through IXaMeasurementRasterInternal, the interface
                        // used here for properties common to all rasters, rather than the
                        // triggered-raster internal interface implemented at the end of this
                        // class.
                        return ((IXaMeasurementRasterInternal)this).IsDefault;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Minimum sampling period for the triggered raster.
        /// </summary>
        double IXaMeasurementTriggeredRaster.MinimumSamplingPeriod
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).MinimumSamplingPeriod;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Read through the raster internal interface, like IsDefault, Name,
                        // SamplingPeriod and Type.
                        return ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<double> stacWrapper = newValue => ((IXaMeasurementTriggeredRaster)this).MinimumSamplingPeriod = newValue;
                    m_STAInvoker.Call(stacWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // No data logger check is made in this class for this setter. Any check on
                    // value belongs to the IXaMeasurementRasterInternal implementation.
                    if (IsValid)
                    {
                        ((IXaMeasurementRasterInternal)this).MinimumSamplingPeriod = value;
                        return;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Option for capturing the platform buffer content.
        /// </summary>
        bool IXaMeasurementTriggeredRaster.MultiCaptureHistoryEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<bool> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).MultiCaptureHistoryEnabled;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal getter returns Owner.MultiCaptureHistoryEnabled unchanged.
                        return ((IXaMeasurementTriggeredRasterInternal)this).MultiCaptureHistoryEnabled;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<bool> stacWrapper = newValue => ((IXaMeasurementTriggeredRaster)this).MultiCaptureHistoryEnabled = newValue;
                    m_STAInvoker.Call(stacWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // The internal setter refuses changes in two cases: through the data logger
                    // check, and while MeasurementSignalList reports a running acquisition.
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).MultiCaptureHistoryEnabled = value;
                        return;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Name of the measurement raster.
        /// </summary>
        string IXaMeasurementTriggeredRaster.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<string> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).Name;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Read-only through this interface; the name comes from the raster
                        // internal interface.
                        return ((IXaMeasurementRasterInternal)this).Name;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Sampling period for the raster.
        /// </summary>
        double IXaMeasurementTriggeredRaster.SamplingPeriod
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<double> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).SamplingPeriod;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Only readable here. MinimumSamplingPeriod is the settable sampling value
                        // of this interface.
                        return ((IXaMeasurementRasterInternal)this).SamplingPeriod;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }


        /// <summary>
        /// Start trigger for the triggered raster.
        /// </summary>
        object IXaMeasurementTriggeredRaster.StartTrigger
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<object> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).StartTrigger;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // A new wrapper object is built on each read, so two reads give different
                        // automation objects for the same internal trigger.
                        return ((IXaMeasurementTriggeredRasterInternal)this).StartTrigger;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<object> stacWrapper = newValue => ((IXaMeasurementTriggeredRaster)this).StartTrigger = newValue;
                    m_STAInvoker.Call(stacWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // value must be an automation wrapper of a supported kind. Any other object,
                    // including null, makes the internal setter throw ArgumentException.
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).StartTrigger = value;
                        return;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Stop trigger for the triggerd raster.
        /// </summary>
        object IXaMeasurementTriggeredRaster.StopTrigger
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<object> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).StopTrigger;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Stop triggers map more kinds than start triggers: duration and sample
                        // count triggers as well as platform triggers.
                        return ((IXaMeasurementTriggeredRasterInternal)this).StopTrigger;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapperVoid<object> stacWrapper = newValue => ((IXaMeasurementTriggeredRaster)this).StopTrigger = newValue;
                    m_STAInvoker.Call(stacWrapper, value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    // The internal setter accepts each trigger kind only under its own raster type
                    // or platform condition.
                    if (IsValid)
                    {
                        ((IXaMeasurementTriggeredRasterInternal)this).StopTrigger = value;
                        return;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Type of the raster (periodic or triggered).
        /// </summary>
        MeasurementRasterType IXaMeasurementTriggeredRaster.Type
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    torneTec.Common.Automation.STAInvoker.STACallWrapper<MeasurementRasterType> stacWrapper = () => ((IXaMeasurementTriggeredRaster)this).Type;
                    return m_STAInvoker.Call(stacWrapper);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Returned as MeasurementRasterType from the raster internal interface.
                        // This is separate from the RasterTypes value of Owner.Type that the
                        // StopTrigger setter tests.
                        return ((IXaMeasurementRasterInternal)this).Type;
                    }
                    throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Adds an additional raster to the trigger.
        /// </summary>
        /// <param name="Name">Name of the raster to be added.</param>
        /// <returns>Created additional triggered raster.</returns>
        IXaMeasurementAdditionalTriggeredRaster IXaMeasurementTriggeredRaster.AddAdditionalRaster(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The method group itself is bound as the wrapper and Name is passed as its
                // argument, so the re-entered call receives the same name.
                torneTec.Common.Automation.STAInvoker.STACallWrapper<IXaMeasurementAdditionalTriggeredRaster, string> stacWrapper = ((IXaMeasurementTriggeredRaster)this).AddAdditionalRaster;
                return m_STAInvoker.Call(stacWrapper, Name);
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    // The internal method can return null when the container creates no raster. A
                    // COM client can then receive a null result without any exception.
                    return ((IXaMeasurementTriggeredRasterInternal)this).AddAdditionalRaster(Name);
                }
                throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
            }
        }

        /// <summary>
        /// Returns whether the given variable is compatible with the measurement raster.
        /// </summary>
        /// <param name="Variable">Variable to check.</param>
        /// <returns>TRUE if the variable is compatible to the measurement raster, otherwise FALSE.</returns>
        bool IXaMeasurementTriggeredRaster.IsVariableSupported(object Variable)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapper<bool, object> stacWrapper = ((IXaMeasurementTriggeredRaster)this).IsVariableSupported;
                return m_STAInvoker.Call(stacWrapper, Variable);
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    // Variable is passed on unchanged. Whether it counts as supported is decided
                    // by the raster internal interface.
                    return ((IXaMeasurementRasterInternal)this).IsVariableSupported(Variable);
                }
                throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
            }
        }

        /// <summary>
        /// Resets the raster parameters to the default values.
        /// </summary>
        void IXaMeasurementTriggeredRaster.SetAsDefault()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapperVoid stacWrapper = ((IXaMeasurementTriggeredRaster)this).SetAsDefault;
                m_STAInvoker.Call(stacWrapper);
                return;
            }

            using (new AutomationFlag(true))
            {
                // Resetting goes through the raster internal interface, as for the other common
                // raster members.
                if (IsValid)
                {
                    ((IXaMeasurementRasterInternal)this).SetAsDefault();
                    return;
                }
                throw new System.Runtime.InteropServices.COMException ("Object is invalid.");
            }
        }

        /// <summary>
	    /// Starts the capture.
	    /// </summary>
	    void IXaMeasurementTriggeredRaster.StartCapture()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapperVoid stacWrapper = ((IXaMeasurementTriggeredRaster)this).StartCapture;
                m_STAInvoker.Call(stacWrapper);
                return;
            }

            using (new AutomationFlag(true))
            {
                // The internal method throws InvalidOperationException when the capture state is
                // NotActive. That exception leaves this block without being turned into a
                // COMException.
                if (IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).StartCapture();
                    return;
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }

	    /// <summary>
	    /// Stops the capture.
	    /// </summary>
	    void IXaMeasurementTriggeredRaster.StopCapture()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                torneTec.Common.Automation.STAInvoker.STACallWrapperVoid stacWrapper = ((IXaMeasurementTriggeredRaster)this).StopCapture;
                m_STAInvoker.Call(stacWrapper);
                return;
            }

            using (new AutomationFlag(true))
            {
                // Same guard as StartCapture: the internal method refuses the NotActive state.
                if (IsValid)
                {
                    ((IXaMeasurementTriggeredRasterInternal)this).StopCapture();
                    return;
                }
                throw new System.Runtime.InteropServices.COMException("Object is invalid.");
            }
        }


		/// <summary>
		/// Returns whether the instance is valid or not.
		/// </summary>
		private bool IsValid
		{
			// Validity depends only on Owner. The constructor sets it and Owner_Disposing clears
			// it, and the shown code offers no way back to valid.
			get { return Owner != null; }
		}

		/// <summary>
		/// Establishes the handling when the underlying object is beeing disposed.
		/// </summary>
		private void EstablishDisposingHandling()
		{
			// Only owners implementing IDisposingProvider are watched. For any other owner, Owner
			// is never cleared and IsValid stays true for the life of this object.
			if (Owner != null && Owner is IDisposingProvider)
			{
				((IDisposingProvider)Owner).Disposing += new EventHandler(Owner_Disposing);
			}
		}

		/// <summary>
		/// This method is called when the underlying object is beeing disposed.
		/// </summary>
		private void Owner_Disposing(object sender, EventArgs e)
		{
			((IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);
			// The unsubscribe above must run before Owner is cleared, because its cast needs the
			// Owner reference. A new delegate to the same method removes the earlier subscription,
			// because delegates compare equal by target and method.
			Owner = null;
		}

		#endregion

        #region IMPLEMENTATION OF INTERFACE IInternalObjectProvider

        /// <summary>
        /// Returns the internal object for the automation object.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            // Returns null after the wrapped object has been disposed, so users of this provider
            // have to expect a null internal object.
            get { return Owner; }
        }

        #endregion

        #region MEMBERS

        /// <summary>
        /// An instance of our STAInvoker helper class.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// The internal object, which is shadowed.
        /// </summary>
        private ITriggeredRasterInternal Owner
        {
            // Typed as ITriggeredRasterInternal so that the internal members reach
            // triggered-raster state without casting. The private setter limits assignment to the
            // constructor and Owner_Disposing.
            get;
            set;
        }

		#endregion

		#region CONTRUCTION/DESTRUCTION

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="owner">Owning object</param>
        internal TriggeredRasterAutomation(torneTec.Common.MeasurementConfiguration.ITriggeredRaster owner)
            : base(owner)
        {
            // The cast throws InvalidCastException for an ITriggeredRaster that does not also
            // implement ITriggeredRasterInternal.
            Owner = (ITriggeredRasterInternal)owner;
            // Must follow the assignment above, because EstablishDisposingHandling reads Owner to
            // decide whether to subscribe.
            EstablishDisposingHandling();
        }
        #endregion

        #region IMPLEMENTATION of IXaMeasurementTriggeredRasterInternal

        /// <summary>
        /// Current state of the capture.
        /// </summary>
        CaptureState IXaMeasurementTriggeredRasterInternal.CaptureState
        {
            get
            {
                // Internal members make no validity check and assume Owner is non-null. They rely
                // on their callers, such as the public members above, having tested IsValid.
                return Owner.CaptureState;
            }
        }
        /// <summary>
        /// Option for repetition of a recording when platform buffer is completely recorded.
        /// </summary>
        bool IXaMeasurementTriggeredRasterInternal.AutoRepeatEnabled
        {
            get
            {
                return Owner.AutoRepeatEnabled;
            }
            set
            {
                // Called before the assignment, so an exception from the data logger check leaves
                // the value unchanged. The same check opens every setter of this internal
                // interface and AddAdditionalRaster.
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                Owner.AutoRepeatEnabled = value;
            }
        }
        /// <summary>
        /// Auto repeat behavior for the triggered raster.
        /// </summary>
        AutoRepeatBehaviorType IXaMeasurementTriggeredRasterInternal.AutoRepeatBehavior
        {
            get
            {
                return Owner.AutoRepeatBehavior;
            }
            set
            {
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                // The capability must equal AutoRepeat exactly. A platform reporting any other
                // RasterCapabilities value refuses a behavior change with
                // InvalidOperationException, even though AutoRepeatEnabled can still be set there.
                if (Owner.Platform.RasterCapabilities != torneTec.Common.MeasurementConfiguration.RasterCapabilities.AutoRepeat)
                {
                    throw new System.InvalidOperationException();
                }
                // Enum.GetValues lists only the named members. A number that matches none of them,
                // passed in cast to AutoRepeatBehaviorType, is not found, so IndexOf returns -1
                // and ArgumentException follows.
                if (Array.IndexOf(System.Enum.GetValues(typeof(AutoRepeatBehaviorType)), value) == -1)
                {
                    throw new System.ArgumentException();
                }
                // Reached only after the data logger, capability and range checks, so this path
                // never hands Owner an unnamed enum value.
                Owner.AutoRepeatBehavior = value;
            }
        }
        /// <summary>
        /// Downsampling for all acquired data.
        /// </summary>
        int IXaMeasurementTriggeredRasterInternal.Downsampling
        {
            get
            {
                // The factor is read through the IRasterDownsampling view of the same Owner
                // object.
                return ((torneTec.Common.MeasurementConfiguration.IRasterDownsampling)Owner).DownsamplingFactor;
            }
            set
            {
                // After this check, value is passed on without range checks. Any limit on the
                // factor lies with the IRasterDownsampling implementation.
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                ((torneTec.Common.MeasurementConfiguration.IRasterDownsampling)Owner).DownsamplingFactor = value;
            }
        }
        /// <summary>
        /// Option for capturing the platform buffer content.
        /// </summary>
        bool IXaMeasurementTriggeredRasterInternal.MultiCaptureHistoryEnabled
        {
            get
            {
                return Owner.MultiCaptureHistoryEnabled;
            }
            set
            {
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                // This second check uses the acquisition state of MeasurementSignalList.Instance
                // rather than anything on this raster. The history option therefore cannot change
                // while that acquisition is measuring.
                if (MeasurementSignalList.Instance.Acquisition.IsMeasuring)
                {
                    throw new InvalidOperationException(Resources.stringInvalidOperationWhileMeasuring);
                }
                Owner.MultiCaptureHistoryEnabled = value;
            }
        }
        /// <summary>
        /// Start trigger for the triggered raster.
        /// </summary>
        object IXaMeasurementTriggeredRasterInternal.StartTrigger
        {
            get
            {
                // Tested in order: PlatformTrigger, then DomainPlatformTrigger. Any other trigger
                // kind, or no trigger, yields null, so a client cannot tell an unset start trigger
                // from an unsupported one.
                torneTec.Common.MeasurementConfiguration.ITrigger startTriger = Owner.StartTrigger;
                if (startTriger is PlatformTrigger)
                {
                    return new TriggerAutomation((PlatformTrigger)startTriger);
                }
                else if (startTriger is DomainPlatformTrigger)
                {
                    return new PlatformTriggerAutomation((DomainPlatformTrigger)startTriger);
                }

                return null;
            }
            set
            {
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                // A TriggerAutomation is accepted only in two conditions: its trigger is not yet
                // bound to a raster (Raster is null), and its name appears in the platform's
                // AvailableTriggers. Otherwise the value falls through to the later tests.
                if (value is TriggerAutomation &&
                    ((TriggerAutomation)value).Owner.Raster == null &&
                    Owner.Platform.AvailableTriggers.Contains(((TriggerAutomation)value).Owner.Name))
                {
                    // The raster keeps the internal trigger, not the wrapper; the getter later
                    // builds a fresh wrapper around it.
                    Owner.StartTrigger = ((TriggerAutomation)value).Owner;
                }
                else if (value is PlatformTriggerAutomation)
                {
                    ((PlatformTriggerAutomation)value).Owner.AssignToRaster(Owner, torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos.RasterTriggerType.Start);
                }
                else
                {
                    // Reached for null, for objects of other types, and for a TriggerAutomation
                    // that failed its conditions. A PlatformTriggerAutomation never gets here: it
                    // binds itself through AssignToRaster with RasterTriggerType.Start, and any
                    // check is left to that call.
                    throw new ArgumentException();
                }
            }
        }
        /// <summary>
        /// Stop trigger for the triggerd raster.
        /// </summary>
        object IXaMeasurementTriggeredRasterInternal.StopTrigger
        {
            get
            {
                // Four internal kinds map to wrappers, and the first matching test wins. Anything
                // else, or no stop trigger, gives null.
                torneTec.Common.MeasurementConfiguration.ITrigger stopTrigger = Owner.StopTrigger;
                if (stopTrigger is PlatformTrigger)
                {
                    return new TriggerAutomation((PlatformTrigger)stopTrigger);
                }
                else if (stopTrigger is DomainPlatformTrigger)
                {
                    return new PlatformTriggerAutomation((DomainPlatformTrigger)stopTrigger);
                }
                else if (stopTrigger is DurationTrigger)
                {
                    return new DurationTriggerAutomation((DurationTrigger)stopTrigger);
                }
                else if (stopTrigger is SampleCountTrigger)
                {
                    return new SampleCountTriggerAutomation((SampleCountTrigger)stopTrigger);
                }

                return null;
            }
            set
            {
                DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);
                // A plain platform trigger used as stop trigger needs the start-trigger conditions
                // plus a platform whose RasterCapabilities equal AutoRepeat. On other platforms it
                // falls through to the later tests.
                if (value is TriggerAutomation &&
                    ((TriggerAutomation)value).Owner.Raster == null &&
                    Owner.Platform.AvailableTriggers.Contains(((TriggerAutomation)value).Owner.Name) &&
                    Owner.Platform.RasterCapabilities == torneTec.Common.MeasurementConfiguration.RasterCapabilities.AutoRepeat)
                {
                    Owner.StopTrigger = ((TriggerAutomation)value).Owner;
                }
                else if (value is PlatformTriggerAutomation)
                {
                    ((PlatformTriggerAutomation)value).Owner.AssignToRaster(Owner, torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos.RasterTriggerType.Stop);
                }
                else if (value is DurationTriggerAutomation &&
                    ((DurationTriggerAutomation)value).Owner.Raster == null &&
                    Owner.Type == torneTec.Common.DataTypes.RasterTypes.Timed)
                {
                    // Duration stop triggers are accepted only when unbound and only for Timed
                    // rasters. An EventDependent raster cannot take one, but it can take a sample
                    // count trigger.
                    Owner.StopTrigger = ((DurationTriggerAutomation)value).Owner;
                }
                else if (value is SampleCountTriggerAutomation &&
                    ((SampleCountTriggerAutomation)value).Owner.Raster == null &&
                    (Owner.Type == torneTec.Common.DataTypes.RasterTypes.EventDependent ||
                     Owner.Type == torneTec.Common.DataTypes.RasterTypes.Timed))
                {
                    // Sample count stop triggers are accepted when unbound for EventDependent and
                    // Timed rasters. For any other raster type they are rejected.
                    Owner.StopTrigger = ((SampleCountTriggerAutomation)value).Owner;
                }
                else
                {
                    // The catch-all rejection. As in the start-trigger setter, nothing has been
                    // assigned when this is thrown.
                    throw new ArgumentException();
                }
            }
        }
        /// <summary>
        /// Starts the capture.
        /// </summary>
        void IXaMeasurementTriggeredRasterInternal.StartCapture()
        {
            // With the capture state NotActive, starting is refused with
            // InvalidOperationException. Every other state lets the call reach Owner.StartCapture.
            if (Owner.CaptureState == torneTec.Common.MeasurementConfiguration.CaptureState.NotActive)
            {
                throw new System.InvalidOperationException();
            }
            Owner.StartCapture();
        }
        /// <summary>
        /// Stops the capture.
        /// </summary>
        void IXaMeasurementTriggeredRasterInternal.StopCapture()
        {
            // Same guard as StartCapture, so stopping is refused in the NotActive state and
            // otherwise forwarded to Owner.
            if (Owner.CaptureState == torneTec.Common.MeasurementConfiguration.CaptureState.NotActive)
            {
                throw new System.InvalidOperationException();
            }
            Owner.StopCapture();
        }
        /// <summary>
        /// Adds an additional raster to the trigger.
        /// </summary>
        /// <param name="name">Name of the raster to be added.</param>
        /// <returns>Created additional triggered raster.</returns>
        IXaMeasurementAdditionalTriggeredRaster IXaMeasurementTriggeredRasterInternal.AddAdditionalRaster(string name)
        {
            // Runs before the name check, so while this check throws, even a duplicate name
            // reports this exception first.
            DataLoggerAutomation.ThrowExceptionWhenActive(Owner.RasterContainer);

            IXaMeasurementAdditionalTriggeredRaster additionalRasterAutomation = null;

            IRasterContainer rasterContainer = Owner.RasterContainer;

            // The name must be free among both the ordinary rasters and the hardware polling
            // rasters of the container. A clash raises ArgumentException, which is thrown before
            // the try block and so is not converted below.
            if (rasterContainer.Rasters.Contains(name) ||
                rasterContainer.HardwarePollingRasters.Contains(name))
            {
                throw new ArgumentException();
            }

            // Any exception from the container call, whatever its type, is replaced by
            // ArgumentOutOfRangeException without the original as inner exception.
            try
            {
                // rasterContainer has already been dereferenced by the name check, so it is
                // non-null here and this test holds for every value that reaches it.
                if (rasterContainer is IRasterContainer)
                {
                    // The container receives this raster's Owner along with the name.
                    torneTec.Common.MeasurementConfiguration.IAdditionalRaster additionalRaster = rasterContainer.AddAdditionalRasterInternal(name, Owner);
                    if (additionalRaster != null)
                    {
                        // A null result from the container leaves additionalRasterAutomation null,
                        // and that null is returned as is.
                        additionalRasterAutomation = new AdditionalTriggeredRasterAutomation(additionalRaster);
                    }
                }
            }
            catch (Exception)
            {
                throw new ArgumentOutOfRangeException ();
            }
            return additionalRasterAutomation;
        }
        #endregion
    }
}
