/*
 * Exposes save-displayed-data storage settings to COM automation clients by wrapping an owner
 * object of type IRecorderStorageInformationExtended. Each explicit
 * IXaSaveDisplayedDataStorageInformation accessor follows one pattern. If the STA invoker reports
 * that an invoke is required, it wraps the same accessor in a delegate and hands it to the
 * invoker. Otherwise it opens an AutomationFlag scope, rejects the call with a COMException once
 * the owner has been cleared, and forwards to the matching member of
 * IXaStorageInformationBaseInternal or IXaSaveDisplayedDataStorageInformationInternal. The owner
 * is cleared when it raises Disposing, and from then on every explicit accessor fails fast.
 */
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation;
    using static torneTec.Common.Automation.STAInvoker;
    using torneTec.Common.Automation.Implementation;
    using torneTec.Common.Automation.Utilities;
    using torneTec.Common.MeasurementConfiguration;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
    using System;

    /// <summary>
    /// SaveDisplayedDataStorageInformationAutomation class.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaSaveDisplayedDataStorageInformation))]
    public class SaveDisplayedDataStorageInformationAutomation : StorageInformationBaseAutomation, IXaSaveDisplayedDataStorageInformation, IInternalObjectProvider, IXaStorageInformationBaseInternal, IXaSaveDisplayedDataStorageInformationInternal
    {
        /// <summary>
        ///    Creates an automation object;
        /// </summary>
        internal SaveDisplayedDataStorageInformationAutomation(IRecorderStorageInformationExtended owner)
        : base(owner)
        {
            // The private Owner property is what IsValid, the disposing handler and InternalObject
            // read, so it has to be assigned here. It must also be set before
            // EstablishDisposingHandling runs, which tests it for null and subscribes through it.
            this.Owner = owner;
            // If the owner is null, nothing is subscribed and IsValid is false from the start. If
            // the owner does not implement IDisposingProvider, nothing ever clears Owner, so the
            // object stays valid for its whole lifetime.
            this.EstablishDisposingHandling();
        }

        /// <inheritdoc />
        bool IXaSaveDisplayedDataStorageInformation.AddToExperimentEnabled
        {
            // The getters and setters of every property below repeat this shape, so the reasoning
            // given here holds for all of them.
            get
            {
                // When InvokeRequired is true, the call is handed to the invoker instead of
                // running here, so all the forwarding work happens where the invoker runs it.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The delegate re-enters this same explicit getter. When the invoker runs it
                    // where no invoke is required, that second pass takes the else branch and does
                    // the actual read, so no logic is duplicated.
                    STACallWrapper<bool> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).AddToExperimentEnabled;
                    // The invoker's return value is the value produced by the re-entered getter,
                    // and it is passed straight back to the COM caller.
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    // The using block disposes the AutomationFlag even when the COMException below
                    // is thrown or the forwarded member throws. The validity check and the forward
                    // therefore both run inside the flag's scope.
                    using (new AutomationFlag(true))
                    {
                        // This is checked only after any marshalling, so it reads Owner on the
                        // branch that does the work rather than on the calling thread.
                        if (!this.IsValid)
                        {
                            // After the owner has raised Disposing, a COM client gets this
                            // exception instead of a forward that could reach a cleared owner.
                            throw new COMException("Object is invalid.");
                        }

                        // The explicit implementation cannot be reached through this directly, so
                        // the cast selects the internal interface member that does the real read.
                        return ((IXaStorageInformationBaseInternal)this).AddToExperimentEnabled;
                    }
                }
            }
            // The setter mirrors the getter: marshal if required, then flag scope, validity check
            // and forward.
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The value is not captured in the lambda. It is passed to the invoker as an
                    // argument and comes back as v when the setter re-enters on the invoker's
                    // side.
                    STACallWrapperVoid<bool> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).AddToExperimentEnabled = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    // The flag scope wraps both the validity check and the write, so it is
                    // released even if the write throws.
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).AddToExperimentEnabled = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        bool IXaSaveDisplayedDataStorageInformation.AutomaticExportRecordingEnabled
        {
            // The same marshal, flag, validity check and forward pattern applies, here for the
            // automatic export flag.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticExportRecordingEnabled;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        // Forwards through IXaStorageInformationBaseInternal, like most properties
                        // in this class.
                        return ((IXaStorageInformationBaseInternal)this).AutomaticExportRecordingEnabled;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The boolean is passed through the invoker as an argument, as in the other
                    // setters.
                    STACallWrapperVoid<bool> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticExportRecordingEnabled = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).AutomaticExportRecordingEnabled = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        bool IXaSaveDisplayedDataStorageInformation.AutomaticNamingEnabled
        {
            // The automatic naming flag follows the same dispatch, and no other property in this
            // class reads or changes it.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticNamingEnabled;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        return ((IXaStorageInformationBaseInternal)this).AutomaticNamingEnabled;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Re-enters this explicit setter with the passed value once the invoker runs
                    // the delegate.
                    STACallWrapperVoid<bool> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticNamingEnabled = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).AutomaticNamingEnabled = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        int IXaSaveDisplayedDataStorageInformation.AutomaticNamingMinimumDigits
        {
            // This is an int pass-through: no range check is made here, so zero, negative or very
            // large values reach the internal member unchanged.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<int> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticNamingMinimumDigits;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        // Any rule on how many digits are allowed is left to the internal member,
                        // not to this wrapper.
                        return ((IXaStorageInformationBaseInternal)this).AutomaticNamingMinimumDigits;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // STACallWrapperVoid<int> carries the int value through the invoker the same
                    // way the bool wrappers do.
                    STACallWrapperVoid<int> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticNamingMinimumDigits = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).AutomaticNamingMinimumDigits = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        int IXaSaveDisplayedDataStorageInformation.AutomaticNamingStartIndex
        {
            // Another int pass-through with no bounds check in this wrapper, so a negative start
            // index is forwarded as given.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<int> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticNamingStartIndex;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        return ((IXaStorageInformationBaseInternal)this).AutomaticNamingStartIndex;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The value travels through the invoker and is then written by the re-entered
                    // setter.
                    STACallWrapperVoid<int> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticNamingStartIndex = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).AutomaticNamingStartIndex = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        bool IXaSaveDisplayedDataStorageInformation.AutomaticSaveDialogEnabled
        {
            // The save dialog flag uses the same thread dispatch and validity guard as the flags
            // above.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticSaveDialogEnabled;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        return ((IXaStorageInformationBaseInternal)this).AutomaticSaveDialogEnabled;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).AutomaticSaveDialogEnabled = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).AutomaticSaveDialogEnabled = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        string IXaSaveDisplayedDataStorageInformation.BaseFileName
        {
            // This is a string pass-through: null or empty names are forwarded without being
            // checked here.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).BaseFileName;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        // Any handling of an invalid file name happens in the internal member, not
                        // in this wrapper.
                        return ((IXaStorageInformationBaseInternal)this).BaseFileName;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The string value, including null, is passed to the invoker as an argument.
                    STACallWrapperVoid<string> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).BaseFileName = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).BaseFileName = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        string IXaSaveDisplayedDataStorageInformation.Description
        {
            // The description string follows the same pattern, and null values are not filtered.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).Description;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        return ((IXaStorageInformationBaseInternal)this).Description;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Marshals the new description through the invoker before writing it.
                    STACallWrapperVoid<string> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).Description = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).Description = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        string IXaSaveDisplayedDataStorageInformation.ExportFullPath
        {
            // The export path string is forwarded as given, with no path validation in this
            // wrapper.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).ExportFullPath;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        return ((IXaStorageInformationBaseInternal)this).ExportFullPath;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The path value is carried through the invoker like the other string setters.
                    STACallWrapperVoid<string> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).ExportFullPath = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).ExportFullPath = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        string IXaSaveDisplayedDataStorageInformation.LastCreatedFile
        {
            // This property is read-only: only a getter is defined, so COM clients cannot assign
            // it.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).LastCreatedFile;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        // Reads through the base internal interface, not through the public
                        // override further down.
                        return ((IXaStorageInformationBaseInternal)this).LastCreatedFile;
                    }
                }
            }
        }

        /// <inheritdoc />
        bool IXaSaveDisplayedDataStorageInformation.MeasurementTimestampsEnabled
        {
            // This property differs from the others: it forwards through
            // IXaSaveDisplayedDataStorageInformationInternal instead of the base internal
            // interface.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).MeasurementTimestampsEnabled;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        // The cast selects the save-displayed-data specific internal interface,
                        // which this class implements directly.
                        return ((IXaSaveDisplayedDataStorageInformationInternal)this).MeasurementTimestampsEnabled;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Marshals the timestamp flag through the invoker, then writes it through the
                    // specific internal interface.
                    STACallWrapperVoid<bool> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).MeasurementTimestampsEnabled = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaSaveDisplayedDataStorageInformationInternal)this).MeasurementTimestampsEnabled = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        bool IXaSaveDisplayedDataStorageInformation.OpenInMeasurementDataPoolEnabled
        {
            // The data pool flag goes back to the common pattern and forwards through
            // IXaStorageInformationBaseInternal.
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<bool> callWrapper = () => ((IXaSaveDisplayedDataStorageInformation)this).OpenInMeasurementDataPoolEnabled;
                    return this.m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        return ((IXaStorageInformationBaseInternal)this).OpenInMeasurementDataPoolEnabled;
                    }
                }
            }
            set
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // Re-enters this setter through the invoker with the new flag value.
                    STACallWrapperVoid<bool> callWrapper = v => ((IXaSaveDisplayedDataStorageInformation)this).OpenInMeasurementDataPoolEnabled = v;
                    this.m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        ((IXaStorageInformationBaseInternal)this).OpenInMeasurementDataPoolEnabled = value;
                    }
                }
            }
        }

        /// <inheritdoc />
        public override string LastCreatedFile
        {
            // The value comes from the process-wide MeasurementSignalList instance, not from
            // Owner. It therefore does not depend on IsValid and can still be read after the owner
            // has been cleared.
            get { return MeasurementSignalList.Instance.MeasureDataManagementAccess.LastCreatedFileForSaveDisplayedData; }
        }

        /// <inheritdoc />
        public bool MeasurementTimestampsEnabled
        {
            // Both accessors go straight to Owner with no IsValid check of their own, so they
            // assume Owner has not been cleared by Owner_Disposing.
            get { return this.Owner.MeasurementTimestampsEnabled; }
            // The write lands on the owner, so anything else reading the owner's
            // MeasurementTimestampsEnabled sees the change.
            set { this.Owner.MeasurementTimestampsEnabled = value; }
        }

        /// <summary>
        /// The STA thread invoker.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </value>
        private bool IsValid
        {
            // This becomes false only when the constructor received null or when Owner_Disposing
            // has cleared the owner. Every explicit accessor tests it before forwarding.
            get { return this.Owner != null; }
        }

        /// <summary>
        /// Ensures the dispose handler is established.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            // The handler is attached only when the owner can report its own disposal. Without
            // that, Owner is never cleared and IsValid stays true.
            if (this.Owner != null && Owner is IDisposingProvider)
            {
                (Owner as IDisposingProvider).Disposing += new EventHandler(this.Owner_Disposing);
            }
        }

        /// <summary>
        /// Handles the Disposing event of the owner.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            (Owner as IDisposingProvider).Disposing -= new EventHandler(this.Owner_Disposing);
            // Clearing Owner makes IsValid false, so later explicit accessor calls throw a
            // COMException instead of forwarding to a disposed owner. The unsubscribe runs first
            // because it still needs the non-null Owner to reach the event.
            this.Owner = null;
        }

        /// <inheritdoc />
        object IInternalObjectProvider.InternalObject
        {
            // Hands out the wrapped owner, or null once Owner_Disposing has run.
            get { return this.Owner; }
        }

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        private IRecorderStorageInformationExtended Owner
        {
            // Only this class reads the owner through this private auto-property: the constructor
            // sets it and Owner_Disposing resets it to null.
            get;
            set;
        }
    }
}
