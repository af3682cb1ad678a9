/*
 * Presents the platforms that support data logging as a COM collection offering a count, a
 * membership test, enumeration and lookup by name or index. The collection is computed anew on
 * each call: the owner's entries are filtered to Platform objects whose IDataLoggingConfiguration
 * reports support, and each result is wrapped in a new DataLoggerPlatformAutomation. Every
 * IXaDataLoggerPlatforms member goes through the STA invoker when invoking is required, requires a
 * still-set owner and forwards to the internal member. Count, Contains and Item also require a
 * loaded experiment.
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
    using torneTec.Common.MeasurementConfiguration;
    using torneTec.MeasurementConfiguration.Manager.DataLogging;
    using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
    using torneTec.MeasurementConfiguration.Properties;
    using torneTec.ToolAutomation.ControlDeskNG;
    using torneTec.ToolAutomation.ControlDeskNG.Internal;

    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaDataLoggerPlatforms))]
    public class DataLoggerPlatformsAutomation : IXaDataLoggerPlatforms, IInternalObjectProvider, IXaDataLoggerPlatformsInternal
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
        private Platforms Owner { get; set; }

        #region ICDIDCollection

        /// <summary>
        /// Returns the numer of supporting platform objects.
        /// </summary>
        int IXaDataLoggerPlatforms.Count
        {
            get
            {
                if (this.m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> caller = new STAInvoker.STACallWrapper<int>(() => ((IXaDataLoggerPlatforms)this).Count);

                    return this.m_STAInvoker.Call<int>(caller);
                }
                else
                {
                    using (new AutomationFlag(true))
                    {
                        if (this.IsValid)
                        {
                            return ((IXaDataLoggerPlatformsInternal)this).Count;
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
        /// Retruns whether or not the platform collection contains a supporting platform.
        /// </summary>
        /// <param name="Platform">
        /// platform name or index
        /// </param>
        bool IXaDataLoggerPlatforms.Contains(object Platform)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                // Contains and Item hand their argument to Call so the invoker can pass it on to
                // the re-entered member.
                STAInvoker.STACallWrapper<bool, object> caller = new STAInvoker.STACallWrapper<bool, object>(((IXaDataLoggerPlatforms)this).Contains);

                return this.m_STAInvoker.Call(caller, Platform);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        return ((IXaDataLoggerPlatformsInternal)this).Contains(Platform);
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Returns an enumerator over all supporting platform objects.
        /// </summary>
        IEnumerator IXaDataLoggerPlatforms.GetEnumerator()
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> caller = new STAInvoker.STACallWrapper<IEnumerator>(((IXaDataLoggerPlatforms)this).GetEnumerator);

                return this.m_STAInvoker.Call<IEnumerator>(caller);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        // The enumerator is built without the loaded-experiment check that Count,
                        // Contains and Item make.
                        return ((IXaDataLoggerPlatformsInternal)this).GetEnumerator();
                    }
                    else
                    {
                        throw new COMException("Object is invalid.");
                    }
                }
            }
        }

        /// <summary>
        /// Retrieves a supporting platform object.
        /// </summary>
        /// <param name="Platform">
        /// platform name or index
        /// </param>
        IXaDataLoggerPlatform IXaDataLoggerPlatforms.Item(object Platform)
        {
            if (this.m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaDataLoggerPlatform, object> caller = new STAInvoker.STACallWrapper<IXaDataLoggerPlatform, object>(((IXaDataLoggerPlatforms)this).Item);

                return this.m_STAInvoker.Call(caller, Platform);
            }
            else
            {
                using (new AutomationFlag(true))
                {
                    if (this.IsValid)
                    {
                        // Any failed lookup arrives here as ArgumentException from the internal
                        // Item and is not converted.
                        return (IXaDataLoggerPlatform)((IXaDataLoggerPlatformsInternal)this).Item(Platform);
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
        /// Initializes a new instance of the <see cref="DataLoggerPlatformsAutomation"/> class with a given owner.
        /// Implements the IInternalObjectProvider interface.
        /// </summary>
        internal DataLoggerPlatformsAutomation(IPlatforms owner)
        {
            // An owner that is not a Platforms instance leaves Owner null, so every COM member of
            // such a wrapper throws "Object is invalid." from the start.
            Owner = owner as Platforms;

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
            // Subscription is skipped when the owner does not implement IDisposingProvider; the
            // wrapper then never learns of disposal and IsValid stays true.
            if (this.Owner != null && this.Owner is IDisposingProvider)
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

            // After this, IsValid is false and InternalObject returns null.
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
        /// Support is decided by the platform's own IDataLoggingConfiguration; a platform that does
        /// not implement it counts as unsupported, since the null-conditional call is skipped and
        /// supported stays false. The two other outputs of the check are discarded.
        /// </summary>
        private bool PlatformTypeSupportsDataLogging(IPlatform platform)
        {
            bool supported = false;
            var dlPlatform = platform as torneTec.ControlDesk.DataLogging.IDataLoggingConfiguration;
            dlPlatform?.CheckIfDataLoggingIsSupported(out supported, out _, out _);
            return supported;
        }

        /// <summary>
        /// Re-evaluated on every access, so results follow the owner's current contents; entries
        /// that are not Platform instances are dropped before the support test, which runs once per
        /// platform on each enumeration.
        /// </summary>
        private IEnumerable<Platform> SupportingPlatforms => this.Owner.OfType<Platform>().Where(PlatformTypeSupportsDataLogging);

        int IXaDataLoggerPlatformsInternal.Count
        {
            get
            {
                // Without a loaded experiment, counting is refused with InvalidOperationException
                // instead of returning 0.
                if (!ProjectExperiment.Instance.IsExperimentLoaded)
                {
                    throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);
                }

                // Count enumerates the whole filtered sequence, running the support check on every
                // platform.
                return this.SupportingPlatforms.Count();
            }
        }

        bool IXaDataLoggerPlatformsInternal.Contains(object platform)
        {
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            // Only names can match: an index such as 0 is not a string, so Contains(0) returns
            // false even when a first supporting platform exists.
            string name = platform as string;

            // The comparison is exact, case-sensitive string equality; e.g. with a platform named
            // "PlatformA", "platforma" gives false.
            return name != null ? this.SupportingPlatforms.Any(p => p.DisplayName == name) : false;
        }

        IEnumerator IXaDataLoggerPlatformsInternal.GetEnumerator()
        {
            // The supporting platforms are copied into an array when the enumerator is created, so
            // later changes to the owner are not seen; the factory wraps each element in a new
            // DataLoggerPlatformAutomation.
            return new AutomationEnumerator(this.SupportingPlatforms.ToArray(), obj => new DataLoggerPlatformAutomation(obj as Platform));
        }

        IXaDataLoggerPlatformInternal IXaDataLoggerPlatformsInternal.Item(object platform)
        {
            // The experiment check sits outside the try block, so its InvalidOperationException
            // passes through instead of becoming ArgumentException.
            if (!ProjectExperiment.Instance.IsExperimentLoaded)
            {
                throw new InvalidOperationException(Resources.stringInvalidOperationWithoutActiveExperiment);
            }

            try
            {
                // A string selects by display name and takes the first match; anything else is
                // converted to an int and used as a zero-based position. E.g. with supporting
                // platforms [PlatformA, PlatformB], Item(1) and Item("PlatformB") both wrap
                // PlatformB, and Convert.ToInt32 turns null into 0, so Item(null) wraps PlatformA.
                string name = platform as string;

                return (name != null) ? new DataLoggerPlatformAutomation(this.SupportingPlatforms.First(p => p.DisplayName == name)) : new DataLoggerPlatformAutomation(this.SupportingPlatforms.ElementAt(Convert.ToInt32(platform)));
            }
            catch (SystemException)
            {
                // The SystemException catch covers a missing name from First, an out-of-range
                // position from ElementAt and a failed conversion from Convert.ToInt32; all reach
                // the caller as an ArgumentException without a message, e.g. Item("PlatformC") or
                // Item(5) with two platforms.
                throw new ArgumentException();
            }
        }
    }
}
