using System;
using System.Collections;
using System.Linq;
using torneTec.Common.Automation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
    /// <summary>
    /// Base variable mapping automation object containing common implementation.
    /// </summary>
    public abstract class VariableMappingsBaseAutomation : IXaMeasurementVariableMappingsBaseInternal
    {
        /// <summary>
        /// Owner has an internal setter so a derived wrapper can clear it when the owner is
        /// disposed.
        /// </summary>
        internal VariableMappingsBaseAutomation(PlatformTriggerVariableMappings owner)
        {
            Owner = owner;
        }

        #region Properties
        internal PlatformTriggerVariableMappings Owner { get; set; }
        #endregion

        #region Implementation of IXaMeasurementVariableMappingsBaseInternal
        /// <summary>
        /// Checks for the existence of the mapping with the specified name.
        /// </summary>
        /// <param name="name">Name of the mapping to be tested for existence.</param>
        /// <returns>true if the mapping is existing, false otherwise.</returns>
        bool IXaMeasurementVariableMappingsBaseInternal.Contains(string name)
        {
            // Linear scan with ordinal, case-sensitive comparison of symbol names.
            return Owner.Any(p => p.SymbolName == name);
        }

        /// <summary>
        /// Gets the count of the connected platform variables.
        /// </summary>
        int IXaMeasurementVariableMappingsBaseInternal.Count
        {
            get { return Owner.Count; }
        }

        /// <summary>
        /// Gets the enumerator of the connected variable mappings.
        /// </summary>
        /// <returns>Enumerator of mapped variables.</returns>
        IEnumerator IXaMeasurementVariableMappingsBaseInternal.GetEnumerator()
        {
            // The cast uses as, so an element that is not a mapping reaches the factory as null.
            return new AutomationEnumerator(Owner,
                (obj) => { return CreateVariableMappingAutomationObject(obj as IPlatformTriggerVariableMapping); });
        }

        /// <summary>
        /// Removes all variable mappings that are connected with the platform.
        /// </summary>
        void IXaMeasurementVariableMappingsBaseInternal.RemoveAll()
        {
            // The active check runs before Clear, so a refused call leaves the mappings untouched.
            TriggerAutomation.ThrowExceptionWhenActive(Owner.Parent);
            Owner.Clear();
        }
        #endregion

        #region Virtual Functions

        /// <summary>
        /// Creates the variable mapping automation object.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns>an object of type IXaMeasurementVariableMappingBase</returns>
        protected abstract object CreateVariableMappingAutomationObject(IPlatformTriggerVariableMapping owner);

        #endregion
    }
}
