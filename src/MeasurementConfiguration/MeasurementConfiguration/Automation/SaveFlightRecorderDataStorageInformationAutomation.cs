/*
 * Exposes the storage settings of a recorder storage-information owner as a COM-visible automation
 * object, forwarding each setting through the IXaStorageInformationBaseInternal view of itself.
 * Each explicitly implemented accessor first asks the per-instance STAInvoker whether a hand-off
 * is required. If so, it builds a delegate to its own accessor by name and lets the invoker call
 * it. Otherwise it does the work inside an AutomationFlag scope after a validity test. The owner
 * is kept from construction until it raises Disposing, after which every interface accessor throws
 * COMException. The public LastCreatedFile override reads from the MeasurementSignalList singleton
 * instead.
 */
using System;
using System.Runtime.InteropServices;

using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Implementation of interface <see cref="IXaSaveFlightRecorderDataStorageInformation"/>.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaSaveFlightRecorderDataStorageInformation))]
    public class SaveFlightRecorderDataStorageInformationAutomation : StorageInformationBaseAutomation, IXaSaveFlightRecorderDataStorageInformation, IInternalObjectProvider, IXaStorageInformationBaseInternal, IXaSaveFlightRecorderDataStorageInformationInternal
    {
        /// <summary>
        /// One invoker per wrapper instance. Every interface accessor consults it first, and its
        /// InvokeRequired answer decides whether the accessor runs its body directly or re-enters
        /// itself through Call.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #region Ctor

        /// <summary>
        /// Internal, so only code in this assembly creates wrappers. The owner is handed to the
        /// base constructor and is also kept in the private Owner property, which alone drives
        /// IsValid and InternalObject in this class.
        /// </summary>
        internal SaveFlightRecorderDataStorageInformationAutomation(IRecorderStorageInformation owner) : base(owner)
        {
            // Must be assigned before EstablishDisposingHandling runs, because that method reads
            // Owner to decide whether to subscribe. A null owner leaves IsValid false from the
            // start, so every interface accessor of such a wrapper throws.
            Owner = owner;

            // Subscribes to the owner's Disposing event when the owner offers one. Without that
            // subscription Owner is never cleared, and the wrapper stays valid for its whole life.
            EstablishDisposingHandling();
        }

        #endregion

        #region Overridden Properties

        ///<inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.LastCreatedFile"/>
        public override string LastCreatedFile
        {
            // Unlike the interface accessors, this getter has no invoker check, no AutomationFlag
            // scope and no IsValid test. It therefore does not throw the invalid-object
            // COMException after the owner is disposed.
            get
            {
                // The value comes from the MeasurementSignalList singleton, not from Owner, so it
                // reflects whatever that shared access object last recorded for flight recorder
                // data.
                return MeasurementSignalList.Instance.MeasureDataManagementAccess.LastCreatedFileForSaveFlightRecorderData;
            }
        }

        #endregion

        #region IXaSaveFlightRecorderDataStorageInformation

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.AddToExperimentEnabled"/>
        bool IXaSaveFlightRecorderDataStorageInformation.AddToExperimentEnabled
        {
            // Every interface accessor below follows the same order: hand-off check, then
            // AutomationFlag scope, then validity test, then forwarding through the internal
            // interface.
            get
            {
                // When the invoker reports InvokeRequired, the body is not run here. The accessor
                // re-enters itself through the invoker, and the real work happens only in a call
                // where InvokeRequired reads false.
                if (m_STAInvoker.InvokeRequired)
                {
                    // Explicit interface accessors cannot be named directly in C#, so the delegate
                    // is bound by string. The string must equal the full declared name: the
                    // namespace-qualified interface name followed by get_ or set_ and the property
                    // name.
                    STACallWrapper<bool> method = (STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_AddToExperimentEnabled");
                    // The result of the re-entered getter is returned unchanged. An invalid-object
                    // COMException raised inside it reaches the caller however STAInvoker.Call
                    // passes exceptions on.
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    // The AutomationFlag lives exactly as long as this using block, so it is
                    // disposed both after a normal return and when the COMException below leaves
                    // the block.
                    using (new AutomationFlag(true))
                    {
                        // IsValid is false once Owner_Disposing has nulled Owner, or when the
                        // wrapper was built with a null owner.
                        if (IsValid)
                        {
                            // The cast is required because the target property is implemented
                            // explicitly for IXaStorageInformationBaseInternal and cannot be
                            // reached by name on this. The value is whatever that implementation
                            // returns.
                            return ((IXaStorageInformationBaseInternal)this).AddToExperimentEnabled;
                        }
                        else
                        {
                            // COM clients see this as a failed call carrying the message text. The
                            // flag scope is closed while the exception unwinds.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            // Mirrors the getter. The incoming value is carried to the re-entered setter as the
            // delegate's argument.
            set
            {
                // For example, writing true where InvokeRequired is true builds a delegate to
                // set_AddToExperimentEnabled and calls it with true. That inner call finds
                // InvokeRequired false, passes the IsValid test and stores true through the
                // internal view.
                if (m_STAInvoker.InvokeRequired)
                {
                    // STACallWrapperVoid<bool> fits a setter taking one bool and returning
                    // nothing. The generic argument has to follow the property type, or
                    // CreateDelegate cannot bind the accessor.
                    STACallWrapperVoid<bool> method = (STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_AddToExperimentEnabled");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    // Writes get the same flag scope as reads, so the internal setter runs while
                    // the flag is held.
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AddToExperimentEnabled = value;
                        }
                        else
                        {
                            // A write to a disposed wrapper is rejected here, and nothing is
                            // forwarded.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.AutomaticExportRecordingEnabled"/>
        bool IXaSaveFlightRecorderDataStorageInformation.AutomaticExportRecordingEnabled
        {
            // Same hand-off, flag and validity steps as the properties above, applied to the
            // automatic-export setting.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // This string names this property's own getter. If a block is copied for a new
                    // property and this name is left unchanged, the delegate binds to a different
                    // accessor without any error.
                    STACallWrapper<bool> method = (STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_AutomaticExportRecordingEnabled");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            // Forwarded through the internal interface view, just like the other
                            // boolean settings.
                            return ((IXaStorageInformationBaseInternal)this).AutomaticExportRecordingEnabled;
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
                    // Binding by string is checked only at run time. A typo or a renamed interface
                    // raises ArgumentException from CreateDelegate on the first call that needs
                    // the hand-off, and never on direct calls.
                    STACallWrapperVoid<bool> method = (STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_AutomaticExportRecordingEnabled");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticExportRecordingEnabled = value;
                        }
                        else
                        {
                            // Rejected once Owner is null, before anything reaches the internal
                            // setter.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.AutomaticNamingEnabled"/>
        bool IXaSaveFlightRecorderDataStorageInformation.AutomaticNamingEnabled
        {
            // Reads the automatic-naming switch through the same hand-off, flag and validity
            // sequence.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // On a direct call no delegate is created at all, so the reflection cost
                    // applies only to calls that need the hand-off.
                    STACallWrapper<bool> method = (STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_AutomaticNamingEnabled");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).AutomaticNamingEnabled;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
            // Writes the automatic-naming switch. The value reaches the internal setter only on
            // the call where InvokeRequired is false.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> method = (STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_AutomaticNamingEnabled");
                    // The bool is boxed into the delegate call and arrives as this setter's value
                    // parameter on re-entry.
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticNamingEnabled = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.AutomaticNamingMinimumDigits"/>
        int IXaSaveFlightRecorderDataStorageInformation.AutomaticNamingMinimumDigits
        {
            // Integer setting. Its accessors use the int versions of the wrapper delegates.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // STACallWrapper<int> is used here because the property is int. A bool or
                    // string wrapper would not match the getter's return type.
                    STACallWrapper<int> method = (STACallWrapper<int>)Delegate.CreateDelegate(typeof(STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_AutomaticNamingMinimumDigits");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            // The digit count is returned exactly as the internal implementation
                            // reports it, with no adjustment here.
                            return ((IXaStorageInformationBaseInternal)this).AutomaticNamingMinimumDigits;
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
                    // The int value travels as the single delegate argument to the re-entered
                    // setter.
                    STACallWrapperVoid<int> method = (STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_AutomaticNamingMinimumDigits");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // No range check is made in this class: zero, negative or very large
                        // numbers are passed on as given.
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticNamingMinimumDigits = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.AutomaticNamingStartIndex"/>
        int IXaSaveFlightRecorderDataStorageInformation.AutomaticNamingStartIndex
        {
            // Integer start index, handled with the same pattern as the minimum-digit setting.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The name in the string must end in get_AutomaticNamingStartIndex so the
                    // delegate reaches this getter and not the digit-count one, which has the same
                    // int signature.
                    STACallWrapper<int> method = (STACallWrapper<int>)Delegate.CreateDelegate(typeof(STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_AutomaticNamingStartIndex");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).AutomaticNamingStartIndex;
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
                    // Example: setting 5 where the hand-off is needed calls
                    // set_AutomaticNamingStartIndex with 5 via the invoker. The nested call then
                    // stores 5 through the internal view.
                    STACallWrapperVoid<int> method = (STACallWrapperVoid<int>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_AutomaticNamingStartIndex");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Like the digit count, the start index is not validated here. Negative
                        // values or zero are forwarded unchanged.
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticNamingStartIndex = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.AutomaticSaveDialogEnabled"/>
        bool IXaSaveFlightRecorderDataStorageInformation.AutomaticSaveDialogEnabled
        {
            // Switch for the automatic save dialog, read and written with the same pattern.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound by name to this property's getter on this same instance, so the
                    // re-entered call sees the same Owner.
                    STACallWrapper<bool> method = (STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_AutomaticSaveDialogEnabled");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).AutomaticSaveDialogEnabled;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }

            // Setter for the save-dialog switch, with the same hand-off and validity steps as the
            // getter.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapperVoid<bool> method = (STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_AutomaticSaveDialogEnabled");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Only a valid wrapper forwards the write. A disposed one throws below
                        // instead.
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticSaveDialogEnabled = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.BaseFileName"/>
        string IXaSaveFlightRecorderDataStorageInformation.BaseFileName
        {
            // String setting. Its delegates use the string versions of the wrapper types.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<string> method = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_BaseFileName");
                    // A null returned by the internal getter is passed through as is.
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).BaseFileName;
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
                    // The name string ends in set_BaseFileName. It must change with the property
                    // name if that is ever renamed.
                    STACallWrapperVoid<string> method = (STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_BaseFileName");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The file name is not checked in this class. Null, empty or unusual
                        // strings reach the internal setter unchanged.
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).BaseFileName = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.Description"/>
        string IXaSaveFlightRecorderDataStorageInformation.Description
        {
            // Free-text description, forwarded through the internal view without interpretation.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same string-typed binding as BaseFileName, pointing at this property's own
                    // getter.
                    STACallWrapper<string> method = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_Description");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).Description;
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
                    // The description text is carried as the delegate argument to the re-entered
                    // setter.
                    STACallWrapperVoid<string> method = (STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_Description");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // No length or content check is made here before forwarding.
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).Description = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.ExportFullPath"/>
        string IXaSaveFlightRecorderDataStorageInformation.ExportFullPath
        {
            // Export path setting. This class forwards it without normalising or checking the
            // path.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Bound by name to this property's getter. The hand-off behaves exactly as for
                    // the other string properties.
                    STACallWrapper<string> method = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_ExportFullPath");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).ExportFullPath;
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
                    // The path string travels unchanged as the delegate argument.
                    STACallWrapperVoid<string> method = (STACallWrapperVoid<string>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_ExportFullPath");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // Whether the path exists or is well formed is not checked here, only
                        // whether the owner is still present.
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).ExportFullPath = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.LastCreatedFile"/>
        string IXaSaveFlightRecorderDataStorageInformation.LastCreatedFile
        {
            // Read-only on the interface, so there is only a getter and no void delegate. It reads
            // through the internal view like the other getters, while the public override above
            // reads the singleton.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Uses the interface-qualified name so it binds to this explicit getter, not
                    // to the public override with the same property name.
                    STACallWrapper<string> method = (STACallWrapper<string>)Delegate.CreateDelegate(typeof(STACallWrapper<string>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_LastCreatedFile");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            // Subject to the IsValid test, unlike the public override, so after
                            // disposal this accessor throws while the override still answers.
                            return ((IXaStorageInformationBaseInternal)this).LastCreatedFile;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <inheritdoc cref="IXaSaveFlightRecorderDataStorageInformation.OpenInMeasurementDataPoolEnabled"/>
        bool IXaSaveFlightRecorderDataStorageInformation.OpenInMeasurementDataPoolEnabled
        {
            // Switch for opening results in the measurement data pool, handled with the same
            // pattern.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Same name-based binding. The string must track this property's declared
                    // name.
                    STACallWrapper<bool> method = (STACallWrapper<bool>)Delegate.CreateDelegate(typeof(STACallWrapper<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.get_OpenInMeasurementDataPoolEnabled");
                    return m_STAInvoker.Call(method);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).OpenInMeasurementDataPoolEnabled;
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
                    // The bool value is passed through the invoker to the re-entered setter.
                    STACallWrapperVoid<bool> method = (STACallWrapperVoid<bool>)Delegate.CreateDelegate(typeof(STACallWrapperVoid<bool>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaSaveFlightRecorderDataStorageInformation.set_OpenInMeasurementDataPoolEnabled");
                    m_STAInvoker.Call(method, value);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        // The last forwarded setting. Like all the others, it is rejected once
                        // Owner has been cleared.
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).OpenInMeasurementDataPoolEnabled = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        #endregion

        #region IInternalProvider

        /// <summary>
        /// Returns the owner, or null once the owner has raised Disposing. Callers unwrapping this
        /// object must expect null.
        /// </summary>
        object IInternalObjectProvider.InternalObject => Owner;

        #endregion

        #region Validity handling

        /// <summary>
        /// Returns true if the owner is set otherwise false.
        /// </summary>
        private bool IsValid => Owner != null;

        /// <summary>
        /// Checks if this instance is notified about disposing, and establish a handling if so.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            // A null owner gets no subscription, and IsValid already reports false for it.
            if (Owner != null)
            {
                // Owners that do not implement IDisposingProvider are never detached, so Owner
                // keeps its reference to them for as long as this wrapper lives.
                if (Owner is IDisposingProvider)
                {
                    ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
                }
            }
        }

        /// <summary>
        /// Called when <see cref="IInternalObjectProvider.InternalObject"/> is disposed.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
            // The handler must be removed before this line, because removing it through a null
            // Owner would throw NullReferenceException. After nulling, IsValid turns false and
            // every interface accessor throws COMException.
            Owner = null;
        }

        #endregion

        /// <summary>
        /// Private, and set only inside this class: assigned by the constructor and cleared once by
        /// Owner_Disposing.
        /// </summary>
        private IRecorderStorageInformation Owner { get; set; }
    }
}
