/*
 * Exposes one recorder to automation clients by wrapping an IRecorder held in Owner. Each public
 * IXaMainRecorder member follows the same path: it re-enters itself through m_STAInvoker when
 * InvokeRequired reports true. Otherwise it opens an AutomationFlag scope, rejects the call with a
 * COMException once Owner is gone, and forwards to the matching IXaMainRecorderInternal member,
 * which works on Owner and its RecorderService. Owner is cleared when the owner raises Disposing
 * or when Disconnect is called, so every wrapper fails after that. ResultReady and BufferOverflow
 * subscriptions map each sink, keyed by its target's hash code, to a recorder-service client ID
 * that both events share, and the Fire methods deliver a buffer only to the sinks registered under
 * the given client ID.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.RasterService;
using torneTec.Common.MessageHandler;
using Helpers = torneTec.MeasurementConfiguration.Helpers;
using Messages = torneTec.MeasurementConfiguration.Messages;
using torneTec.Common.Automation.Events;
using CommonDsTypes = torneTec.Common.Types;
using torneTec.Common.Automation;
using System.Collections.Generic;
using System.Linq;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.MeasurementConfiguration.Manager.Recording;
using System.ComponentModel;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using torneTec.Common.Automation.Implementation;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.Common.Visualization;
using System.Drawing;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Automation interface object class representing a single recording settings instance.
    /// </summary>
    [ComVisible(true)]
    [CommonDsTypes.Automation.Events.CLRAutomationEventInterface(typeof(IXaMainRecorderEvents))]
    [ComDefaultInterface(typeof(IXaMainRecorder))]
    [ComSourceInterfaces(typeof(torneTec.ToolAutomation.ControlDeskNG.COMEvents.IXaMainRecorderEvents))]
    public class MainRecorderAutomation : StorageInformationBaseAutomation, IXaMainRecorder, IInternalObjectProvider, IXaMainRecorderInternal, IXaMainRecorderEvents, IEventSourceInformation, IEventSourceInformationDynamic, IIconProvider
    {
        #region private fields

        /// <summary>
        /// Routes wrapper calls through its Call method whenever InvokeRequired reports true; every
        /// public wrapper below checks it first.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        /// <summary>
        /// Maps the hash code of each ResultReady subscriber's target to the recorder-service
        /// client ID assigned to it; FireResultReady uses this map to pick which handlers to run.
        /// </summary>
        private Dictionary<int, int> resultReadyClients = new Dictionary<int, int>();
        /// <summary>
        /// Same mapping for BufferOverflow subscribers; an ID is shared with resultReadyClients
        /// when the same sink key appears in both maps.
        /// </summary>
        private Dictionary<int, int> bufferOverflowClients = new Dictionary<int, int>();
        /// <summary>
        /// Lazily filled by the internal StopCondition getter so that every read returns the same
        /// wrapper object.
        /// </summary>
        private StopConditionAutomation stopCondition;

        #endregion

        #region internal constructor

        /// <summary>
        /// The base constructor dereferences owner.StorageInformation before the body runs, so
        /// owner must not be null.
        /// </summary>
        internal MainRecorderAutomation(IRecorder owner)
            : base(owner.StorageInformation)
        {
            // Owner has to be assigned before the next call, which reads it to decide whether to
            // hook the Disposing event.
            Owner = owner;
            EstablishDisposingHandling();
        }

        #endregion

        #region public properties depending on the STA invoker

        /// <summary>
        /// Maps to Owner.IsActive through the internal implementation; the getter and setter share
        /// the invoker, flag and validity pattern that all wrappers in this region use.
        /// </summary>
        bool IXaMainRecorder.Active
        {
            get
            {
                // When the invoker reports that a switch is needed, the lambda calls this same
                // member, so the check, the flag and the forwarding below all run inside
                // m_STAInvoker.Call and its result is returned.
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).Active);
                }
                // The flag lives in a using block, so its scope ends even when the validity check
                // or the owner throws.
                using (new AutomationFlag(true))
                {
                    // IsValid turns false after the owner raised Disposing or Disconnect ran;
                    // throwing here gives automation clients a COMException rather than a failure
                    // from a null Owner further down.
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).Active;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // Setters pass the captured value into the lambda, so the nested call assigns
                    // the same value on the invoker's side.
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).Active = value);
                    // Returning here keeps the body below from running a second time on the
                    // calling thread after Call already applied the value.
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).Active = value;
                }
            }
        }

        /// <summary>
        /// Read/write flag forwarded unchanged to the internal member under the shared invoker,
        /// flag and validity pattern.
        /// </summary>
        bool IXaMainRecorder.AddToExperimentEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).AddToExperimentEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).AddToExperimentEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).AddToExperimentEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).AddToExperimentEnabled = value;
                }
            }
        }

        /// <summary>
        /// Read/write flag forwarded unchanged to the internal member under the shared invoker,
        /// flag and validity pattern.
        /// </summary>
        bool IXaMainRecorder.AutomaticExportRecordingEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticExportRecordingEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).AutomaticExportRecordingEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticExportRecordingEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).AutomaticExportRecordingEnabled = value;
                }
            }
        }

        /// <summary>
        /// Read/write flag forwarded to the internal member; it follows the same dispatch and
        /// validity rules as Active.
        /// </summary>
        bool IXaMainRecorder.AutomaticNamingEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticNamingEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).AutomaticNamingEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticNamingEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).AutomaticNamingEnabled = value;
                }
            }
        }

        /// <summary>
        /// Integer setting forwarded as is; no range check happens at this layer, so any limits
        /// come from the internal side.
        /// </summary>
        int IXaMainRecorder.AutomaticNamingMinimumDigits
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticNamingMinimumDigits);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).AutomaticNamingMinimumDigits;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticNamingMinimumDigits = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).AutomaticNamingMinimumDigits = value;
                }
            }
        }

        /// <summary>
        /// Integer setting forwarded as is; this wrapper neither validates nor adjusts the value.
        /// </summary>
        int IXaMainRecorder.AutomaticNamingStartIndex
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticNamingStartIndex);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).AutomaticNamingStartIndex;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticNamingStartIndex = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).AutomaticNamingStartIndex = value;
                }
            }
        }

        /// <summary>
        /// Read/write flag forwarded to the internal member under the shared pattern.
        /// </summary>
        bool IXaMainRecorder.AutomaticSaveDialogEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticSaveDialogEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).AutomaticSaveDialogEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticSaveDialogEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).AutomaticSaveDialogEnabled = value;
                }
            }
        }

        /// <summary>
        /// Reads and writes Owner.AutomaticSignalConfigurationEnabled through the internal member
        /// of the same name.
        /// </summary>
        bool IXaMainRecorder.AutomaticSignalConfigurationEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticSignalConfigurationEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).AutomaticSignalConfigurationEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).AutomaticSignalConfigurationEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).AutomaticSignalConfigurationEnabled = value;
                }
            }
        }

        /// <summary>
        /// String forwarded unchanged, including null or empty values, since this wrapper does not
        /// inspect it.
        /// </summary>
        string IXaMainRecorder.BaseFileName
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).BaseFileName);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).BaseFileName;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).BaseFileName = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).BaseFileName = value;
                }
            }
        }

        /// <summary>
        /// Read-only; the internal getter asks the measurement data management for the owner's
        /// buffers and casts the result with as, so a result of another type arrives here as null.
        /// </summary>
        IXaDataEventBuffers IXaMainRecorder.Buffers
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).Buffers);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).Buffers;
                }
            }
        }

        /// <summary>
        /// String forwarded unchanged in both directions under the shared pattern.
        /// </summary>
        string IXaMainRecorder.Description
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).Description);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).Description;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).Description = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).Description = value;
                }
            }
        }

        /// <summary>
        /// Read-only; the value comes from the owner's IRecorderStateReceiver view.
        /// </summary>
        double IXaMainRecorder.ElapsedTime
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).ElapsedTime);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).ElapsedTime;
                }
            }
        }

        /// <summary>
        /// String forwarded unchanged; the path is not checked here.
        /// </summary>
        string IXaMainRecorder.ExportFullPath
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).ExportFullPath);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).ExportFullPath;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).ExportFullPath = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).ExportFullPath = value;
                }
            }
        }

        /// <summary>
        /// Read-only; returns the array that the owner's RecorderService reports for its last
        /// export.
        /// </summary>
        string[] IXaMainRecorder.LastExportedFiles
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).LastExportedFiles);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).LastExportedFiles;
                }
            }
        }

        /// <summary>
        /// Read-only; returns the array that the owner's RecorderService reports for its last
        /// recording.
        /// </summary>
        string[] IXaMainRecorder.LastRecordedFiles
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).LastRecordedFiles);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).LastRecordedFiles;
                }
            }
        }

        /// <summary>
        /// Reads and writes Owner.MeasurementTimestampsEnabled through the internal member.
        /// </summary>
        bool IXaMainRecorder.MeasurementTimestampsEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).MeasurementTimestampsEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).MeasurementTimestampsEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).MeasurementTimestampsEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).MeasurementTimestampsEnabled = value;
                }
            }
        }

        /// <summary>
        /// Reads and writes Owner.Name; setting it here does not raise SendNameChanged itself.
        /// </summary>
        string IXaMainRecorder.Name
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).Name);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).Name;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).Name = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).Name = value;
                }
            }
        }

        /// <summary>
        /// Read/write flag forwarded to the internal member under the shared pattern.
        /// </summary>
        bool IXaMainRecorder.OpenInMeasurementDataPoolEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).OpenInMeasurementDataPoolEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).OpenInMeasurementDataPoolEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).OpenInMeasurementDataPoolEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).OpenInMeasurementDataPoolEnabled = value;
                }
            }
        }

        /// <summary>
        /// Read-only; every read builds a new RecordingSignalsAutomation around Owner, so two reads
        /// return distinct objects.
        /// </summary>
        IXaRecordingSignals IXaMainRecorder.Signals
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).Signals);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).Signals;
                }
            }
        }

        /// <summary>
        /// Reads and writes Owner.StartAudioSignalEnabled through the internal member.
        /// </summary>
        bool IXaMainRecorder.StartAudioSignalEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).StartAudioSignalEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).StartAudioSignalEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).StartAudioSignalEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).StartAudioSignalEnabled = value;
                }
            }
        }

        /// <summary>
        /// Read-only; every read wraps Owner.StartCondition in a new StartConditionAutomation,
        /// unlike StopCondition, which is cached.
        /// </summary>
        IXaStartCondition IXaMainRecorder.StartCondition
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).StartCondition);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).StartCondition;
                }
            }
        }

        /// <summary>
        /// Read-only; the internal getter translates the owner's RecorderState into the automation
        /// RecordingState values.
        /// </summary>
        RecordingState IXaMainRecorder.State
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).State);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).State;
                }
            }
        }

        /// <summary>
        /// Reads and writes Owner.StopAudioSignalEnabled through the internal member.
        /// </summary>
        bool IXaMainRecorder.StopAudioSignalEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).StopAudioSignalEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).StopAudioSignalEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).StopAudioSignalEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).StopAudioSignalEnabled = value;
                }
            }
        }

        /// <summary>
        /// Read-only; returns the single StopConditionAutomation cached in stopCondition after the
        /// first read.
        /// </summary>
        IXaStopCondition IXaMainRecorder.StopCondition
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).StopCondition);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).StopCondition;
                }
            }
        }

        /// <summary>
        /// Reads and writes Owner.WriteToFileEnabled through the internal member.
        /// </summary>
        bool IXaMainRecorder.WriteToFileEnabled
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    return m_STAInvoker.Call(() => ((IXaMainRecorder)this).WriteToFileEnabled);
                }
                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    return ((IXaMainRecorderInternal)this).WriteToFileEnabled;
                }
            }
            set
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    m_STAInvoker.Call(() => ((IXaMainRecorder)this).WriteToFileEnabled = value);
                    return;
                }

                using (new AutomationFlag(true))
                {
                    if (!IsValid)
                        throw new COMException("Object is invalid.");

                    ((IXaMainRecorderInternal)this).WriteToFileEnabled = value;
                }
            }
        }

        #endregion

        #region methods depending on the STA invoker

        /// <summary>
        /// Hands out a new client ID from the owner's RecorderService; the same service assigns IDs
        /// to event subscribers in the ResultReady and BufferOverflow accessors.
        /// </summary>
        int IXaMainRecorder.CreateClientID()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                return m_STAInvoker.Call(() => ((IXaMainRecorder)this).CreateClientID());
            }
            using (new AutomationFlag(true))
            {
                if (!IsValid)
                    throw new COMException("Object is invalid.");

                return ((IXaMainRecorderInternal)this).CreateClientID();
            }
        }

        /// <summary>
        /// Export refuses an existing target unless OverwriteExisting is true and turns a negative
        /// export result into a Win32Exception; see the internal Export.
        /// </summary>
        void IXaMainRecorder.Export(string FullPath, bool OverwriteExisting)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(() => ((IXaMainRecorder)this).Export(FullPath, OverwriteExisting));
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!IsValid)
                    throw new COMException("Object is invalid.");

                ((IXaMainRecorderInternal)this).Export(FullPath, OverwriteExisting);
            }
        }

        /// <summary>
        /// Fails with FileNotFoundException for a missing file and with an exception carrying the
        /// recorder's message text when the import reports a problem.
        /// </summary>
        void IXaMainRecorder.ImportSignals(string FullPath)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(() => ((IXaMainRecorder)this).ImportSignals(FullPath));
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!IsValid)
                    throw new COMException("Object is invalid.");

                ((IXaMainRecorderInternal)this).ImportSignals(FullPath);
            }
        }

        /// <summary>
        /// Fires the start trigger only in the Configured state, throws InvalidOperationException
        /// when Idle, and does nothing in other states.
        /// </summary>
        void IXaMainRecorder.InvokeTrigger()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(() => ((IXaMainRecorder)this).InvokeTrigger());
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!IsValid)
                    throw new COMException("Object is invalid.");

                ((IXaMainRecorderInternal)this).InvokeTrigger();
            }
        }

        /// <summary>
        /// Returns the ID to the owner's RecorderService without touching the event subscriber
        /// maps.
        /// </summary>
        void IXaMainRecorder.ReleaseClientID(int ClientID)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(() => ((IXaMainRecorder)this).ReleaseClientID(ClientID));
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!IsValid)
                    throw new COMException("Object is invalid.");

                ((IXaMainRecorderInternal)this).ReleaseClientID(ClientID);
            }
        }

        /// <summary>
        /// Removes the recorder from the global recorder list unless it is acquiring, which throws
        /// InvalidOperationException.
        /// </summary>
        void IXaMainRecorder.Remove()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(() => ((IXaMainRecorder)this).Remove());
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!IsValid)
                    throw new COMException("Object is invalid.");

                ((IXaMainRecorderInternal)this).Remove();
            }
        }

        /// <summary>
        /// Starts only from Idle; calls in any other state return without effect.
        /// </summary>
        void IXaMainRecorder.Start(bool WithTrigger, bool OverwriteExisting)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(() => ((IXaMainRecorder)this).Start(WithTrigger, OverwriteExisting));
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!IsValid)
                    throw new COMException("Object is invalid.");

                ((IXaMainRecorderInternal)this).Start(WithTrigger, OverwriteExisting);
            }
        }

        /// <summary>
        /// Stops the recorder from any state other than Idle; an idle recorder is left alone.
        /// </summary>
        void IXaMainRecorder.Stop()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                m_STAInvoker.Call(() => ((IXaMainRecorder)this).Stop());
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!IsValid)
                    throw new COMException("Object is invalid.");

                ((IXaMainRecorderInternal)this).Stop();
            }
        }

        #endregion

        #region private properties

        /// <summary>
        /// False once Owner has been cleared by Owner_Disposing or Disconnect; every public wrapper
        /// checks it before forwarding.
        /// </summary>
        private bool IsValid
        {
            get { return Owner != null; }
        }

        #endregion

        #region handling of disposing

        /// <summary>
        /// Called once from the constructor; owners that do not implement IDisposingProvider are
        /// never cleared automatically and stay attached until Disconnect.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            // The is test is already false for a null Owner, so the null check adds nothing beyond
            // that.
            if (Owner != null && Owner is IDisposingProvider)
            {
                ((IDisposingProvider)Owner).Disposing += new EventHandler(Owner_Disposing);
            }
        }

        /// <summary>
        /// Unhooks first, while Owner still refers to the provider, and only then clears the
        /// reference; after this every public member throws "Object is invalid.".
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);
            Owner = null;
        }

        #endregion

        #region IInternalObjectProvider implementation

        /// <summary>
        /// Gives callers the wrapped recorder, or null after disposal or Disconnect.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get { return Owner; }
        }

        #endregion

        #region owner connections

        /// <summary>
        /// The wrapped recorder; null marks this automation object as invalid.
        /// </summary>
        private IRecorder Owner { get; set; }

        /// <summary>
        /// Set through IEventSourceInformationDynamic.SetCallbacks; stays null until then, which
        /// the Send methods tolerate.
        /// </summary>
        private IEventSourceCallbacks Callbacks { get; set; }

        #endregion

        #region event streams

        /// <summary>
        /// Each subscription also reserves a recorder-service client ID for the subscriber, so a
        /// sink that subscribes to both events gets a single shared ID.
        /// </summary>
        public event IXaMainRecorderEvents_ResultReady_EventHandler ResultReady
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot
            // interleave their updates to the delegate and the two maps.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // The delegate is combined before the map entry is added, so if Add below throws
                // for a duplicate key the handler stays combined without a new map entry.
                resultReady += value;

                // Subscribers are told apart by the hash code of the handler's target object, not
                // by the delegate itself.
                int eventSinkId = value.Target.GetHashCode();
                int clientId;
                // Reuses the ID the same sink already holds for BufferOverflow; for example, a
                // sink keyed 42 that got ID 9 from BufferOverflow is stored here with ID 9 as
                // well.
                if (!bufferOverflowClients.TryGetValue(eventSinkId, out clientId))
                {
                    // Only a sink not yet known to either event triggers a new ID from the
                    // service.
                    clientId = Owner.RecorderService.CreateClientID();
                }
                // Dictionary.Add throws ArgumentException if this sink key is already registered
                // for ResultReady.
                resultReadyClients.Add(eventSinkId, clientId);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                // Removal from the delegate happens even when the sink key has no map entry.
                resultReady -= value;

                int eventSinkId = value.Target.GetHashCode();
                int clientId;
                // Unknown sink keys leave the maps and the service untouched.
                if (resultReadyClients.TryGetValue(eventSinkId, out clientId))
                {
                    resultReadyClients.Remove(eventSinkId);
                    // The ID is released only when the sink no longer listens to BufferOverflow
                    // either; continuing the example, removing ResultReady keeps ID 9 while key 42
                    // is still in bufferOverflowClients.
                    if (!bufferOverflowClients.ContainsKey(eventSinkId))
                    {
                        Owner.RecorderService.ReleaseClientID(clientId);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ResultReady with the two maps swapped, so IDs stay shared no matter which event
        /// a sink subscribes to first.
        /// </summary>
        public event IXaMainRecorderEvents_BufferOverflow_EventHandler BufferOverflow
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Combined before the map entry is written, the same order as in ResultReady.
                bufferOverflow += value;

                int eventSinkId = value.Target.GetHashCode();
                int clientId;
                // Reuses the ID from a ResultReady subscription of the same sink key, otherwise
                // asks the service for a new one.
                if (!resultReadyClients.TryGetValue(eventSinkId, out clientId))
                {
                    clientId = Owner.RecorderService.CreateClientID();
                }
                // Throws ArgumentException when this sink key is already registered for
                // BufferOverflow.
                bufferOverflowClients.Add(eventSinkId, clientId);
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                // The handler is removed from the delegate whether or not its key is mapped.
                bufferOverflow -= value;

                int eventSinkId = value.Target.GetHashCode();
                int clientId;
                // Only a mapped sink leads to bookkeeping; the ID goes back to the service once
                // the key is absent from both maps, so in the example ID 9 is released here after
                // ResultReady was already removed.
                if (bufferOverflowClients.TryGetValue(eventSinkId, out clientId))
                {
                    bufferOverflowClients.Remove(eventSinkId);
                    if (!resultReadyClients.ContainsKey(eventSinkId))
                    {
                        Owner.RecorderService.ReleaseClientID(clientId);
                    }
                }
            }
        }

        /// <summary>
        /// Backing delegate for the ResultReady accessors; FireResultReady walks its invocation
        /// list.
        /// </summary>
        private IXaMainRecorderEvents_ResultReady_EventHandler resultReady;
        /// <summary>
        /// Backing delegate for the BufferOverflow accessors; FireBufferOverflow walks its
        /// invocation list.
        /// </summary>
        private IXaMainRecorderEvents_BufferOverflow_EventHandler bufferOverflow;

        #endregion

        #region public interface-based methods

        /// <summary>
        /// Detaches this object from its recorder on request; afterwards IsValid is false and all
        /// public members throw COMException.
        /// </summary>
        public void Disconnect()
        {
            // The is test also covers a null Owner, so calling Disconnect twice is harmless.
            if (Owner is IDisposingProvider)
            {
                ((IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);
            }
            Owner = null;
        }

        /// <summary>
        /// Throws a COMException whose text comes from the message handler when any file would be
        /// overwritten; an empty array returns normally, and a null array fails on the Length
        /// access.
        /// </summary>
        public void RefuseOverwriting(string[] filesToBeOverwritten)
        {
            if (filesToBeOverwritten.Length > 0)
            {
                // Builds one comma-separated list; for example, ["a.mf4", "b.mf4"] becomes "a.mf4,
                // b.mf4".
                string files = String.Join(", ", filesToBeOverwritten);
                // The message is submitted to the message handler and its text becomes the
                // COMException message.
                throw new COMException(Helpers.MessageHandlerAccess.MessageHandler.SubmitMessage(new Messages.TANotOverwriteFile(files)).GetMessageText());
            }
        }

        /// <summary>
        /// Delivers a result buffer only to subscribers registered under clientId; with sinks A on
        /// ID 5 and B on ID 6, FireResultReady(6, buffer) calls B only.
        /// </summary>
        public void FireResultReady(int clientId, IXaDataEventBuffer buffer)
        {
            if (resultReady != null)
            {
                // Each handler is checked and called on its own so that the client filter applies
                // per sink and one failing handler does not stop the rest.
                foreach (Delegate handler in resultReady.GetInvocationList())
                {
                    int callerClientId;
                    // A handler whose target key is not in resultReadyClients is skipped, as is
                    // one registered under a different ID.
                    if (resultReadyClients.TryGetValue(handler.Target.GetHashCode(), out callerClientId) && callerClientId == clientId)
                    {
                        // The catch is inside the loop, so after logging, delivery continues with
                        // the next handler.
                        try
                        {
                            (handler as IXaMainRecorderEvents_ResultReady_EventHandler)(clientId, buffer, this);
                        }
                        catch (System.Exception ex)
                        {
                            // exceptions occurring in hooked methods must not be passed
                            // to the internal call stack
                            ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger().Error(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delivers an overflow notice only to BufferOverflow subscribers registered under
        /// clientId, using the same per-handler filtering and exception logging as FireResultReady.
        /// </summary>
        public void FireBufferOverflow(int clientId, IXaDataEventBuffer buffer)
        {
            if (bufferOverflow != null)
            {
                foreach (Delegate handler in bufferOverflow.GetInvocationList())
                {
                    int callerClientId;
                    // Looks up the handler target's key in bufferOverflowClients; unmapped or
                    // differently mapped handlers are skipped.
                    if (bufferOverflowClients.TryGetValue(handler.Target.GetHashCode(), out callerClientId) && callerClientId == clientId)
                    {
                        try
                        {
                            (handler as IXaMainRecorderEvents_BufferOverflow_EventHandler)(clientId, buffer, this);
                        }
                        catch (System.Exception ex)
                        {
                            // exceptions occurring in hooked methods must not be passed
                            // to the internal call stack
                            ExceptionLogger.UnexpectedExceptionLogFactory.CreateLogger().Error(ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each Send method is a no-op until SetCallbacks has supplied a callbacks object.
        /// </summary>
        public void SendEventSourceDeleting()
        {
            Callbacks?.EventSourceDeleting();
        }

        public void SendEventSourceClosing()
        {
            Callbacks?.EventSourceClosing();
        }

        public void SendNameChanged()
        {
            Callbacks?.NameChanged();
        }

        #endregion

        #region internal interface

        /// <summary>
        /// Internal members read Owner without checking it, so they depend on the public wrappers
        /// having checked IsValid first.
        /// </summary>
        bool IXaMainRecorderInternal.AutomaticSignalConfigurationEnabled
        {
            get
            {
                return Owner.AutomaticSignalConfigurationEnabled;
            }
            set
            {
                Owner.AutomaticSignalConfigurationEnabled = value;
            }
        }

        double IXaMainRecorderInternal.ElapsedTime
        {
            // Owner must implement IRecorderStateReceiver; otherwise the as-cast yields null and
            // the property access throws.
            get { return (Owner as IRecorderStateReceiver).ElapsedTime; }
        }

        void IXaMainRecorderInternal.InvokeTrigger()
        {
            // A direct cast, so an owner without IRecorderStateReceiver throws
            // InvalidCastException here.
            IRecorderStateReceiver stateReceiver = (IRecorderStateReceiver)Owner;
            // Only the Configured state lets the trigger fire; Acquiring and any other non-Idle
            // state fall through without effect.
            if (stateReceiver.State == RecorderState.Configured)
            {
                Owner.InvokeStartTrigger();
            }
            else if (stateReceiver.State == RecorderState.Idle)
            {
                // Triggering an idle recorder is rejected because nothing has been armed to
                // receive the trigger.
                throw new System.InvalidOperationException();
            }
        }

        string[] IXaMainRecorderInternal.LastRecordedFiles
        {
            get { return Owner.RecorderService.LastRecordedFiles; }
        }

        string[] IXaMainRecorderInternal.LastExportedFiles
        {
            get
            {
                return Owner.RecorderService.LastExportedFiles;
            }
        }

        string IXaMainRecorderInternal.Name
        {
            get
            {
                return Owner.Name;
            }
            set
            {
                Owner.Name = value;
            }
        }

        void IXaMainRecorderInternal.Remove()
        {
            // Only the concrete Recorder type can be removed; any other owner type makes this
            // method a no-op.
            Manager.Recording.Recorder recorder = Owner as Manager.Recording.Recorder;
            if (recorder != null)
            {
                // A recorder that is acquiring data may not be removed.
                if (recorder.State == RecorderState.Acquiring)
                {
                    throw new System.InvalidOperationException();
                }
                else
                {
                    // Removal happens on the global MeasurementSignalList, not on this wrapper;
                    // this object keeps its Owner until Disposing or Disconnect clears it.
                    MeasurementSignalList.Instance.Recorders.Remove(recorder);
                }
            }
        }

        IXaRecordingSignals IXaMainRecorderInternal.Signals
        {
            get
            {
                // A fresh wrapper is built on every access.
                return new RecordingSignalsAutomation(Owner);
            }
        }

        IXaDataEventBuffers IXaMainRecorderInternal.Buffers
        {
            get
            {
                // The as-cast yields null when data management returns an object that is not
                // IXaDataEventBuffers.
                return MeasurementSignalList.Instance.MeasureDataManagementAccess.GetDataEventBuffersForAutomation(Owner) as IXaDataEventBuffers;
            }
        }

        bool IXaMainRecorderInternal.WriteToFileEnabled
        {
            get { return Owner.WriteToFileEnabled; }
            set { Owner.WriteToFileEnabled = value; }
        }

        bool IXaMainRecorderInternal.MeasurementTimestampsEnabled
        {
            get { return Owner.MeasurementTimestampsEnabled; }
            set { Owner.MeasurementTimestampsEnabled = value; }
        }

        /// <summary>
        /// Starting is allowed only from Idle; a null state receiver or any other state makes the
        /// call return silently.
        /// </summary>
        void IXaMainRecorderInternal.Start(bool withTrigger, bool overwriteExisting)
        {
            IRecorderStateReceiver stateReceiver = Owner as IRecorderStateReceiver;
            if ((stateReceiver != null) && (stateReceiver.State == RecorderState.Idle))
            {
                // Without permission to overwrite, RefuseOverwriting throws when the owner lists
                // any files to be overwritten, so neither start method runs.
                if (!overwriteExisting)
                {
                    RefuseOverwriting(Owner.FilesToBeOverwritten);
                }

                // withTrigger picks an armed start that waits for the trigger; otherwise recording
                // starts immediately; both receive the overwrite flag.
                if (withTrigger)
                {
                    Owner.StartTriggered(overwriteExisting);
                }
                else
                {
                    Owner.StartNow(overwriteExisting);
                }
            }
        }

        bool IXaMainRecorderInternal.StartAudioSignalEnabled
        {
            get { return Owner.StartAudioSignalEnabled; }
            set { Owner.StartAudioSignalEnabled = value; }
        }

        IXaStartCondition IXaMainRecorderInternal.StartCondition
        {
            get
            {
                return new StartConditionAutomation(Owner.StartCondition);
            }
        }

        RecordingState IXaMainRecorderInternal.State
        {
            get
            {
                // rsIdle is the fallback when Owner is not a state receiver or reports a state
                // other than the three checked below.
                RecordingState state = RecordingState.rsIdle;

                IRecorderStateReceiver stateReceiver = Owner as IRecorderStateReceiver;
                // Mapping: Idle to rsIdle, Configured to rsConfigured, Acquiring to
                // rsRecordingData.
                if ((stateReceiver != null) && (RecorderState.Idle == stateReceiver.State))
                {
                    state = RecordingState.rsIdle;
                }
                else if ((stateReceiver != null) && (RecorderState.Configured == stateReceiver.State))
                {
                    state = RecordingState.rsConfigured;
                }
                else if ((stateReceiver != null) && (RecorderState.Acquiring == stateReceiver.State))
                {
                    state = RecordingState.rsRecordingData;
                }

                return state;
            }
        }

        void IXaMainRecorderInternal.Stop()
        {
            IRecorderStateReceiver stateReceiver = Owner as IRecorderStateReceiver;
            // Any non-Idle state, Configured as well as Acquiring, leads to StopNow; an owner
            // without IRecorderStateReceiver is left alone.
            if ((stateReceiver != null) && (stateReceiver.State != RecorderState.Idle))
            {
                Owner.StopNow(true);
            }
        }

        bool IXaMainRecorderInternal.StopAudioSignalEnabled
        {
            get { return Owner.StopAudioSignalEnabled; }
            set { Owner.StopAudioSignalEnabled = value; }
        }

        IXaStopCondition IXaMainRecorderInternal.StopCondition
        {
            get
            {
                // The wrapper is created on the first read and cached, so every later read returns
                // the same object.
                return stopCondition ??= new StopConditionAutomation(Owner.StopCondition);
            }
        }

        bool IXaMainRecorderInternal.Active
        {
            // The automation name Active maps to the owner's IsActive.
            get { return Owner.IsActive; }
            set { Owner.IsActive = value; }
        }
        
        int IXaMainRecorderInternal.CreateClientID()
        {
            // The ID is not entered into either subscriber map, so clients holding it do not
            // receive events through the Fire methods unless they also subscribe.
            return Owner.RecorderService.CreateClientID();
        }

        void IXaMainRecorderInternal.ReleaseClientID(int clientId)
        {
            // Releases the ID at the service even if a subscriber map still refers to it.
            Owner.RecorderService.ReleaseClientID(clientId);
        }

        void IXaMainRecorderInternal.Export(string fullPath, bool overwriteExisting)
        {
            // A null Owner or one of another type is reported as NullReferenceException.
            Manager.Recording.Recorder recorder = Owner as Manager.Recording.Recorder;
            if (recorder == null)
            {
                throw new System.NullReferenceException();
            }

            // An existing target without permission to overwrite goes through RefuseOverwriting,
            // which throws for this one-element array, so the export is not attempted.
            if (!overwriteExisting && File.Exists(fullPath))
            {
                RefuseOverwriting(new string[] { fullPath });
                return;
            }

            // The recorder reports the outcome as an integer; only negative values count as
            // failure.
            int result = recorder.Export(fullPath);

            // The negative result is passed to Win32Exception as its error code.
            if (result < 0)
            {
                // error: the end was reached with errors
                throw new Win32Exception(result);
            }
        }

        void IXaMainRecorderInternal.ImportSignals(string fullPath)
        {
            // A null Owner or one of another type is reported as NullReferenceException, as in
            // Export.
            Manager.Recording.Recorder recorder = Owner as Manager.Recording.Recorder;
            if (recorder == null)
            {
                throw new System.NullReferenceException();
            }

            // The existence check comes before the import, so a missing file never reaches the
            // recorder.
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException();
            }

            // A non-null message means the import reported a problem; its text becomes the
            // exception message.
            IMessage message = recorder.ImportSignals(fullPath);
            if (message != null)
            {
                throw new System.Exception(message.GetMessageText());
            }
        }

        #region IEventSourceInformation & IEventSourceInformationDynamic interfaces

        IEventSourceInformations IEventSourceInformation.Children
        {
            // The recorder has no child event sources, so Children and GetSourceInfoByID both
            // return null.
            get { return null; }
        }

        IEventSourceInformation IEventSourceInformation.GetSourceInfoByID(int id)
        {
            return null;
        }

        String IEventSourceInformation.Name
        {
            // Reads Owner without a validity check, so a cleared Owner fails here.
            get { return Owner.Name; }
        }

        IEventSourceInformation IEventSourceInformation.Parent
        {
            // The parent in the event-source tree is the root automation interface of the
            // measurement data management.
            get { return MeasurementSignalList.Instance.MeasureDataManagementAccess.RootAutomationInterface as IEventSourceInformation; }
        }

        int[] IEventSourceInformation.UniqueKey
        {
            get
            {
                // The key is the root's key followed by the recorder's own key; for a root key [3]
                // and an owner Key of 7 the result is [3, 7].
                List<int> uniqueKey = new List<int>(((IEventSourceInformation)MeasurementSignalList.Instance.MeasureDataManagementAccess.RootAutomationInterface).UniqueKey);
                // Owner must implement IUniqueKey, and its Key is narrowed to int.
                uniqueKey.Add((int)(Owner as torneTec.Common.Core.IUniqueKey).Key);
                return uniqueKey.ToArray();
            }
        }

        /// <summary>
        /// Any ancestor change is reported to listeners as a name change of this source.
        /// </summary>
        void IEventSourceInformationDynamic.OnAncestorChanged()
        {
            SendNameChanged();
        }

        /// <summary>
        /// A deleting parent is passed on as the deletion of this source.
        /// </summary>
        void IEventSourceInformationDynamic.OnParentDeleting()
        {
            SendEventSourceDeleting();
        }

        /// <summary>
        /// Replaces any earlier callbacks; passing null silences the Send methods again.
        /// </summary>
        void IEventSourceInformationDynamic.SetCallbacks(IEventSourceCallbacks eventSourceCallbacks)
        {
            Callbacks = eventSourceCallbacks;
        }

        #endregion

        #region IIconProvider

        Icon IIconProvider.Icon
        {
            // Every read builds a new Icon from the recorder PNG resource's icon handle.
            get { return Icon.FromHandle(MeasurementConfiguration.Properties.Resources.PNGRecorder.GetHicon()); }
        }

        #endregion

        #endregion
    }
}
