/*
 * Exposes a recorder's save-buffer storage settings to automation clients through explicit
 * IXaSaveMeasurementBufferStorageInformation members, and every one of them follows the same
 * pattern. A member first asks m_STAInvoker whether InvokeRequired. If so, it wraps a lambda that
 * re-enters the same interface member and hands it to m_STAInvoker.Call. Otherwise it opens an
 * AutomationFlag scope, checks IsValid and forwards to an internal interface view of this object.
 * The wrapped owner is the shared state: the constructor stores it and the owner's Disposing event
 * clears it. After that, every guarded member throws a COMException, while the LastCreatedFile
 * override reads the recorder service's file list instead.
 */
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MeasurementDataModel;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using System;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Registers the class for COM with IXaSaveMeasurementBufferStorageInformation as its default
    /// interface, so COM clients bound to the class default reach the explicit members declared
    /// below.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.ComDefaultInterface(typeof(IXaSaveMeasurementBufferStorageInformation))]
    public class SaveMeasurementBufferStorageInformationAutomation : StorageInformationBaseAutomation, IXaSaveMeasurementBufferStorageInformation, IInternalObjectProvider, IXaStorageInformationBaseInternal, IXaSaveMeasurementBufferStorageInformationInternal
    {
        /// <summary>
        /// One invoker per instance, consulted by every explicit member both to decide whether
        /// InvokeRequired and to run the deferred call; the class never replaces it.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        /// <summary>
        /// The owner is passed to the base class and also kept in this class's own Owner property,
        /// which IsValid, InternalObject and the disposal hook read.
        /// </summary>
        internal SaveMeasurementBufferStorageInformationAutomation(IRecorderStorageInformationExtended owner) : base(owner)
        {
            Owner = owner;
            // Must run after Owner is assigned, because it reads Owner to subscribe to Disposing.
            // A null owner, or one that is not an IDisposingProvider, gets no subscription, and a
            // null owner leaves IsValid false from the start.
            EstablishDisposingHandling();
        }

        /// <summary>
        /// Like every explicit member below, its accessors do their work directly only when
        /// InvokeRequired is false; otherwise they re-enter themselves through m_STAInvoker.
        /// </summary>
        bool IXaSaveMeasurementBufferStorageInformation.AddToExperimentEnabled
        {
            get
            {
                // When true, nothing is read here. The lambda reads this same explicit property
                // again, so whatever Call runs passes through this accessor once more, including
                // the flag and validity checks.
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<bool>(() => ((IXaSaveMeasurementBufferStorageInformation)this).AddToExperimentEnabled);
                    // The bool produced by the wrapped read is returned to the caller unchanged.
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    // The using block disposes the AutomationFlag on every exit path, including
                    // the return and the COMException thrown below.
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        // IsValid is only a null test on Owner, which turns false once the owner
                        // raises Disposing.
                        if (IsValid)
                        {
                            // The cast selects the IXaStorageInformationBaseInternal
                            // implementation of this object, instead of calling this explicit
                            // property again and recursing.
                            return ((IXaStorageInformationBaseInternal)this).AddToExperimentEnabled;
                        }
                        else
                        {
                            // Reached once Owner has been cleared; COM callers get a COMException
                            // carrying this fixed message.
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            // Mirrors the getter: the same dispatch decision, flag scope and validity check come
            // before the new value is stored.
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // STACallWrapperVoid receives the value as the lambda parameter newValue, and
                    // Call supplies it as its second argument. For example, setting true where
                    // InvokeRequired holds builds this wrapper, Call passes true, and the lambda
                    // assigns true back through this same setter.
                    var callWrapper = new STACallWrapperVoid<bool>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).AddToExperimentEnabled = newValue);
                    // A set returns nothing, so Call is used only for its effect here.
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        // Checked before assigning, so a write to an invalidated object stores
                        // nothing and throws instead.
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AddToExperimentEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This class adds nothing to AutomaticExportRecordingEnabled beyond the shared dispatch
        /// and validity handling; the value lives behind the internal view.
        /// </summary>
        bool IXaSaveMeasurementBufferStorageInformation.AutomaticExportRecordingEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<bool>(() => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticExportRecordingEnabled);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            // No copy is cached in this class, so each read reflects whatever the
                            // internal view returns at that moment.
                            return ((IXaStorageInformationBaseInternal)this).AutomaticExportRecordingEnabled;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The lambda targets the explicit interface member, not the internal one, so
                    // the deferred write goes back through this setter and meets the IsValid check
                    // when it actually runs, even if the owner was disposed in between.
                    var callWrapper = new STACallWrapperVoid<bool>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticExportRecordingEnabled = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticExportRecordingEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// One of three automatic-naming settings, with AutomaticNamingMinimumDigits and
        /// AutomaticNamingStartIndex. Each is forwarded on its own, so this class keeps no
        /// consistency between them.
        /// </summary>
        bool IXaSaveMeasurementBufferStorageInformation.AutomaticNamingEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<bool>(() => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticNamingEnabled);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).AutomaticNamingEnabled;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapperVoid<bool>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticNamingEnabled = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticNamingEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// No range check is made on the integer here. Any value, including zero or a negative
        /// number, is passed to the internal view as given, so any rejection must come from there.
        /// </summary>
        int IXaSaveMeasurementBufferStorageInformation.AutomaticNamingMinimumDigits
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<int>(() => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticNamingMinimumDigits);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).AutomaticNamingMinimumDigits;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // For example, setting 4 where InvokeRequired is true passes 4 through Call as
                    // newValue, and the nested call stores 4 after its own validity check.
                    var callWrapper = new STACallWrapperVoid<int>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticNamingMinimumDigits = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticNamingMinimumDigits = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read and written as a plain int through the internal view; as with the digit count, no
        /// bounds are enforced here.
        /// </summary>
        int IXaSaveMeasurementBufferStorageInformation.AutomaticNamingStartIndex
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<int>(() => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticNamingStartIndex);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).AutomaticNamingStartIndex;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapperVoid<int>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticNamingStartIndex = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticNamingStartIndex = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A boolean switch forwarded unchanged. Toggling it after the owner is disposed raises the
        /// invalid-object error rather than being silently ignored.
        /// </summary>
        bool IXaSaveMeasurementBufferStorageInformation.AutomaticSaveDialogEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<bool>(() => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticSaveDialogEnabled);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).AutomaticSaveDialogEnabled;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapperVoid<bool>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).AutomaticSaveDialogEnabled = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).AutomaticSaveDialogEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The string is forwarded without trimming or null checks, so a null or empty name reaches
        /// the internal view unchanged.
        /// </summary>
        string IXaSaveMeasurementBufferStorageInformation.BaseFileName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<string>(() => ((IXaSaveMeasurementBufferStorageInformation)this).BaseFileName);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).BaseFileName;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The string wrapper carries the value, possibly null, into Call, and the
                    // lambda forwards it without substitution.
                    var callWrapper = new STACallWrapperVoid<string>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).BaseFileName = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).BaseFileName = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Free text forwarded unchanged, through the same checks as BaseFileName.
        /// </summary>
        string IXaSaveMeasurementBufferStorageInformation.Description
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<string>(() => ((IXaSaveMeasurementBufferStorageInformation)this).Description);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).Description;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapperVoid<string>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).Description = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).Description = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The path is passed through as a plain string; this class does no path validation or
        /// normalisation.
        /// </summary>
        string IXaSaveMeasurementBufferStorageInformation.ExportFullPath
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<string>(() => ((IXaSaveMeasurementBufferStorageInformation)this).ExportFullPath);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).ExportFullPath;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapperVoid<string>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).ExportFullPath = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).ExportFullPath = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Read-only through automation, since this interface member has only a getter. It forwards
        /// through IXaStorageInformationBaseInternal like the other members, whereas the public
        /// override further down queries the recorder service.
        /// </summary>
        string IXaSaveMeasurementBufferStorageInformation.LastCreatedFile
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<string>(() => ((IXaSaveMeasurementBufferStorageInformation)this).LastCreatedFile);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).LastCreatedFile;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The only explicit member that forwards to
        /// IXaSaveMeasurementBufferStorageInformationInternal instead of the base internal view.
        /// </summary>
        bool IXaSaveMeasurementBufferStorageInformation.MeasurementTimestampsEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<bool>(() => ((IXaSaveMeasurementBufferStorageInformation)this).MeasurementTimestampsEnabled);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            // The getter and setter both route through the save-buffer internal
                            // interface, keeping reads and writes on the same implementation.
                            return ((IXaSaveMeasurementBufferStorageInformationInternal)this).MeasurementTimestampsEnabled;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapperVoid<bool>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).MeasurementTimestampsEnabled = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaSaveMeasurementBufferStorageInformationInternal)this).MeasurementTimestampsEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same base internal forwarding as AddToExperimentEnabled; only the target member
        /// differs.
        /// </summary>
        bool IXaSaveMeasurementBufferStorageInformation.OpenInMeasurementDataPoolEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapper<bool>(() => ((IXaSaveMeasurementBufferStorageInformation)this).OpenInMeasurementDataPoolEnabled);
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaStorageInformationBaseInternal)this).OpenInMeasurementDataPoolEnabled;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    var callWrapper = new STACallWrapperVoid<bool>(newValue => ((IXaSaveMeasurementBufferStorageInformation)this).OpenInMeasurementDataPoolEnabled = newValue);
                    m_STAInvoker.Call(callWrapper, value);
                }
                else
                {
                    using (new torneTec.Common.Automation.AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            ((IXaStorageInformationBaseInternal)this).OpenInMeasurementDataPoolEnabled = value;
                        }
                        else
                        {
                            throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does not consult Owner or IsValid. It reaches the recorder service through the
        /// MeasurementSignalList singleton, so it never throws the invalid-object COMException,
        /// even after the owner is disposed.
        /// </summary>
        public override string LastCreatedFile
        {
            get
            {
                var lastRecordedFiles = MeasurementSignalList.Instance.Acquisition.BufferRecorder.RecorderService.LastRecordedFiles;
                // With no recorded files it returns String.Empty rather than null. Otherwise only
                // the first entry is used: for a list of two paths, the result is the path at
                // index 0.
                if (lastRecordedFiles.Length == 0)
                {
                    return System.String.Empty;
                }
                return lastRecordedFiles[0];
            }
        }

        /// <summary>
        /// Reads and writes Owner directly, without the IsValid guard or dispatch handling that the
        /// explicit members wrap around their calls.
        /// </summary>
        public bool MeasurementTimestampsEnabled 
        { 
            get { return Owner.MeasurementTimestampsEnabled; }
            set { Owner.MeasurementTimestampsEnabled = value; }
        }

        /// <summary>
        /// Validity depends on Owner alone; nothing else in this class invalidates the object.
        /// </summary>
        private bool IsValid
        {
            get
            {
                return Owner != null;
            }
        }

        /// <summary>
        /// The is test precedes the cast, so owners that do not raise Disposing are still accepted.
        /// Such owners are never cleared, and IsValid stays true for them.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            if (Owner != null && (Owner is IDisposingProvider))
            {
                ((IDisposingProvider)Owner).Disposing += new EventHandler(Owner_Disposing);
            }
        }

        /// <summary>
        /// Unsubscribes before clearing Owner, because the cast needs the still-set Owner. A new
        /// delegate over the same method and target compares equal, so this removes the handler
        /// added in EstablishDisposingHandling.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);
            // From here on IsValid is false, and every explicit member throws a COMException
            // instead of forwarding.
            Owner = null;
        }

        /// <summary>
        /// Private to this class: the constructor sets it and Owner_Disposing resets it to null.
        /// </summary>
        private torneTec.Common.MeasurementConfiguration.IRecorderStorageInformationExtended Owner { get; set; }

        /// <summary>
        /// Hands the wrapped owner to code that asks for the internal object. It returns null after
        /// disposal, because it reads the same cleared property.
        /// </summary>
        object torneTec.Common.Automation.Implementation.IInternalObjectProvider.InternalObject
        {
            get { return Owner; }
        }
    }
}
