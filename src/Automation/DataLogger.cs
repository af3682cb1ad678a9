/*
 * Exposes one data logger to COM automation through a wrapper that holds the logger as its owner.
 * Each IXaDataLogger member follows the same path: when the STA invoker reports that invoking is
 * required, the member re-runs itself through the invoker; otherwise it opens an AutomationFlag
 * scope, checks that the owner is still set, and forwards to the matching IXaDataLoggerInternal
 * member, which does the actual work on the owner. The owner is cleared when it raises its
 * Disposing event, after which every IXaDataLogger member throws a COMException. Renaming and
 * removal are refused while the owner's ConfigurationEnabled is false, and activation needs
 * configured signals.
 */
namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    using torneTec.Common.Automation;
    using torneTec.Common.Automation.Implementation;
    using torneTec.Common.MessageHandler;
    using torneTec.MeasurementConfiguration.Helpers;
    using static torneTec.MeasurementConfiguration.Helpers.MessageHandlerAccess;
    using torneTec.MeasurementConfiguration.Manager.DataLogging;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
    using torneTec.MeasurementConfiguration.Messages;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;

    /// <summary>
    /// ComDefaultInterface makes IXaDataLogger the interface COM clients see by default; the
    /// IXaDataLoggerInternal members implemented on the same object hold the logic that the
    /// COM-facing members forward to.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaDataLogger))]
    public class DataLoggerAutomation : IXaDataLogger, IInternalObjectProvider, IXaDataLoggerInternal
    {
        #region Membervariables

        /// <summary>
        /// an STA invoker to process STA calls.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();
        #endregion

        /// <summary>
        /// Gets/sets the automation object's owner.
        /// </summary>
        private DataLogger Owner { get; set; }

        #region ICDID

        /// <summary>
        /// Returns the data logger's unique identifier.
        /// </summary>
        string IXaDataLogger.GUID
        {
            get
            {
                // When InvokeRequired is true the call is handed to the invoker; the wrapped
                // lambda calls this same property again, so the real work is done by the else
                // branch when the invoker runs it.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> caller = new STAInvoker.STACallWrapper<string>(() => ((IXaDataLogger)this).GUID);

                    // The value produced by the re-entered call is returned unchanged to the COM
                    // caller.
                    return this.m_STAInvoker.Call<string>(caller);
                }
                else
                {
                    // The AutomationFlag scope covers both the validity check and the forwarded
                    // call; the using block disposes it even when the COMException or an exception
                    // from the owner leaves the block.
                    using (new AutomationFlag(true))
                    {
                        // IsValid turns false once the owner has raised Disposing, because
                        // Owner_Disposing sets Owner to null.
                        if (this.IsValid)
                        {
                            // Forwarding through the internal interface reaches the internal GUID
                            // property, which reads the owner's UniqueIdentifier.
                            return ((IXaDataLoggerInternal)this).GUID;
                        }
                        else
                        {
                            // A client that still holds this wrapper after the logger was disposed
                            // gets this COMException instead of a NullReferenceException from the
                            // internal member, which dereferences Owner without checking it.
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        #endregion

        #region ICDID2

        /// <summary>
        /// Returns whether or not the data logger object is activated.
        /// </summary>
        bool IXaDataLogger.IsActive
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> caller = new STAInvoker.STACallWrapper<bool>(() => ((IXaDataLogger)this).IsActive);

                    return this.m_STAInvoker.Call<bool>(caller);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            // This cast resolves to the public IsActive property, which implements
                            // the internal interface member implicitly and reads the owner's
                            // IsActivated flag.
                            return ((IXaDataLoggerInternal)this).IsActive;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns whether or not the data logger's platform is recognized by ControlDesk.
        /// </summary>
        bool IXaDataLogger.IsKnown
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<bool> caller = new STAInvoker.STACallWrapper<bool>(() => ((IXaDataLogger)this).IsKnown);

                    return this.m_STAInvoker.Call<bool>(caller);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            // Resolves to the public IsKnown property, which returns the negation
                            // of the owner's IsUnknown flag.
                            return ((IXaDataLoggerInternal)this).IsKnown;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a data logger's name.
        /// </summary>
        string IXaDataLogger.Name
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> caller = new STAInvoker.STACallWrapper<string>(() => ((IXaDataLogger)this).Name);

                    return this.m_STAInvoker.Call<string>(caller);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            return ((IXaDataLoggerInternal)this).Name;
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
                if (this.m_STAInvoker.InvokeRequired)
                {
                    // The setter lambda takes the new name as its parameter, so the value is
                    // passed to Call alongside the wrapper and handed back to the re-entered
                    // setter.
                    STAInvoker.STACallWrapperVoid<string> caller = new STAInvoker.STACallWrapperVoid<string>(newName => ((IXaDataLogger)this).Name = newName);

                    this.m_STAInvoker.Call(caller, value);
                }
                else
                {
                    // Name validation and the enabled-configuration check live in the internal
                    // setter, so a rejected name reaches the COM caller as ArgumentException and a
                    // refused change as COMException.
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            ((IXaDataLoggerInternal)this).Name = value;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the data logger's raster services.
        /// </summary>
        IXaDataLoggerRasters IXaDataLogger.Rasters
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaDataLoggerRasters> caller = new STAInvoker.STACallWrapper<IXaDataLoggerRasters>(() => ((IXaDataLogger)this).Rasters);

                    return this.m_STAInvoker.Call<IXaDataLoggerRasters>(caller);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            // The internal getter returns a fresh DataLoggerRastersAutomation
                            // typed by its internal interface; the cast relies on that wrapper
                            // also implementing IXaDataLoggerRasters.
                            return (IXaDataLoggerRasters)((IXaDataLoggerInternal)this).Rasters;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the data logger's signal services.
        /// </summary>
        IXaDataLoggerSignals IXaDataLogger.Signals
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaDataLoggerSignals> caller = new STAInvoker.STACallWrapper<IXaDataLoggerSignals>(() => ((IXaDataLogger)this).Signals);

                    return this.m_STAInvoker.Call<IXaDataLoggerSignals>(caller);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            // Same pattern as Rasters: the internal getter returns a new
                            // DataLoggerSignalsAutomation, cast to the COM-facing signals
                            // interface.
                            return (IXaDataLoggerSignals)((IXaDataLoggerInternal)this).Signals;
                        }
                        else
                        {
                            throw new COMException("Object is invalid.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Activates the data logging API's functionality.
        /// </summary>
        void IXaDataLogger.Activate()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid caller = new STAInvoker.STACallWrapperVoid(((IXaDataLogger)this).Activate);

                this.m_STAInvoker.Call(caller);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // When the owner's signals are not configured, the internal Activate throws
                    // InvalidOperationException; nothing here catches it, so it reaches the COM
                    // caller as it is.
                    if (this.IsValid)
                    {
                        ((IXaDataLoggerInternal)this).Activate();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Deactivates the data logging API's functionality.
        /// </summary>
        void IXaDataLogger.Deactivate()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid caller = new STAInvoker.STACallWrapperVoid(((IXaDataLogger)this).Deactivate);

                this.m_STAInvoker.Call(caller);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaDataLoggerInternal)this).Deactivate();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Removes the data logger from the global configuration's data logging platform.
        /// </summary>
        void IXaDataLogger.Remove()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid caller = new STAInvoker.STACallWrapperVoid(((IXaDataLogger)this).Remove);

                this.m_STAInvoker.Call(caller);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    // The internal Remove throws a COMException before touching the owner when the
                    // owner's ConfigurationEnabled is false.
                    if (this.IsValid)
                    {
                        ((IXaDataLoggerInternal)this).Remove();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Starts data logging to the data logger.
        /// </summary>
        void IXaDataLogger.Start()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid caller = new STAInvoker.STACallWrapperVoid(((IXaDataLogger)this).Start);

                this.m_STAInvoker.Call(caller);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaDataLoggerInternal)this).Start();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Stops the data logging.
        /// </summary>
        void IXaDataLogger.Stop()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid caller = new STAInvoker.STACallWrapperVoid(((IXaDataLogger)this).Stop);

                this.m_STAInvoker.Call(caller);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        ((IXaDataLoggerInternal)this).Stop();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        #endregion

        #region Code from AutomationBaseImpl
        /// <summary>
        /// Initializes a new instance of the <see cref="DataLoggerAutomation"/> class with a given owner.
        /// Implements the IInternalObjectProvider interface.
        /// </summary>
        internal DataLoggerAutomation(DataLogger owner)
        {
            // Owner must be assigned before subscribing, because EstablishDisposingHandling reads
            // it to attach the handler.
            Owner = owner;

            this.EstablishDisposingHandling();
        }

        /// <summary>
        /// Throws an COMException including the corresponding message when the data logging configuration's active.
        /// </summary>
        /// <param name="rasterContainer">a data logging raster container</param>
        internal static void ThrowExceptionWhenActive(IRasterContainer rasterContainer)
        {
            // Throws when the container's ConfigurationEnabled is false; the Name setter and
            // Remove pass the DataLogger owner itself as the raster container.
            if (!rasterContainer.ConfigurationEnabled)
            {
                // The exception text is obtained by submitting an InvalidOperationWhileActive
                // message to the shared message handler, so the message is submitted there as well
                // as being thrown.
                throw new COMException(MessageHandlerAccess.MessageHandler.SubmitMessage(new InvalidOperationWhileActive(), null).GetMessageText());
            }
        }

        /// <summary>
        /// Returns whether or not the object represents a valid object
        /// </summary>
        private bool IsValid
        {
            get
            {
                return this.Owner != null;
            }
        }

        /// <summary>
        /// Establishes event handling for disposing.
        /// </summary>
        private void EstablishDisposingHandling()
        {
            // Subscribing lets the wrapper learn when the logger goes away; without it Owner would
            // keep the disposed logger and IsValid would stay true.
            if (this.Owner != null && this.Owner != null)
            {
                ((IDisposingProvider)this.Owner).Disposing += new EventHandler(Owner_Disposing);
            }
        }

        /// <summary>
        /// Starts an event handling when the owner will be disposed
        /// </summary>
        /// <param name="sender">sender who has caused the event</param>
        /// <param name="e">event arguments</param>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)this.Owner).Disposing -= new EventHandler(Owner_Disposing);

            // Clearing Owner has to follow the unsubscribe, which casts Owner and would fail on
            // null; removing a newly created delegate works because delegate equality compares
            // target and method. From here on IsValid is false and InternalObject returns null.
            this.Owner = null;
        }

        /// <summary>
        /// Gets the measurement configuration object encapsulated by the automation object.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get
            {
                return this.Owner;
            }
        }

        #endregion

        /// <summary>
        /// Public and implicitly implementing IXaDataLoggerInternal.IsActive; unlike the COM-facing
        /// property it reads Owner directly, without the invoker or the IsValid check.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.Owner.IsActivated;
            }
        }

        

        /// <summary>
        /// Implements IXaDataLoggerInternal.IsKnown implicitly, the same way IsActive does.
        /// </summary>
        public bool IsKnown
        {
            get
            {
                return !this.Owner.IsUnknown;
            }
        }

        string IXaDataLoggerInternal.Name
        {
            get
            {
                return this.Owner.DisplayName;
            }

            set
            {
                // The enabled-configuration check runs before the names are compared, so even
                // assigning the current name throws while ConfigurationEnabled is false.
                ThrowExceptionWhenActive(this.Owner);

                // Assigning the name already in use does nothing: CheckDisplayName is not
                // consulted and DisplayName is not written. E.g. current name "Logger1": value
                // "Logger1" leaves everything as is, value "Logger2" is checked and then stored.
                if (value != this.Owner.DisplayName)
                {
                    if (!this.Owner.CheckDisplayName(value))
                    {
                        // A name the owner rejects raises ArgumentException with no message or
                        // parameter name.
                        throw new ArgumentException();
                    }

                    this.Owner.DisplayName = value;
                }
            }
        }

        void IXaDataLoggerInternal.Activate()
        {
            // Activation requires configured signals; the check runs before the owner's Activate
            // is called, so a logger without signals is left unchanged.
            if (!this.Owner.SignalsConfigured)
            {
                throw new InvalidOperationException();
            }

            this.Owner.Activate(true);
        }

        /// <summary>
        /// Deactivation has no precondition of its own and is not subject to the
        /// enabled-configuration check.
        /// </summary>
        void IXaDataLoggerInternal.Deactivate()
        {
            this.Owner.Deactivate(true, true);
        }

        IXaDataLoggerRastersInternal IXaDataLoggerInternal.Rasters
        {
            get
            {
                // Each read builds a new wrapper around the owner's Rasters, so two reads return
                // distinct objects over the same rasters.
                return new DataLoggerRastersAutomation(this.Owner.Rasters);
            }
        }

        void IXaDataLoggerInternal.Remove()
        {
            // Removal is refused with a COMException while ConfigurationEnabled is false; the
            // check comes first, so the owner is not touched in that case.
            ThrowExceptionWhenActive(this.Owner);

            this.Owner.Remove();
        }

        void IXaDataLoggerInternal.Start()
        {
            // Start and Stop forward straight to the owner, with no state check in this class
            // beyond the owner being valid.
            this.Owner.Start();
        }

        void IXaDataLoggerInternal.Stop()
        {
            this.Owner.Stop();
        }

        IXaDataLoggerSignalsInternal IXaDataLoggerInternal.Signals
        {
            get
            {
                // Unlike Rasters, the signals wrapper is built on the logger itself rather than on
                // one of its members; a new wrapper is created on every read.
                return new DataLoggerSignalsAutomation(this.Owner);
            }
        }

        string IXaDataLoggerInternal.GUID
        {
            get
            {
                return this.Owner.UniqueIdentifier;
            }
        }
    }
}
