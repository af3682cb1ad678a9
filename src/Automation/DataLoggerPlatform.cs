namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using torneTec.Common.Automation;
    using torneTec.Common.Automation.Implementation;
    using torneTec.Common.MeasurementConfiguration;
    using torneTec.MeasurementConfiguration.Manager.DataLogging;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
    using torneTec.MeasurementConfiguration.Properties;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;

    /// <summary>
    /// COM-facing wrapper around a Platform that exposes its display name and its data loggers.
    /// Public members move to the STA thread if needed, check IsValid, and forward to the
    /// IXaDataLoggerPlatformInternal members.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaDataLoggerPlatform))]
    public class DataLoggerPlatformAutomation : IXaDataLoggerPlatform, IInternalObjectProvider, IXaDataLoggerPlatformInternal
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
        private Platform Owner { get; set; }

        #region ICDIDCollection

        /// <summary>
        /// Returns a collection of data loggers.
        /// </summary>
        IXaDataLoggers IXaDataLoggerPlatform.DataLoggers
        {
            get
            {
                // Off the STA thread the getter runs again through the invoker, and the result is
                // passed back to the calling thread.
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<IXaDataLoggers> caller = new STAInvoker.STACallWrapper<IXaDataLoggers>(() => ((IXaDataLoggerPlatform)this).DataLoggers);

                    return this.m_STAInvoker.Call<IXaDataLoggers>(caller);
                }
                else
                {
                    // The flag is reset when the block ends, also when the call throws.
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            // The cast needs DataLoggersAutomation to also implement
                            // IXaDataLoggers.
                            return (IXaDataLoggers)((IXaDataLoggerPlatformInternal)this).DataLoggers;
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

        #region ICDID3

        /// <summary>
        /// Returns a data logger platform's name.
        /// </summary>
        string IXaDataLoggerPlatform.Name
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<string> caller = new STAInvoker.STACallWrapper<string>(() => ((IXaDataLoggerPlatform)this).Name);

                    return this.m_STAInvoker.Call<string>(caller);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            return ((IXaDataLoggerPlatformInternal)this).Name;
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

        #region Code from AutomationBaseImpl
        /// <summary>
        /// Initializes a new instance of the <see cref="DataLoggerPlatformAutomation"/> class with a given owner.
        /// Implements the IInternalObjectProvider interface.
        /// </summary>
        internal DataLoggerPlatformAutomation(Platform platform)
        {
            Owner = platform;

            // A null platform leaves the object invalid, and then every public member throws
            // COMException.
            this.EstablishDisposingHandling();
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

            // This runs after the handler is removed, because removing it needs the non-null
            // Owner. From here on IsValid is false.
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

        string IXaDataLoggerPlatformInternal.Name
        {
            get
            {
                return this.Owner.DisplayName;
            }
        }

        IXaDataLoggersInternal IXaDataLoggerPlatformInternal.DataLoggers
        {
            get
            {
                // A new collection wrapper is built on each access, so the returned references
                // differ between reads.
                return new DataLoggersAutomation(this.Owner);
            }
        }
    }
}
