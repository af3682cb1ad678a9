/*
 * Exposes a platform's trigger variable mappings to COM automation by wrapping a
 * PlatformTriggerVariableMappings owner. Every public interface member first asks the STAInvoker
 * whether the call must be re-dispatched, and if so calls itself again through the invoker and
 * returns that result. Otherwise it raises an AutomationFlag for the duration of the call, throws
 * a COMException when the wrapper is invalid, and forwards to an internal interface
 * implementation, either in the base class or in this class. The wrapper becomes invalid once the
 * owner raises its Disposing event, which clears Owner. Add and Item report any failure as a bare
 * ArgumentException.
 */
using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.ControlDesk.ProductMode;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.Types.Utilities;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.Common.PlatformServices;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// AutomationInterface representing a the trigger variable mappings of a platform.
    /// </summary>
    [ComVisible(true), ComDefaultInterface(typeof(IXaMeasurementVariableMappingsMP))]
    public class VariableMappingsAutomationMP : VariableMappingsBaseAutomation, IXaMeasurementVariableMappingsMP, IInternalObjectProvider, IXaMeasurementVariableMappingsMPInternal
    {
        #region Private Fields
        /// <summary>
        /// Shared by every member. The delegate handed to Call points back at the same member, so
        /// on the invoker's side the member runs its own body instead of dispatching again.
        /// </summary>
        private STAInvoker m_STAInvoker = new STAInvoker();

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes an instance of the <see cref="VariableMappingsAutomationMP"/> class.
        /// </summary>
        /// <param name="owner">The trigger variable mappings of the platform this automation class should wrap.</param>
        internal VariableMappingsAutomationMP(PlatformTriggerVariableMappings owner)
            : base(owner)
        {
            // Owner is cleared when it signals disposal, so later calls fail with COMException
            // instead of touching a disposed collection. There is no subscription when the owner
            // does not implement IDisposingProvider.
            this.EstablishDisposingHandling();
        }
        #endregion

        #region Implementation of IXaMeasurementVariableMappingsBase
        /// <summary>
        /// Gets the count of the connected platform variables.
        /// </summary>
        int IXaMeasurementVariableMappingsMP.Count
        {
            get
            {
                if (m_STAInvoker.InvokeRequired)
                {
                    // The cast is needed because Count is an explicit interface implementation; a
                    // plain property access would not reach it.
                    STAInvoker.STACallWrapper<int> wrapper = () => ((IXaMeasurementVariableMappingsMP)this).Count;
                    return m_STAInvoker.Call(wrapper);
                }
                else
                {
                    // The using block disposes the flag on every exit path, including the
                    // COMException below.
                    using (new AutomationFlag(true))
                    {
                        if (!this.IsValid)
                        {
                            throw new COMException("Object is invalid.");
                        }

                        // Forwards to the base class's explicit implementation, which returns
                        // Owner.Count.
                        return ((IXaMeasurementVariableMappingsBaseInternal)this).Count;
                    }
                }
            }
        }

        /// <summary>
        /// Removes all variable mappings that are connected with the platform.
        /// </summary>
        void IXaMeasurementVariableMappingsMP.RemoveAll()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapperVoid wrapper = ((IXaMeasurementVariableMappingsMP)this).RemoveAll;
                m_STAInvoker.Call(wrapper);
                // Returning here keeps the body below from running a second time on this thread
                // after the dispatched call has finished.
                return;
            }

            using (new AutomationFlag(true))
            {
                if (!this.IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

                ((IXaMeasurementVariableMappingsBaseInternal)this).RemoveAll();
            }
        }
        #endregion

        #region Implementation of IXaMeasurementVariableMappingsMP
        /// <summary>
        /// Adds a new variable mapping to the collection.
        /// </summary>
        /// <param name="Name">Name of the variable mapping.</param>
        /// <param name="PlatformName">PlatformName of the variable.</param>
        /// <param name="VariableName">Variable name of the variable.</param>
        /// <returns>IXaMeasurementVariableMappingMP Mapping added to the collection.</returns>
        IXaMeasurementVariableMappingMP IXaMeasurementVariableMappingsMP.Add(string Name, string PlatformName,
            string VariableName)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                // Call takes the three strings separately and passes them to this wrapper, which
                // is the same Add method.
                STAInvoker.STACallWrapper<IXaMeasurementVariableMappingMP, string, string, string> wrapper =
                    ((IXaMeasurementVariableMappingsMP)this).Add;
                return m_STAInvoker.Call(wrapper, Name, PlatformName, VariableName);
            }

            using (new AutomationFlag(true))
            {
                if (!this.IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

                // The internal Add expects the public argument order of name, platform name and
                // variable name, and reorders them itself when it calls the owner.
                return ((IXaMeasurementVariableMappingsMPInternal)this).Add(Name, PlatformName, VariableName);
            }
        }

        /// <summary>
        /// Checks for the existence of the mapping with the specified name.
        /// </summary>
        /// <param name="Name">Name of the mapping to be tested for existence.</param>
        /// <returns>true if the mapping is existing, false otherwise.</returns>
        bool IXaMeasurementVariableMappingsMP.Contains(string Name)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<bool, string> wrapper = ((IXaMeasurementVariableMappingsMP)this).Contains;
                return m_STAInvoker.Call(wrapper, Name);
            }

            using (new AutomationFlag(true))
            {
                if (!this.IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

                // Matches on SymbolName with ordinal, case-sensitive string equality.
                return ((IXaMeasurementVariableMappingsBaseInternal)this).Contains(Name);
            }
        }

        /// <summary>
        /// Gets the enumerator of the connected variable mappings.
        /// </summary>
        /// <returns>Enumerator of mapped variables.</returns>
        IEnumerator IXaMeasurementVariableMappingsMP.GetEnumerator()
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IEnumerator> wrapper = ((IXaMeasurementVariableMappingsMP)this).GetEnumerator;
                return m_STAInvoker.Call(wrapper);
            }

            using (new AutomationFlag(true))
            {
                if (!this.IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

                // The returned AutomationEnumerator produces wrapper objects from
                // CreateVariableMappingAutomationObject, not the raw mappings.
                return ((IXaMeasurementVariableMappingsBaseInternal)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Gets a <see cref="VariableMappingAutomationMP"/> at the specified index.
        /// </summary>
        /// <param name="Index">Index (1...n) or symbol name of the variable mapping to get.</param>
        /// <returns>Interface of the mapping with the specified name.</returns>
        IXaMeasurementVariableMappingMP IXaMeasurementVariableMappingsMP.Item(object Index)
        {
            if (m_STAInvoker.InvokeRequired)
            {
                STAInvoker.STACallWrapper<IXaMeasurementVariableMappingMP, object> wrapper =
                    ((IXaMeasurementVariableMappingsMP)this).Item;
                return m_STAInvoker.Call(wrapper, Index);
            }

            using (new AutomationFlag(true))
            {
                if (!this.IsValid)
                {
                    throw new COMException("Object is invalid.");
                }

                // Index may be a symbol name string or anything Convert.ToInt32 accepts.
                return ((IXaMeasurementVariableMappingsMPInternal)this).Item(Index);
            }
        }
        #endregion

        private bool IsValid
        {
            get
            {
                // False only after Owner_Disposing has cleared Owner, or if the wrapper was built
                // with a null owner.
                return Owner != null;
            }
        }

        private void EstablishDisposingHandling()
        {
            if (Owner != null && Owner is IDisposingProvider)
            {
                ((IDisposingProvider)Owner).Disposing += new EventHandler(this.Owner_Disposing);
            }
        }

        /// <summary>
        /// Removing a new delegate works because delegates compare equal by target and method.
        /// Unsubscribing first keeps the now-detached wrapper from being referenced by the owner's
        /// event.
        /// </summary>
        private void Owner_Disposing(object sender, EventArgs e)
        {
            ((IDisposingProvider)Owner).Disposing -= new EventHandler(this.Owner_Disposing);
            // From here on IsValid is false, and InternalObject returns null.
            Owner = null;
        }

        #region IInternalObjectProvider
        /// <summary>
        /// Gives internal code the wrapped collection; it is null after the owner was disposed.
        /// </summary>
        object IInternalObjectProvider.InternalObject
        {
            get { return Owner; }
        }
        #endregion

        #region Implementation of IXaMeasurementVariableMappingsMPInternal
        IXaMeasurementVariableMappingMP IXaMeasurementVariableMappingsMPInternal.Add(string name, string platformName,
            string variableName)
        {
            // This call sits outside the try block, so the exception it throws when the trigger is
            // active reaches the caller unchanged instead of being turned into an
            // ArgumentException.
            TriggerAutomation.ThrowExceptionWhenActive(Owner.Parent);
            IXaMeasurementVariableMappingMP result;
            try
            {
                // Any failure here is caught below and becomes an ArgumentException, for example a
                // platform name that cannot be resolved to an id.
                string platformID = ServiceAccess.GetService<IPlatformNameProvider>().GetPlatformID(platformName);

                // The owner takes the variable name before the platform id, unlike the public
                // argument order.
                var mapping = Owner.Add(name, variableName, platformID);
                if (mapping != null)
                {
                    result = new VariableMappingAutomationMP(mapping);
                }
                else
                {
                    // This is thrown inside the try block, so the catch below replaces it with
                    // another ArgumentException.
                    throw new ArgumentException();
                }
            }
            catch (Exception)
            {
                // Catches every exception type and drops the original message and cause.
                throw new ArgumentException();
            }

            return result;
        }

        IXaMeasurementVariableMappingMP IXaMeasurementVariableMappingsMPInternal.Item(object index)
        {
            try
            {
                // With a string index, First returns the first mapping with that exact SymbolName.
                // When none matches, First throws InvalidOperationException, which the catch below
                // turns into an ArgumentException.
                if (index is string)
                {
                    return
                        new VariableMappingAutomationMP(
                            Owner.First(p => p.SymbolName == (string)index));
                }
                else
                {
                    // Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. A
                    // null index becomes 0. An object that cannot be converted throws
                    // InvalidCastException, which is caught below.
                    return new VariableMappingAutomationMP(Owner.Item(Convert.ToInt32(index)));
                }
            }
            catch (SystemException)
            {
                throw new ArgumentException();
            }
        }
        #endregion

        #region VariableMappingsBaseAutomation
        /// <summary>
        /// Creates a variable mapping automation object for a given variable mapping
        /// </summary>
        /// <param name="owner">Variable mapping</param>
        /// <returns>IXaMeasurementVariableMappingMP</returns>
        protected override object CreateVariableMappingAutomationObject(IPlatformTriggerVariableMapping owner)
        {
            // Called by the base class's enumerator once for each mapping in Owner.
            return new VariableMappingAutomationMP(owner);
        }

        #endregion
    }
}
