/*
 * Exposes the signal list of one DataLogger to COM automation clients as IXaDataLoggerSignals.
 * Each public member marshals through m_STAInvoker when required, checks that Owner is still set
 * and forwards to the IXaDataLoggerSignalsInternal implementation. That implementation treats all
 * signals of all the logger's origins as one flat sequence, and wraps each signal it returns in a
 * new DataLoggerSignalAutomation. A signal can be named by a serialized identifier string, by an
 * IXaVariableIdentifier (reduced to its SPPath string) or, for Item only, by a zero-based index.
 * Add and RemoveAll refuse to work while the logger is active.
 */
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using static torneTec.Common.Automation.STAInvoker;
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Manager.DataLogging;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Types.Utilities;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaDataLoggerSignals))]
    public class DataLoggerSignalsAutomation : IXaDataLoggerSignals, IInternalObjectProvider, IXaDataLoggerSignalsInternal
    {
        #region fields
        private STAInvoker m_STAInvoker = new STAInvoker();
        #endregion

        /// <summary>
        /// The logger is cast straight to IDisposingProvider when subscribing, so DataLogger must
        /// implement it for construction to succeed.
        /// </summary>
        internal DataLoggerSignalsAutomation(DataLogger owner)
        {
            Owner = owner;
            EstablishDisposingHandling();
        }

        #region IXaDataLoggerSignals
        int IXaDataLoggerSignals.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STACallWrapper<int> del = () => ((IXaDataLoggerSignals)this).Count;
                    return m_STAInvoker.Call(del);
                }
                else
                {
                    using (AutomationFlag flag = new AutomationFlag(true))
                    {
                        if (IsValid)
                        {
                            return ((IXaDataLoggerSignalsInternal)this).Count;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        IXaDataLoggerSignal IXaDataLoggerSignals.Add(object SignalDefinition)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // SignalDefinition is passed to the invoker as the lambda's argument, and the
                // lambda re-enters this same Add method.
                STACallWrapper<IXaDataLoggerSignal, object> del = definition => ((IXaDataLoggerSignals)this).Add(definition);
                return m_STAInvoker.Call(del, SignalDefinition);
            }
            else
            {
                using (AutomationFlag flag = new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The internal Add returns a DataLoggerSignalAutomation, which implements
                        // both interfaces, so this cast succeeds.
                        return (IXaDataLoggerSignal)((IXaDataLoggerSignalsInternal)this).Add(SignalDefinition);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        bool IXaDataLoggerSignals.Contains(object SignalDefinition)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<bool, object> del = definition => ((IXaDataLoggerSignals)this).Contains(definition);
                return m_STAInvoker.Call(del, SignalDefinition);
            }
            else
            {
                using (AutomationFlag flag = new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return ((IXaDataLoggerSignalsInternal)this).Contains(SignalDefinition);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        IEnumerator IXaDataLoggerSignals.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<IEnumerator> del = () => ((IXaDataLoggerSignals)this).GetEnumerator();
                return m_STAInvoker.Call(del);
            }
            else
            {
                using (AutomationFlag flag = new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // The enumerator is built on the invoker's side and then returned to the
                        // caller.
                        return ((IXaDataLoggerSignalsInternal)this).GetEnumerator();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        IXaDataLoggerSignal IXaDataLoggerSignals.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<IXaDataLoggerSignal, object> del = index => ((IXaDataLoggerSignals)this).Item(index);
                return m_STAInvoker.Call(del, Index);
            }
            else
            {
                using (AutomationFlag flag = new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        // Lookup failures from the internal Item, such as an unknown name or an
                        // index out of range, reach the caller as the exceptions thrown there.
                        return (IXaDataLoggerSignal)((IXaDataLoggerSignalsInternal)this).Item(Index);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        void IXaDataLoggerSignals.RemoveAll()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapperVoid del = () => ((IXaDataLoggerSignals)this).RemoveAll();
                m_STAInvoker.Call(del);
            }
            else
            {
                using (AutomationFlag flag = new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        ((IXaDataLoggerSignalsInternal)this).RemoveAll();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }
        #endregion

        #region validity
        private bool IsValid
        {
            get { return Owner != null; }
        }

        private void EstablishDisposingHandling()
        {
            if (Owner != null)
            {
                if (Owner != null)
                {
                    ((IDisposingProvider)Owner).Disposing += Owner_Disposing;
                }
            }
        }

        /// <summary>
        /// Clearing Owner makes IsValid false, so every later call through this wrapper throws
        /// COMException.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= Owner_Disposing;
            Owner = null;
        }
        #endregion

        #region internal object provider
        object IInternalObjectProvider.InternalObject
        {
            get { return Owner; }
        }
        #endregion

        #region Owner
        private DataLogger Owner { get; set; }
        #endregion

        #region IXaDataLoggerSignals Internal implementation
        /// <summary>
        /// Lets the string and identifier overloads call the internal members again without going
        /// back through the STA and validity checks of the public interface.
        /// </summary>
        private IXaDataLoggerSignalsInternal Interface
        {
            get { return this; }
        }

        #region signal lists helpers
        /// <summary>
        /// Gets all signals.
        /// </summary>
        private IEnumerable<ISignalInternal> Signals
        {
            // Re-queried on each use: the signals of the first origin come first, then those of
            // the next, and anything that is not an ISignalInternal is left out.
            get { return Owner.Origins.SelectMany(orig => orig.Signals).OfType<ISignalInternal>(); }
        }
        #endregion

        int IXaDataLoggerSignalsInternal.Count
        {
            // Walks the whole flattened sequence on each call, since the origins hold the signals
            // and no total is kept.
            get { return Signals.Count(); }
        }

        IEnumerator IXaDataLoggerSignalsInternal.GetEnumerator()
        {
            // Takes an array snapshot, so the enumeration keeps a fixed length even if signals are
            // added or removed while it runs; each element is wrapped by the given factory.
            return new AutomationEnumerator(Signals.ToArray(), obj => new DataLoggerSignalAutomation((ISignalInternal)obj));
        }

        IXaDataLoggerSignalInternal IXaDataLoggerSignalsInternal.Add(object signalDefinition)
        {
            // Checked before the definition is parsed, so an active logger refuses even a
            // malformed definition with its own error.
            DataLoggerAutomation.ThrowExceptionWhenActive(Owner);

            string definition = signalDefinition as string;
            if (definition != null)
            {
                var o = ServiceAccess.GetService<IVariablesManagement>().IdentifierSerializer;
                string mpPath = o.ExtractExperimentPlatform(definition);
                string rasterName = o.ExtractRaster(definition);
                // The serializer splits the string into platform path, raster and unique variable
                // name; each part can be missing.
                string variableName = o.ExtractUniqueName(definition);

                // The raster name may be null here; only the platform path and variable name are
                // required.
                if ((mpPath != null) && (variableName != null))
                {
                    // Both values are passed by reference and may be rewritten into the form that
                    // AddSignal expects.
                    MeasurementSignalList.Instance.TranslateFromMpPath(ref mpPath, ref variableName, true);
                    var added = Owner.AddSignal(mpPath, rasterName, variableName);
                    // A null result from AddSignal falls through to the ArgumentException at the
                    // end, the same as an unparsable definition.
                    if (added != null)
                    {
                        return new DataLoggerSignalAutomation(added);
                    }
                }
            }
            else
            {
                var variableId = signalDefinition as IXaVariableIdentifier;
                if (variableId != null)
                {
                    // Reduces the identifier to its SPPath string and runs the string path; the
                    // active check then runs a second time.
                    return Interface.Add(variableId.SPPath);
                }
            }

            // Reached for null, for any other argument type and for strings that did not lead to
            // an added signal.
            throw new ArgumentException();
        }

        IXaDataLoggerSignalInternal IXaDataLoggerSignalsInternal.Item(object signal)
        {
            ISignalInternal foundSignal;

            string lookup = signal as string;
            if (lookup != null)
            {
                // FindSignal throws ArgumentException for a string that can't be deserialized, and
                // returns null for a valid string that matches no signal.
                foundSignal = FindSignal(lookup);
                if (foundSignal == null)
                {
                    throw new ArgumentOutOfRangeException();
                }

                return new DataLoggerSignalAutomation(foundSignal);
            }
            else
            {
                var variableId = signal as IXaVariableIdentifier;
                if (variableId != null)
                {
                    return Interface.Item(variableId.SPPath);
                }
                else
                {
                    // Anything else is taken as a zero-based index over the flattened signals;
                    // Convert.ToInt32 turns null into 0 and rounds 1.5 to 2, and ElementAt throws
                    // for an index past the end. With origins holding 2 and 3 signals, index 2
                    // gives the first signal of the second origin.
                    return new DataLoggerSignalAutomation(Signals.ElementAt(Convert.ToInt32(signal)));
                }
            }
        }

        bool IXaDataLoggerSignalsInternal.Contains(object signalDefinition)
        {
            string lookup = signalDefinition as string;
            if (lookup != null)
            {
                // An unparsable string makes FindSignal throw, so Contains answers false only for
                // well-formed strings that match no signal.
                return FindSignal(lookup) != null;
            }
            else
            {
                var variableId = signalDefinition as IXaVariableIdentifier;
                if (variableId != null)
                {
                    return Interface.Contains(variableId.SPPath);
                }
            }

            // Unlike Item, Contains accepts no index, so null and any other type end here.
            throw new ArgumentException();
        }

        void IXaDataLoggerSignalsInternal.RemoveAll()
        {
            // Like Add, clearing every signal is only allowed while the logger is inactive.
            DataLoggerAutomation.ThrowExceptionWhenActive(Owner);

            Owner.RemoveAllSignals();
        }

        private ISignalInternal FindSignal(string connection)
        {
            var vms = ServiceAccess.GetService<IVariablesManagement>();
            var item = vms.IdentifierSerializer.Deserialize(connection);

            // Deserialize reports failure by returning SignalIdentifier.Invalid, so the result is
            // compared against that value.
            if (item == SignalIdentifier.Invalid)
            {
                throw new ArgumentException();
            }

            // A signal matches only when its platform Name, its raster name and its origin's
            // variable identifier all equal the parsed values; the first match wins and null means
            // none.
            var found = (from s in Signals
                         where (s.Origin.Platform.Name == item.VariableIdentifier.PlatformId) &&
                            (s.Raster.Name == item.RasterName) &&
                            (s.Origin.VariableIdentifier == item.VariableIdentifier)
                         select s).FirstOrDefault();

            return found;
        }
        #endregion
    }
}
