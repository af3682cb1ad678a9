using torneTec.Common.MessageHandler;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Messages;
using torneTec.MeasurementConfiguration.Properties;
using torneTec.ToolAutomation.ControlDeskNG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Automation wrapper for a signal collection.
    /// </summary>
    public partial class SignalsAutomation : IXaMeasurementSignalsInternal
    {
        #region IXaMeasurementSignalsInternal Members

        #region IXaMeasurementSignals Members

        /// <summary>
        /// Gets the number of signals in the signal list.
        /// </summary>
        public int Count
        {
            // Counts the shared measurement signal list, not anything held by Owner. The list is
            // enumerated again on every call, and only entries that are ISignalInternal are
            // counted.
            get { return AllSignals.Count(); }
        }

        /// <summary>
        /// Adds the source variable with the given identifier to the signal list.
        /// </summary>
        public IXaMeasurementSignal Add(object SignalDefinition)
        {
            // throw exception when measurement is running, data collection mode
            MeasurementSignalList.Instance.ThrowExceptionWhileMeasuring();

            // ArgumentException for an unknown path or an unsupported argument type comes from
            // AddSignalDefinition.
            return AddSignalDefinition(SignalDefinition);
        }

        /// <summary>
        /// Adds multiple signals the signal list.
        /// </summary>
        public int AddMultiple(object SignalDefinitions, bool ExceptionOnWarning)
        {
            // throw exception when measurement is running, data collection mode
            MeasurementSignalList.Instance.ThrowExceptionWhileMeasuring();

            // can not handle string
            if (SignalDefinitions is string)
                throw new ArgumentException();

            // Items are added one at a time. A failed item is recorded and the loop goes on, so
            // valid items before and after it stay added.
            int addedCount = 0;
            var invalidConnections = new List<string>();

            // cast to IEnumerable
            if (SignalDefinitions is IEnumerable variablesIDs)
            {
                // A string is rejected above because it is itself IEnumerable and would be
                // iterated one character at a time.
                foreach (var variableID in variablesIDs)
                {
                    try
                    {
                        AddSignalDefinition(variableID);
                        addedCount++;
                    }
                    catch (ArgumentException)
                    {
                        // The failed item is reported by its own text, or by the SPPath of an
                        // identifier. An item of any other type ends the whole call with
                        // ArgumentException, and the items added before it stay in the list.
                        string invalidConnection = variableID as string;
                        if (invalidConnection == null)
                        {
                            IXaVariableIdentifier identifier = variableID as IXaVariableIdentifier;
                            if (identifier == null)
                                throw new ArgumentException();
                            invalidConnection = identifier.SPPath;
                        }
                        invalidConnections.Add(invalidConnection);
                    }
                }
            }

            // throw exception when any faundamental error occurs, also throw exception when no selection is possible !!
            else
                throw new ArgumentException();

            // Example: five entries of which two are unknown give one message listing the two
            // paths on separate lines and a return value of 3. The message is always displayed,
            // and ExceptionOnWarning additionally turns it into a COMException.
            if (invalidConnections.Any())
            {
                string invalidSignals = string.Join("\n", invalidConnections);

                IMessage subMessage = MessageHandlerAccess.MessageHandler.SubmitMessage(new FailedToAddSignals(invalidSignals), null, null);
                MessageHandlerAccess.MessageHandler.DisplayMessages(subMessage, null, Resources.stringDisplayModuleName);


                if (ExceptionOnWarning)
                    throw new System.Runtime.InteropServices.COMException(subMessage.GetMessageText());
            }

            return addedCount;
        }

        /// <summary>
        /// Checks if the signal exists in the signal list.
        /// </summary>
        public bool Contains(object SignalDefinition)
        {
            // string parameter
            if (SignalDefinition is string connection)
                return FindSignal(connection) != null;

            // object variable identifier parameter
            else if (SignalDefinition is IXaVariableIdentifier declaration)
                return Contains(declaration.SPPath);

            // else throw exception
            else
                throw new ArgumentException();
        }

        /// <summary>
        /// Gets the enumerator for the signal list.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            // The signals are copied to an array first, so later changes to the list do not affect
            // an enumeration in progress. Each element is wrapped in a new SignalAutomation by the
            // given converter.
            return new AutomationEnumerator(AllSignals.ToArray(), obj => new SignalAutomation((ISignalInternal)obj));
        }

        /// <summary>
        /// Gets access to the signal specified by the Index argument.
        /// </summary>
        public IXaMeasurementSignal Item(object signalDef)
        {
            // Is a string parameter, signal name
            if (signalDef is string connection)
            {
                // An unknown name throws ArgumentOutOfRangeException instead of returning null.
                ISignalInternal signal = FindSignal(connection);
                // throw exception when no signals are found
                if (signal == null)
                    throw new ArgumentOutOfRangeException();
                return new SignalAutomation(signal);
            }
            // Is a object variable identifier parameter
            else if (signalDef is IXaVariableIdentifier varId)
            {
                return Item(varId.SPPath);
            }
            else // argument is an integer, search relative index instead
            {
                // Any other argument is taken as a zero-based position via Convert.ToInt32. A
                // position outside the list throws ArgumentOutOfRangeException, and a null
                // argument converts to 0.
                return new SignalAutomation(AllSignals.ElementAt(Convert.ToInt32(signalDef)));
            }
        }

        /// <summary>
        /// Removes all signals from the signal list.
        /// </summary>
        public void RemoveAll()
        {
            // Acts on the shared signal list singleton; Owner is not consulted.
            MeasurementSignalList.Instance.RemoveAllSignals();
        }

        /// <summary>
        /// Checks the bandwidth of the signals (not checked in this version, as for a single signal).
        /// </summary>
        public BandwidthCheckState CheckBandwidth()
        {
            // Always returns the zero value of BandwidthCheckState, so callers get no actual check
            // result.
            return default(BandwidthCheckState);
        }

        #endregion
        #endregion

    }
}
