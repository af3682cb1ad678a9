using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;

using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.ToolAutomation.ControlDeskNG;

using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// COM-visible wrapper around the Platforms collection. It follows the same STA and validity
    /// pattern as PlatformAutomation, and the internal members again assume Owner is not null.
    /// </summary>
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IXaMeasurementPlatforms))]
    public class PlatformsAutomation 
        : IXaMeasurementPlatforms
        , IInternalObjectProvider
        , IXaMeasurementPlatformsInternal
    {

        #region IXaMeasurementPlatforms

        /// <summary>
        /// Returns the number of <see cref="IXaMeasurementPlatform"/> elements contained in the collection.
        /// <br/><b>Default:</b> 0
        /// </summary>
        int IXaMeasurementPlatforms.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    STAInvoker.STACallWrapper<int> d = (STAInvoker.STACallWrapper<int>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<int>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatforms.get_Count");
                    return m_STAInvoker.Call<int>(d);
                }

                using (new AutomationFlag(true))
                {
                    if (IsValid)
                    {
                        return (this as IXaMeasurementPlatformsInternal).Count;
                    }
                    else
                        throw new COMException("Object is invalid.");
                }
            }
        }

        /// <summary>
        /// Checks whether this <see cref="IXaMeasurementPlatforms"/> contains a platform with the given name.
        /// </summary>
        /// <param name="Platform">Name of the platform that is to be tested for inclusion in this collection.</param>
        /// <returns><see langword="True"/>: <br/>The parameter is a String and a platform with this name exists.
        /// <br/><br/><see langword="False"/>: otherwise.
        /// </returns>
        bool IXaMeasurementPlatforms.Contains(object Platform)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // The string must match the compiler's name for the explicit interface method. A
                // rename of the interface or method only fails here at run time.
                STAInvoker.STACallWrapper<bool, object> d = (STAInvoker.STACallWrapper<bool, object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<bool, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatforms.Contains");
                // The argument is forwarded unchanged to this same method on the STA thread.
                return m_STAInvoker.Call<bool, object>(d, Platform);
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    return (this as IXaMeasurementPlatformsInternal).Contains(Platform);
                }
                else
                    throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Returns an enumerator object.
        /// </summary>
        IEnumerator IXaMeasurementPlatforms.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> d = (STAInvoker.STACallWrapper<IEnumerator>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IEnumerator>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatforms.GetEnumerator");
                return m_STAInvoker.Call<IEnumerator>(d);
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    // The enumerator wraps each element in a new PlatformAutomation through the
                    // factory it is given.
                    return (this as IXaMeasurementPlatformsInternal).GetEnumerator();
                }
                else
                    throw new COMException("Object is invalid.");
            }
        }

        /// <summary>
        /// Returns a <see cref="IXaMeasurementPlatform"/> member of the <see cref="IXaMeasurementPlatforms"/> collection.
        /// </summary>
        /// <param name="Platform">
        /// <see langword="int"/> position in the collection,
        /// or <see langword="string"/> with the platform name as it appears in ControlDesk user interface.
        /// </param>
        /// <returns>
        /// <see cref="IXaMeasurementPlatform"/>; an <see cref="ArgumentException"/> is thrown if the requested platform could not be found.
        /// </returns>
        IXaMeasurementPlatform IXaMeasurementPlatforms.Item(object Platform)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaMeasurementPlatform, object> d = (STAInvoker.STACallWrapper<IXaMeasurementPlatform, object>)Delegate.CreateDelegate(typeof(STAInvoker.STACallWrapper<IXaMeasurementPlatform, object>), this, "torneTec.ToolAutomation.ControlDeskNG.IXaMeasurementPlatforms.Item");
                return m_STAInvoker.Call<IXaMeasurementPlatform, object>(d, Platform);
            }

            using (new AutomationFlag(true))
            {
                if (IsValid)
                {
                    // An ArgumentException from the lookup passes through unchanged; only an
                    // invalid wrapper produces a COMException.
                    return (this as IXaMeasurementPlatformsInternal).Item(Platform);
                }
                else
                    throw new COMException("Object is invalid.");
            }
        }

        #endregion IXaMeasurementPlatforms

        #region Internal members

        private bool IsValid
        {
            get { return Owner != null; }
        }

        private void EstablishDisposingHandling()
        {
            if ((Owner != null) && ((Owner as IDisposingProvider) != null))
            {
                (Owner as IDisposingProvider).Disposing += new EventHandler(Owner_Disposing);
            }
        }

        /// <summary>
        /// Owner must still be set while unsubscribing, so it is cleared last.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            (Owner as IDisposingProvider).Disposing -= new EventHandler(Owner_Disposing);
            Owner = null;
        }

        object IInternalObjectProvider.InternalObject
        {
            get
            {
                return Owner;
            }
        }

        private Platforms Owner { get; set; }

        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        #region Contructor

        internal PlatformsAutomation(Platforms owner)
        {
            Owner = owner;
            EstablishDisposingHandling();
        }

        #endregion

        #region IXaMeasurementPlatformsInternal

        bool IXaMeasurementPlatformsInternal.Contains(object platform)
        {
            bool contains = false;

            // Only strings are looked up. An int position, null or any other type gives false,
            // even though Item accepts positions. The name comparison is exact and case-sensitive.
            if (platform is string)
                contains = Owner.FirstOrDefault<Platform>(p => p.DisplayName == (string)platform) != null;

            return contains;
        }

        /// <summary>
        /// Returns the number of <see cref="IXaMeasurementPlatform"/> elements contained in the collection.
        /// <br/><b>Default:</b> 0
        /// </summary>
        int IXaMeasurementPlatformsInternal.Count
            => Owner.Count;

        /// <summary>
        /// Returns an enumerator object.
        /// </summary>
        IEnumerator IXaMeasurementPlatformsInternal.GetEnumerator()
            => new AutomationEnumerator(Owner, obj => new PlatformAutomation(obj as Platform));

        /// <summary>
        /// Returns a <see cref="IXaMeasurementPlatform"/> member of the <see cref="IXaMeasurementPlatforms"/> collection.
        /// </summary>
        /// <param name="platform">
        /// <see cref="int"/> position in the collection,
        /// or <see cref="string"/> with name of <see cref="IXaMeasurementPlatform"/>.
        /// </param>
        /// <remarks> <see cref="ArgumentException"/> is thrown when a wrong or non-existent position or name is tried to be read.</remarks>
        IXaMeasurementPlatform IXaMeasurementPlatformsInternal.Item(object platform)
        {
            try
            {
                // With duplicate display names, the first match in enumeration order wins, here
                // and in Contains. A numeric string such as "2" is treated as a name, never as a
                // position.
                if (platform is string)
                    return new PlatformAutomation(Owner.First<Platform>(p => p.DisplayName == (string)platform));

                // Convert.ToInt32 rounds non-integral numbers to the nearest even value, for
                // example 1.5 gives 2 and 2.5 gives 2. It also turns null into 0.
                return new PlatformAutomation(Owner[Convert.ToInt32(platform)]);
            }
            catch (SystemException)
            {
                // A missing name makes First throw InvalidOperationException, and conversion fails
                // with InvalidCastException, FormatException or OverflowException. All of these
                // are SystemExceptions and end up here. The original exception and its message are
                // not kept.
                throw new ArgumentException();
            }
        }

        #endregion

    }
}
