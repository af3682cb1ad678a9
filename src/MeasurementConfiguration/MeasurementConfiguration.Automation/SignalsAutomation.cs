/*
 * Exposes the shared measurement signal list to COM clients through explicit IXaMeasurementSignals
 * members. Each member follows the same path: when the STAInvoker reports that a thread switch is
 * needed, it re-enters itself through the invoker. Otherwise it opens an AutomationFlag scope,
 * checks that the owning acquisition is still set and forwards to the
 * IXaMeasurementSignalsInternal implementation. The signals themselves are read from
 * MeasurementSignalList.Instance, not from the owner; the owner only decides validity. The owner's
 * Disposing event clears it, after which every member throws a COMException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using CdS = torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Manager;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.Common.Types.Utilities;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Automation wrapper for a signal collection.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementSignals))]
    public partial class SignalsAutomation : IXaMeasurementSignals, IInternalObjectProvider
                                          , IXaMeasurementSignalsInternal
    {
        /// <summary>
        /// STAInvoker to handle function calls which needs to be moved to the right thread
        /// &amp; move back the returned value back to the desired thread.
        /// </summary>
        STAInvoker m_STAInvoker = new STAInvoker();

        #region IXaMeasurementSignals Members

        /// <summary>
        /// Gets the number of signals in the signal list.
        /// </summary>
        int IXaMeasurementSignals.Count
        {
            // The getter calls itself back through the invoker and returns the marshalled result,
            // so the validity check and forwarding below run only on the path where no switch is
            // required.
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> action = delegate()
                    {
                        return ((IXaMeasurementSignals)this).Count;
                    };
                    return m_STAInvoker.Call(action);
                }
                // The using block disposes the flag on every exit, including when the COMException
                // below is thrown.
                using (new AutomationFlag(true))
                {
                    // Casting to the internal interface selects the partial class's
                    // implementation; that implementation enumerates the whole filtered sequence
                    // to count it.
                    if (IsValid == true)
                        return ((IXaMeasurementSignalsInternal)this).Count;
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Adds the source variable with the given identifier to the signal list.
        /// </summary>
        IXaMeasurementSignal IXaMeasurementSignals.Add(object SignalDefinition)
        {
            // The definition is handed to the invoker as the delegate's parameter p1, and the
            // delegate re-enters this same explicit member with it.
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaMeasurementSignal, object> action = delegate(object p1)
                {
                    return ((IXaMeasurementSignals)this).Add(p1);
                };
                return m_STAInvoker.Call(action, SignalDefinition);
            }
            using (new AutomationFlag(true))
            {
                // The internal Add first throws while a measurement is collecting data, then
                // throws ArgumentException for anything that is not a known signal path string or
                // variable identifier; both exceptions propagate to the COM caller.
                if (IsValid == true)
                    return ((IXaMeasurementSignalsInternal)this).Add(SignalDefinition);
                else
                    throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Adds multiple signals the signal list.
        /// </summary>
        int IXaMeasurementSignals.AddMultiple(object SignalDefinitions, bool ExceptionOnWarning)
        {
            // Both arguments travel through the invoker as p1 and p2, so the exception-on-warning
            // choice is kept across the thread switch.
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<int, object, bool> action = delegate(object p1, bool p2)
                {
                    return ((IXaMeasurementSignals)this).AddMultiple(p1, p2);
                };
                return m_STAInvoker.Call(action, SignalDefinitions, ExceptionOnWarning);
            }
            using (new AutomationFlag(true))
            {
                // Returns how many definitions were added. Definitions that fail are listed in a
                // single message; when ExceptionOnWarning is true, that message is also raised as
                // a COMException after the valid ones have already been added.
                if (IsValid == true)
                    return ((IXaMeasurementSignalsInternal)this).AddMultiple(SignalDefinitions, ExceptionOnWarning);
                else
                    throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Checks if the current data bandwidth is sufficient for all signals contained in the signal list.
        /// </summary>
        BandwidthCheckState IXaMeasurementSignals.CheckBandwidth()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<BandwidthCheckState> action = delegate()
                {
                    return ((IXaMeasurementSignals)this).CheckBandwidth();
                };
                return m_STAInvoker.Call(action);
            }
            using (new AutomationFlag(true))
            {
                // The internal implementation returns default(BandwidthCheckState) without
                // inspecting any signal.
                if (IsValid == true)
                    return ((IXaMeasurementSignalsInternal)this).CheckBandwidth();
                else
                    throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Checks if the signal exists in the signal list.
        /// </summary>
        bool IXaMeasurementSignals.Contains(object SignalDefinition)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, object> action = delegate(object p1)
                {
                    return ((IXaMeasurementSignals)this).Contains(p1);
                };
                return m_STAInvoker.Call(action, SignalDefinition);
            }
            using (new AutomationFlag(true))
            {
                // A string is looked up directly and an identifier through its SPPath; any other
                // argument type raises ArgumentException.
                if (IsValid == true)
                    return ((IXaMeasurementSignalsInternal)this).Contains(SignalDefinition);
                else
                    throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Gets the enumerator for the signal list.
        /// </summary>
        IEnumerator IXaMeasurementSignals.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> action = delegate()
                {
                    return ((IXaMeasurementSignals)this).GetEnumerator();
                };
                // The internal enumerator is built over an array copied from the signal list at
                // call time, and each element is wrapped in a new SignalAutomation as it is read.
                return m_STAInvoker.Call<IEnumerator>(action);
            }
            using (new AutomationFlag(true))
            {
                if (IsValid == true)
                    return ((IXaMeasurementSignalsInternal)this).GetEnumerator();
                else
                    throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Gets access to the signal specified by the Index argument.
        /// </summary>
        IXaMeasurementSignal IXaMeasurementSignals.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaMeasurementSignal, object> action = delegate(object p1)
                {
                    return ((IXaMeasurementSignals)this).Item(p1);
                };
                return m_STAInvoker.Call(action, Index);
            }
            using (new AutomationFlag(true))
            {
                // A string or identifier must resolve to a signal, or ArgumentOutOfRangeException
                // is thrown. Any other value goes through Convert.ToInt32 and is used as a
                // zero-based position in the list. For example, 2.0 becomes 2 and selects the
                // third signal, while a position past the end makes ElementAt throw.
                if (IsValid == true)
                    return ((IXaMeasurementSignalsInternal)this).Item(Index);
                else
                    throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Removes all signals from the signal list.
        /// </summary>
        void IXaMeasurementSignals.RemoveAll()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid action = delegate()
                {
                    ((IXaMeasurementSignals)this).RemoveAll();
                };
                m_STAInvoker.Call(action);
                // Returning here keeps the local path below from running a second time after the
                // marshalled call.
                return;
            }
            using (new AutomationFlag(true))
            {
                if (IsValid == true)
                    ((IXaMeasurementSignalsInternal)this).RemoveAll();
                else
                    throw new COMException("Object is invalid.");
            }
        }

        #endregion

        #region internal methods
        #region Internal properties
        /// <summary>
        /// Validity of the automation object considering also the owner validity.
        /// </summary>
        bool IsValid
        {
            get
            {
                // Validity depends only on whether an owner is still referenced; Owner_Disposing
                // sets it to null.
                return ((Owner != null) ? true : false);
            }
        }
        #endregion

        #region internal methods
        void EstablishDisposingHandling()
        {
            // The subscription is made only when the owner implements IDisposingProvider;
            // otherwise Owner is never cleared and the wrapper stays valid. The type test is
            // already false for null.
            if ((Owner != null) && (Owner is IDisposingProvider))
                ((IDisposingProvider)Owner).Disposing += new EventHandler(Owner_Disposing);
        }

        /// <summary>
        /// Removal with a fresh delegate works because delegates compare equal by target and
        /// method. Clearing Owner afterwards makes IsValid false for all later calls.
        /// </summary>
        void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= new EventHandler(Owner_Disposing);
            Owner = null;
        }
        #endregion
        #endregion

        #region IInternalObjectProvider Members
        /// <summary>
        /// Provides the owner instance of the automation wrapper object.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get
            {
                // Returns null once the owner has been disposed.
                return Owner;
            }
        }
        /// <summary>
        /// Gets the acquisition owner of the signal collection.
        /// </summary>
        IAcquisition Owner
        {
            get;
            set;
        }
        #endregion

        #region internal

        /// <summary>
        /// List of all signals in the owner.
        /// </summary>
        private IEnumerable<ISignalInternal> AllSignals
        {
            get
            {
                // Re-queried from the shared singleton on every access, so each member sees the
                // current list. Entries that do not implement ISignalInternal are skipped.
                return MeasurementSignalList.Instance.GetAllSignals().OfType<ISignalInternal>();
            }
        }


        /// <summary>
        /// Owner must be assigned before EstablishDisposingHandling, because that method reads
        /// Owner to decide whether to subscribe.
        /// </summary>
        internal SignalsAutomation(IAcquisition acquisition)
        {
            // store the owner
            Owner = acquisition;
            EstablishDisposingHandling();
        }

        ISignalInternal FindSignal(string connection)
        {
            // The connection string is turned into a SignalIdentifier by the variables management
            // service's identifier serializer.
            CdS.SignalIdentifier signalIdentifier = ServiceAccess.GetService<ControlDesk.VariablesManagementInterfaces.IVariablesManagement>().IdentifierSerializer.Deserialize(connection);
            // Returns null when no signal matches or when the match is not an ISignalInternal,
            // which Contains reports as false and Item as ArgumentOutOfRangeException.
            return MeasurementSignalList.Instance.FindSignal(signalIdentifier) as ISignalInternal;
        }

        /// <summary>
        /// Resolves a string through GetSignal rather than FindSignal and wraps the result. A
        /// variable identifier is handled by recursing with its SPPath. If SPPath is null, the
        /// recursive call matches neither branch and throws ArgumentException. AddMultiple catches
        /// that exception type to record the failing definition.
        /// </summary>
        IXaMeasurementSignal AddSignalDefinition(object signalDefinition)
        {
            IXaMeasurementSignal newSignal;
            string sPPath = signalDefinition as string;
            if (sPPath != null)
            {
                CdS.SignalIdentifier signalIdentifier = ServiceAccess.GetService<ControlDesk.VariablesManagementInterfaces.IVariablesManagement>().IdentifierSerializer.Deserialize(sPPath);
                ISignalInternal signal = MeasurementSignalList.Instance.GetSignal(signalIdentifier) as ISignalInternal;
                // A null or non-ISignalInternal result from GetSignal is reported as
                // ArgumentException.
                if (signal != null)
                    newSignal = new SignalAutomation(signal);
                else
                    throw new ArgumentException();
            }
            else
            {
                IXaVariableIdentifier varIdentifier = signalDefinition as IXaVariableIdentifier;
                if (varIdentifier != null)
                {
                    newSignal = AddSignalDefinition(varIdentifier.SPPath);
                }
                else
                {
                    throw new ArgumentException();
                }
            }
            return newSignal;
        }
        #endregion
    }
}
