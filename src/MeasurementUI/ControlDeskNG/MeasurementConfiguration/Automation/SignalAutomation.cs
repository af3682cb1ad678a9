/*
 * Exposes one internal measurement signal (Owner) to COM automation. Each explicit
 * IXaMeasurementSignal member first hands the call to the STAInvoker's thread when InvokeRequired
 * is true. Otherwise it enters an AutomationFlag scope, checks IsValid and forwards to the
 * matching public IXaMeasurementSignalInternal member, which reads Owner or changes it through
 * MeasurementSignalList. Owner is set to null when it raises Disposing, so every later explicit
 * call throws COMException. Setting RasterName replaces Owner with the signal found for the new
 * raster and moves the Disposing subscription to it.
 */
using System;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
	/// <summary>
	/// Represents the automation implementation of a measurement signal.
	/// </summary>
	/// <seealso cref="IXaMeasurementSignal"/>
	[ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementSignal))]
	public class SignalAutomation : IXaMeasurementSignal, IInternalObjectProvider, IXaMeasurementSignalInternal, torneTec.ControlDesk.MeasurementConfigurationInterfaces.IAutomationSignalInternal
	{
        #region IXaMeasurementSignal members

        /// <summary>
		/// Gets or sets whether the signal is active.
		/// </summary>
		/// <exception cref="COMException"><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</exception>
		bool IXaMeasurementSignal.Active
		{
			get
			{
                // The lambda calls this same explicit property again, so the validity check and
                // the AutomationFlag scope run inside the invoked call, not on the calling thread.
                if(m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> getter = new STAInvoker.STACallWrapper<bool>(() => ((IXaMeasurementSignal)this).Active);
                    return m_STAInvoker.Call<bool>(getter);
                }

                // The AutomationFlag is created with true and disposed when the block ends,
                // whether the property returns or throws.
                using(new AutomationFlag(true))
                {
				    // IsValid is false once Owner has been cleared by Owner_Disposing, or if the
				    // constructor got null; the call then fails with COMException instead of
				    // dereferencing a null Owner.
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).Active;
				    else
					    throw new COMException("Object is invalid.");
                }
			}

			set
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    // The new value is passed to Call as an argument and reaches the lambda as
                    // newValue, so the lambda does not capture value.
                    STAInvoker.STACallWrapperVoid<bool> setter = new STAInvoker.STACallWrapperVoid<bool>(newValue => ((IXaMeasurementSignal)this).Active = newValue);
                    m_STAInvoker.Call<bool>(setter, value);
                }
                else
                {
                    using(new AutomationFlag(true))
                    {
                        // Forwards to the public Active setter, which activates or deactivates the
                        // signal's origin through MeasurementSignalList.
                        if(IsValid)
                            ((IXaMeasurementSignalInternal)this).Active = value;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
			}
        }

		/// <summary>
		/// Gets the state of the bandwidth check.
		/// </summary>
		/// <exception cref="COMException"><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</exception>
		BandwidthCheckState IXaMeasurementSignal.BandwidthState
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1804:RemoveUnusedLocals", MessageId = "getter")]
            get
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    // Same invoker pattern as Active, with the result type BandwidthCheckState.
                    STAInvoker.STACallWrapper<BandwidthCheckState> getter = new STAInvoker.STACallWrapper<BandwidthCheckState>(() => ((IXaMeasurementSignal)this).BandwidthState);
                    return m_STAInvoker.Call<BandwidthCheckState>(getter);
                }

                using(new AutomationFlag(true))
                {
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).BandwidthState;
				    else
					    throw new COMException("Object is invalid.");
                }
			}
        }

		/// <summary>
		/// Gets an object with the definition of the underlying signal.
		/// </summary>
		/// <exception cref="COMException">
		/// <list type="bullet">
		///		<item>
		///			<term><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</term>
		///		</item>
		///	</list>
		/// </exception>
		object IXaMeasurementSignal.Definition
		{
            get
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    // Definition is forwarded on the invoker's thread like the other getters; the
                    // public getter derives it from Identifier.
                    STAInvoker.STACallWrapper<object> getter = new STAInvoker.STACallWrapper<object>(() => ((IXaMeasurementSignal)this).Definition);
                    return m_STAInvoker.Call<object>(getter);
                }

                using(new AutomationFlag(true))
                {
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).Definition;
				    else
					    throw new COMException("Object is invalid.");
                }
			}
        }

		/// <summary>
		/// Gets an object that identifies the underlying signal.
		/// </summary>
		/// <exception cref="COMException">
		/// <list type="bullet">
		///		<item>
		///			<term><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</term>
		///		</item>
		///	</list>
		/// </exception>
		IXaVariableIdentifier IXaMeasurementSignal.Identifier
		{
            get
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    // The identifier is built by a service lookup in the public Identifier getter,
                    // so the service access also runs on the invoker's thread.
                    STAInvoker.STACallWrapper<IXaVariableIdentifier> getter = new STAInvoker.STACallWrapper<IXaVariableIdentifier>(() => ((IXaMeasurementSignal)this).Identifier);
                    return m_STAInvoker.Call<IXaVariableIdentifier>(getter);
                }

                using(new AutomationFlag(true))
                {
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).Identifier;
				    else
					    throw new COMException("Object is invalid.");
                }
			}
        }

        /// <summary>
		/// Gets whether the signal is connected.
		/// </summary>
        bool IXaMeasurementSignal.IsConnected
        {
            get
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> getter = new STAInvoker.STACallWrapper<bool>(() => ((IXaMeasurementSignal)this).IsConnected);
                    return m_STAInvoker.Call<bool>(getter);
                }

                using(new AutomationFlag(true))
                {
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).IsConnected;
				    else
					    throw new COMException("Object is invalid.");
                }
			}
        }

        /// <summary>
		/// Gets the display name of the platform or device to which the signal belongs.
		/// </summary>
		/// <exception cref="COMException"><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</exception>
		string IXaMeasurementSignal.PlatformName
		{
            get
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> getter = new STAInvoker.STACallWrapper<string>(() => ((IXaMeasurementSignal)this).PlatformName);
                    return m_STAInvoker.Call<string>(getter);
                }

                using(new AutomationFlag(true))
                {
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).PlatformName;
				    else
					    throw new COMException("Object is invalid.");
                }
			}
        }

		/// <summary>
		/// Gets or sets the raster of the signal.
		/// </summary>
		/// <exception cref="COMException">
		/// <list type="bullet">
		///		<item>
		///			<term><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</term>
		///		</item>
		///	</list>
		/// </exception>
		string IXaMeasurementSignal.RasterName
		{
			get
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> getter = new STAInvoker.STACallWrapper<string>(() => ((IXaMeasurementSignal)this).RasterName);
                    return m_STAInvoker.Call<string>(getter);
                }

                using(new AutomationFlag(true))
                {
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).RasterName;
				    else
					    throw new COMException("Object is invalid.");
                }
			}
			set
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    // The raster change in the public setter may replace Owner, so it runs on the
                    // invoker's thread with the other members of this object.
                    STAInvoker.STACallWrapperVoid<string> setter = new STAInvoker.STACallWrapperVoid<string>(newValue => ((IXaMeasurementSignal)this).RasterName = newValue);
                    m_STAInvoker.Call<string>(setter, value);
                }
                else
                {
                    using(new AutomationFlag(true))
                    {
                        // A value equal to the current raster name is ignored by the public
                        // setter; no guard runs and Owner stays unchanged.
                        if(IsValid)
                            ((IXaMeasurementSignalInternal)this).RasterName = value;
                        else
                            throw new COMException("Object is invalid.");
                    }
                }
            }
        }

		/// <summary>
		/// Gets whether the signal is recorded.
		/// </summary>
		/// <exception cref="COMException"><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</exception>
		bool IXaMeasurementSignal.RecordingEnabled
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1804:RemoveUnusedLocals", MessageId = "getter")]
            get
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> getter = new STAInvoker.STACallWrapper<bool>(() => ((IXaMeasurementSignal)this).RecordingEnabled);
                    return m_STAInvoker.Call<bool>(getter);
                }

                using(new AutomationFlag(true))
                {
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).RecordingEnabled;
				    else
					    throw new COMException("Object is invalid.");
                }
			}
        }

		/// <summary>
		/// Gets the variable name of the representing signal object.
		/// </summary>
		/// <exception cref="COMException"><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</exception>
		string IXaMeasurementSignal.VariableName
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1804:RemoveUnusedLocals", MessageId = "getter")]
            get
			{
                if(m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> getter = new STAInvoker.STACallWrapper<string>(() => ((IXaMeasurementSignal)this).VariableName);
                    return m_STAInvoker.Call<string>(getter);
                }

                using(new AutomationFlag(true))
                {
				    if (IsValid)
					    return ((IXaMeasurementSignalInternal)this).VariableName;
				    else
					    throw new COMException("Object is invalid.");
                }
			}
        }

		/// <summary>
		/// Removes the signal.
		/// </summary>
		/// <remarks>
		/// You must not use the signal further even to set to active. It is recommended not to store variables referencing the signal.
		/// </remarks>
		/// <exception cref="COMException">
		/// <list type="bullet">
		///		<item>
		///			<term><see cref="SignalAutomation.IsValid"><c>SignalAutomation.IsValid</c></see> is <see langword="false"/>.</term>
		///		</item>
		///	</list>
		/// </exception>
		void IXaMeasurementSignal.Remove()
        {
            if(m_STAInvoker.InvokeRequired)
            {
                // Remove takes no argument and returns nothing, so it uses the non-generic
                // STACallWrapperVoid and Call overload.
                STAInvoker.STACallWrapperVoid remover = new STAInvoker.STACallWrapperVoid(() => ((IXaMeasurementSignal)this).Remove());
                m_STAInvoker.Call(remover);
            }
            else
            {
                using(new AutomationFlag(true))
                {
                    // After a successful removal Owner still refers to the removed signal unless
                    // that signal raises Disposing, so IsValid alone does not show that the signal
                    // was removed.
                    if(IsValid)
                        ((IXaMeasurementSignalInternal)this).Remove();
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        #endregion

		#region Additional members

		/// <summary>
		/// Only a null test on Owner; the explicit members call it before they forward.
		/// </summary>
		private bool IsValid
		{
			get
			{
				return Owner != null;
			}
		}

		#endregion

		#region Disposing handling

		/// <summary>
		/// Subscribes only when Owner implements IDisposingProvider; for any other owner nothing
		/// ever clears Owner, and IsValid stays true. The RasterName setter calls this again for
		/// the replacement owner.
		/// </summary>
		private void EstablishDisposingHandling()
		{
			if (Owner != null && Owner is InternalInterfaces.IDisposingProvider)
				((InternalInterfaces.IDisposingProvider)Owner).Disposing += new EventHandler(Owner_Disposing);
		}

		/// <summary>
		/// Unsubscribes first, because the cast reads Owner; clearing Owner first would make the
		/// cast operate on null.
		/// </summary>
		private void Owner_Disposing(object sender, EventArgs e)
		{
			((InternalInterfaces.IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);
			// From here IsValid is false and every explicit member throws COMException.
			Owner = null;
		}

		#endregion

		#region IInternalObjectProvider members

		/// <summary>
		/// Hands out the wrapped signal itself; after disposal this returns null.
		/// </summary>
		object IInternalObjectProvider.InternalObject
		{
			get
			{
				return Owner;
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// The wrapped signal. It is set by the constructor, replaced by a raster switch and
		/// cleared on disposal.
		/// </summary>
		private InternalInterfaces.ISignalInternal Owner { get; set; }

        /// <summary>
        /// Each instance has its own invoker, and the explicit members ask it whether a call must
        /// be marshalled.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        #region Constructors

        /// <summary>
        /// A null signal leaves the object invalid from the start and adds no Disposing
        /// subscription.
        /// </summary>
        internal SignalAutomation(InternalInterfaces.ISignalInternal signal)
		{
			Owner = signal;

			EstablishDisposingHandling();
		}
        #endregion

        #region IXaMeasurementSignalInternal Members

        /// <summary>
        /// The public members below do no IsValid check and dereference Owner directly; only the
        /// explicit interface members guard against a cleared Owner.
        /// </summary>
        public bool Active
        {
            get { return Owner.Origin.Active; }
            set
            {
                MeasurementSignalList signals = MeasurementSignalList.Instance;

                // The guard runs before the origin is activated or deactivated, so a throw leaves
                // the signal unchanged.
                signals.ThrowExceptionWhileMeasuring();

                Action<Common.MeasurementConfiguration.ISignalOrigin> action;
                // The cast is needed so the conditional operator has a delegate type for both
                // method groups: true selects ActivateOrigin, false selects DeactivateOrigin.
                action = value ? (Action<Common.MeasurementConfiguration.ISignalOrigin>)signals.ActivateOrigin : signals.DeactivateOrigin;
                action(Owner.Origin);
            }
        }

        public BandwidthCheckState BandwidthState
        {
            // Always returns the enum's default value, whatever the signal's state.
            get { return default(BandwidthCheckState); }
        }

        public object Definition
        {
            // Goes through Identifier, so each read repeats the service lookup and takes SPPath
            // from the new identifier.
            get { return Identifier.SPPath; }
        }

        public IXaVariableIdentifier Identifier
        {
            get {
                // The service is resolved on every access and maps Owner.SignalIdentifier to an
                // automation identifier; nothing is cached here.
                return torneTec.Common.Types.Utilities.ServiceAccess.GetService<ControlDesk.VariablesManagementInterfaces.IVariablesManagementToolAutomationProvider>().GetVariableIdentifier(Owner.SignalIdentifier);
            }
        }

        public bool IsConnected
        {
            get { return Owner.Origin.IsConnected; }
        }

        public string PlatformName
        {
            get { return Owner.Origin.Platform.DisplayName; }
        }

        public string RasterName
        {
            get
            {
                // Reads the name from the raster the current Owner belongs to.
                return Owner.Raster.Name;
            }
            set
            {
                // Equal names skip the whole switch, including the guard below.
                if (Owner.Raster.Name != value)
                {
                    MeasurementSignalList.Instance.ThrowExceptionWhileMeasuring();

                    // Container and variable identifier are read from the current Owner before
                    // SwitchRaster, so the lookup below uses the origin state from before the
                    // switch.
                    var origin = Owner.Origin;
                    var container = origin.RasterContainer;
                    var variableIdentifier = origin.VariableIdentifier;
                    // Kept so the Disposing handler can be removed from the old owner after Owner
                    // has been replaced.
                    var previousOwner = Owner;
                    ((Common.MeasurementConfiguration.ISignalModification)Owner).SwitchRaster(value);
                    // Same variable, new raster: switching variable V from raster "A" to "B"
                    // builds the identifier (V, "B") and searches the old container for it.
                    var signalIdentifier = new ControlDesk.VariablesManagementInterfaces.Identifier.SignalIdentifier(variableIdentifier, value);
                    // Owner now points at the signal found for the new raster, not at the object
                    // SwitchRaster was called on.
                    Owner = MeasurementSignalList.Instance.SignalManager.FindSignal(container, signalIdentifier);
                    // Detaching from the old owner keeps its later disposal from setting the new
                    // Owner to null.
                    if (previousOwner is InternalInterfaces.IDisposingProvider)
                        ((InternalInterfaces.IDisposingProvider)previousOwner).Disposing -= new EventHandler(Owner_Disposing);
                    // Subscribes to the new Owner, with the same IDisposingProvider test as in the
                    // constructor.
                    EstablishDisposingHandling();
                }
            }
        }

        public bool RecordingEnabled
        {
            // Owner must also implement ISignalUsage, or this cast throws InvalidCastException.
            get { return ((Common.MeasurementConfiguration.ISignalUsage)Owner).IsRecorded; }
        }

        public string VariableName
        {
            get { return Owner.Origin.DisplayName; }
        }

        /// <summary>
        /// Returns Owner without a validity check, so the result is null after disposal.
        /// </summary>
        public Common.MeasurementConfiguration.ISignal SignalObject
        {
            get { return Owner; }
        }

        public void Remove()
        {
            // The guard runs before RemoveSignal, so a throw leaves the signal in the list.
            MeasurementSignalList.Instance.ThrowExceptionWhileMeasuring();
            MeasurementSignalList.Instance.RemoveSignal(Owner);
        }

        #endregion
    }
}
