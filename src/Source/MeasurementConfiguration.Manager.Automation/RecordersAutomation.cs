/*
 * Exposes a recorder collection to COM automation clients and forwards every call to the wrapped
 * Recorders object. Each public IXaRecorders member first asks the STAInvoker whether the caller
 * needs marshalling; if so, it binds a delegate to its own explicit implementation by name and
 * re-enters through the invoker. Otherwise it raises an AutomationFlag for the call, checks that
 * the owner still exists, and hands off to the matching IXaRecordersInternal member, which does
 * the real work. The owner reference is dropped when the owner raises Disposing, and every later
 * public call then throws a COMException.
 */
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    using torneTec.Common.Automation;
    using torneTec.Common.Automation.Implementation;
    using static torneTec.Common.Automation.STAInvoker;
    using static torneTec.MeasurementConfiguration.Helpers.MessageHandlerAccess;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
    using torneTec.MeasurementConfiguration.Manager.Recording;
    using torneTec.MeasurementConfiguration.Messages;
    using torneTec.MeasurementConfiguration.Properties;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;

    /// <summary>
    /// Represents the automation object for the Recorder collection.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaRecorders))]
    public class RecordersAutomation : IXaRecorders, IInternalObjectProvider, IXaRecordersInternal
    {
        #region Fields

        // object holding a once created STA thread for automation access
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="RecordersAutomation" /> class.
        /// </summary>
        /// <param name="owner">The recorder collection wrapped by this automation object.</param>
        internal RecordersAutomation(Recorders owner)
        {
            // Owner must be assigned first because EstablishDisposingHandling reads it to
            // subscribe to the Disposing event.
            this.Owner = owner;
            this.EstablishDisposingHandling();
        }

        #region IXA... (Automation Interface) implementation

        /// <summary>
        /// Returns how many recorders the collection holds. Like every member in this region, it
        /// throws a COMException once the owner has been disposed.
        /// </summary>
        int IXaRecorders.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The method name string must exactly match the metadata name of this explicit
                    // implementation. If the interface or its namespace is renamed, CreateDelegate
                    // throws an ArgumentException at run time, not at compile time.
                    STACallWrapper<int> callWrapper = (STACallWrapper<int>)
                        Delegate.CreateDelegate(
                            typeof(STACallWrapper<int>),
                            this,
                            "torneTec.ToolAutomation.ControlDeskNG.IXaRecorders.get_Count");
                    // The delegate points back to this same getter, so the invoker re-enters it
                    // and the value it returns is passed straight back to the caller.
                    return m_STAInvoker.Call(callWrapper);
                }
                else
                {
                    // The using block disposes the flag even when the call below throws, so the
                    // flag covers only this one call.
                    using (new AutomationFlag(true))
                    {
                        // IsValid turns false after Owner_Disposing has cleared the owner. The
                        // wrapper object can outlive the collection it wraps.
                        if (this.IsValid == true)
                        {
                            return ((IXaRecordersInternal)this).Count;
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
        /// An empty name asks the collection for a default recorder, and any other name is used as
        /// given; see the internal Add below.
        /// </summary>
        IXaMainRecorder IXaRecorders.Add(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<IXaMainRecorder, string> callWrapper = (STACallWrapper<IXaMainRecorder, string>)
                    Delegate.CreateDelegate(
                        typeof(STACallWrapper<IXaMainRecorder, string>),
                        this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaRecorders.Add");
                return m_STAInvoker.Call(callWrapper, Name);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid == true)
                    {
                        return ((IXaRecordersInternal)this).Add(Name);
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        bool IXaRecorders.Contains(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<bool, string> callWrapper = (STACallWrapper<bool, string>)
                    Delegate.CreateDelegate(
                        typeof(STACallWrapper<bool, string>),
                        this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaRecorders.Contains");
                return m_STAInvoker.Call(callWrapper, Name);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid == true)
                    {
                        return ((IXaRecordersInternal)this).Contains(Name);
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// The enumerator is built on the invoker's thread. It wraps the live owner collection, not
        /// a snapshot of it.
        /// </summary>
        IEnumerator IXaRecorders.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<IEnumerator> callWrapper = (STACallWrapper<IEnumerator>)
                    Delegate.CreateDelegate(
                        typeof(STACallWrapper<IEnumerator>),
                        this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaRecorders.GetEnumerator");
                return m_STAInvoker.Call(callWrapper);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid == true)
                    {
                        return ((IXaRecordersInternal)this).GetEnumerator();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Both strings are passed unchanged to the internal Import, which checks the file and any
        /// name conflict.
        /// </summary>
        IXaMainRecorder IXaRecorders.Import(string FullPath, string NewName)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<IXaMainRecorder, string, string> callWrapper = (STACallWrapper<IXaMainRecorder, string, string>)
                    Delegate.CreateDelegate(
                        typeof(STACallWrapper<IXaMainRecorder, string, string>),
                        this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaRecorders.Import");
                return m_STAInvoker.Call(callWrapper, FullPath, NewName);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid == true)
                    {
                        return ((IXaRecordersInternal)this).Import(FullPath, NewName);
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Index may be a recorder name or a numeric position; the internal Item decides which by
        /// the runtime type.
        /// </summary>
        IXaMainRecorder IXaRecorders.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STACallWrapper<IXaMainRecorder, object> callWrapper = (STACallWrapper<IXaMainRecorder, object>)
                    Delegate.CreateDelegate(
                        typeof(STACallWrapper<IXaMainRecorder, object>),
                        this,
                        "torneTec.ToolAutomation.ControlDeskNG.IXaRecorders.Item");
                return m_STAInvoker.Call(callWrapper, Index);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid == true)
                    {
                        return ((IXaRecordersInternal)this).Item(Index);
                    }
                    else
                    {
                        throw new System.Runtime.InteropServices.COMException("Object is invalid.");
                    }
                }
            }
        }

        #endregion IXA... (Automation Interface) implementation

        #region Disposing support

        /// <summary>
        /// Gets a value indicating whether the object is valid or not (is already disposed).
        /// </summary>
        /// <value>The boolean value of the validity flag.</value>
        private bool IsValid
        {
            get
            {
                // Validity depends only on whether the owner reference is still set.
                return (this.Owner == null) ? false : true;
            }
        }

        private void EstablishDisposingHandling()
        {
            // The handler is attached only when the owner implements IDisposingProvider. For any
            // other owner, Owner is never cleared and the object stays valid.
            if ((this.Owner != null) && (this.Owner is IDisposingProvider))
            {
                ((IDisposingProvider)this.Owner).Disposing += new EventHandler(this.Owner_Disposing);
            }
        }

        /// <summary>
        /// Unsubscribing must come before nulling Owner, because the cast reads Owner. If the order
        /// were reversed, the -= would run on a null reference and throw.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)this.Owner).Disposing -= new EventHandler(this.Owner_Disposing);
            this.Owner = null;
        }

        #endregion Disposing support

        #region IInternalObjectProvider Member

        object IInternalObjectProvider.InternalObject
        {
            // Yields null after the owner has been disposed.
            get { return this.Owner; }
        }

        #endregion IInternalObjectProvider Member

        #region internal properties

        private Recorders Owner
        {
            get;
            set;
        }

        #endregion internal properties

        #region IXA wrap methods

        /// <summary>
        /// Returns the corresponding IXa object of the given recorder.
        /// </summary>
        /// <param name="item">Recorder object.</param>
        /// <returns>IXaMainRecorder automation object of the recorder.</returns>
        private IXaMainRecorder GetRecorderAutomation(torneTec.MeasurementConfiguration.Manager.Recording.Recorder item)
        {
            // Every element handed out by this class comes from this mapping, so each recorder's
            // own AutomationObject is what clients see.
            return item.AutomationObject;
        }

        bool IXaRecordersInternal.Contains(string recorderName)
        {
            // Contains, Item, Add and Import all refuse to work without a loaded experiment; Count
            // and GetEnumerator do not check.
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            // Uses string ==, which is an exact, case-sensitive comparison, so "rec1" does not
            // match "Rec1".
            return this.Owner.FirstOrDefault<Recorder>(p => p.Name == recorderName) != null;
        }

        int IXaRecordersInternal.Count
        {
            get { return this.Owner.Count; }
        }

        IEnumerator IXaRecordersInternal.GetEnumerator()
        {
            // Each element is mapped to its automation object as it is enumerated, through
            // GetRecorderAutomation.
            return new AutomationEnumerator(this.Owner, (obj) =>
            {
                return this.GetRecorderAutomation(obj as torneTec.MeasurementConfiguration.Manager.Recording.Recorder);
            });
        }

        IXaMainRecorder IXaRecordersInternal.Item(object recorder)
        {
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            try
            {
                // Only a real string selects by name, so the string "2" looks up a recorder named
                // "2", not position 2.
                if (recorder is string)
                {
                    // First throws InvalidOperationException when no name matches, and the catch
                    // below turns that into an ArgumentException.
                    return this.GetRecorderAutomation(this.Owner.First<Recorder>(r => r.Name == (string)recorder));
                }
                else
                {
                    // Convert.ToInt32 rounds doubles to the nearest even integer, so 2.5 becomes 2
                    // and 2.6 becomes 3, and it returns 0 for null. It throws format, cast or
                    // overflow errors for other input, and all of these are SystemException.
                    int index = Convert.ToInt32(recorder);
                    return this.GetRecorderAutomation(this.Owner[index]);
                }
            }
            catch (SystemException)
            {
                // Every SystemException becomes a bare ArgumentException, and the original message
                // is lost. This includes out-of-range index errors from the owner's indexer.
                throw new ArgumentException();
            }
        }

        IXaMainRecorder IXaRecordersInternal.Add(string recorderName)
        {
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            try
            {
                // Only the exact empty string takes the parameterless overload; null goes to the
                // named overload.
                Recorder recorder = (string.Empty == recorderName) ? this.Owner.CreateRecorder() : this.Owner.CreateRecorder(recorderName, 0);
                return this.GetRecorderAutomation(recorder);
            }
            catch (ArgumentOutOfRangeException)
            {
                // This clause must stay before the SystemException catch, because
                // ArgumentOutOfRangeException derives from SystemException. Keeping it first lets
                // out-of-range errors reach the caller unchanged instead of becoming an
                // ArgumentException.
                throw;
            }
            catch (SystemException)
            {
                throw new ArgumentException();
            }
        }

        IXaMainRecorder IXaRecordersInternal.Import(string fullPath, string newName)
        {
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            // File.Exists also returns false for null, empty or malformed paths and for files the
            // process cannot access, so all of these end in FileNotFoundException.
            if (!System.IO.File.Exists(fullPath))
            {
                throw new System.IO.FileNotFoundException();
            }

            // The duplicate-name check runs only when a new name is given. A null or empty newName
            // is passed on to Import unchecked.
            if (!string.IsNullOrEmpty(newName) && this.Owner.Any<Recorder>(rec => rec.Name == newName))
            {
                // recorder name used
                throw new ArgumentException(MessageHandler.SubmitMessage(new RecorderNameExists(newName)).GetMessageText());
            }

            // Exceptions from the owner's Import are not translated here, unlike in Item and Add.
            Recorder recorder = this.Owner.Import(fullPath, newName);
            return this.GetRecorderAutomation(recorder);
        }
        #endregion
    }
}
