/*
 * Holds one mapping between a symbol name used in a trigger condition and the unique name of a
 * measurement signal, and lives inside a mappings collection whose parent trigger owns the
 * condition text. Renaming the symbol rewrites matching identifiers in that condition. Changes and
 * removal mark the experiment and the raster container as modified. The indexer reports a symbol
 * name that occurs more than once in the collection. Parent must be set before either name is
 * assigned, because both setters go through Parent.Parent.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using torneTec.Common.Types.Utilities;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.DaqTCC;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.PlatformServices;
using System.ComponentModel;
using torneTec.Common.ExtensibleContextMenus;

namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// This class represets an trigger variable mapping.
    /// </summary>
    class PlatformTriggerVariableMapping : IPlatformTriggerVariableMapping, IDataErrorInfo, IContextMenuCreator
    {
        /// <summary>
        /// name of the signal
        /// </summary>
        private string symbolName;

        /// <summary>
        /// unique name of the signal
        /// </summary>
        private string uniqueName;        

        /// <summary>
        /// Constructor to initialize the instance.
        /// </summary>
        /// <param name="parent"></param>
        public PlatformTriggerVariableMapping(PlatformTriggerVariableMappings parent)
        {
            this.Parent = parent;
        }

        /// <summary>
        /// The mapping collection this mapping belongs to.
        /// </summary>
        [Browsable(false)]
        public PlatformTriggerVariableMappings Parent { get; set; }

        /// <summary>
        /// Represents whether the mapping is selected.
        /// </summary>
        [Browsable(false)]
        public bool IsSelected { get; set; }
  
        /// <summary>
        /// Sets the name of the symbol. And raises property Changed event if 
        /// new value is set.
        /// </summary>                      
        [Browsable(false)]
        public string SymbolName
        {
            get
            {
                return this.symbolName;
            }
            set
            {
                string newCondition = string.Empty;
                // When the name is unchanged, newCondition stays empty and the condition is left
                // as it is, but the modified flags below are still raised.
                if (this.SymbolName != value)
                {
                    string condition = this.Parent.Parent.Condition;
                    string[] snippets;

                    // The condition is rewritten only if it validates; otherwise only the stored
                    // name changes.
                    if (DsDaqTCCWrapper.ValidateCondition(condition, out snippets))
                    {
                        // The lookbehind keeps letters that follow a digit from counting as an
                        // identifier, so the "e5" in "2e5" is not renamed.
                        Regex r = new Regex(@"(?<![0-9])[a-zA-Z_][a-zA-Z_0-9]*");
                        // Each identifier must equal the old name as a whole; symbolName is not
                        // yet assigned here. Example: renaming "a" to "x" turns "a > 1 && ab < 2"
                        // into "x > 1 && ab < 2".
                        var f = new MatchEvaluator(m => m.ToString() == this.SymbolName ? value : m.ToString());
                        newCondition = r.Replace(condition, f);
                    }
                }

                this.symbolName = value;
                if (newCondition != string.Empty)
                {
                    this.Parent.Parent.Condition = newCondition;
                }

                // Raised on every assignment, even when the value did not change.
                ProjectExperiment.Instance.SetExperimentModified();
                this.Parent.Parent.SetRasterContainerModified();
            }
        }
      
        /// <summary>
        /// To Remove the variable.
        /// </summary>
        public void Remove()
        {
            // If this empties the collection, its change handler resets its PlatformName to empty.
            this.Parent.Remove(this);
            ProjectExperiment.Instance.SetExperimentModified();
            this.Parent.Parent.SetRasterContainerModified();
        }

        public void SelectInVariableBrowser()
        {
         
            var variables = this.Parent;
            if (variables != null)
            {
                var serializer = ((ISignalIdentifierReader)ServiceAccess.GetService<IVariablesManagement>().IdentifierSerializer);
                // The identifier text is the platform display name, then "()://", then the unique
                // name; if it does not deserialize, nothing is selected.
                SignalIdentifier signalIdentifier = serializer.Deserialize(variables.PlatformDisplayName + "()://" + this.UniqueName);
                if (signalIdentifier != SignalIdentifier.Invalid)
                {
                    MeasurementSignalList.Instance.SelectInVariableBrowser(signalIdentifier.VariableIdentifier);
                }
            }
        }
        [Browsable(false)]
        public string UniqueName
        {
            get
            {
                return this.uniqueName;
            }
            set
            {
                // Unlike SymbolName, nothing is marked as modified when the value is the same.
                if (value != this.uniqueName)
                {
                    this.uniqueName = value;
                    ProjectExperiment.Instance.SetExperimentModified();
                    this.Parent.Parent.SetRasterContainerModified();
                }
            }

        }

        /// <summary>
        /// Implements <see cref="IDataErrorInfo"/>.
        /// </summary>
        public string Error
        {
            get
            {
                // There is no object-level error; per-property errors come from the indexer.
                return string.Empty;
            }
        }

        /// <summary>
        /// used for unique symbol name check
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                if(columnName == "SymbolName")
                {
                    // This mapping counts itself, so more than one match means a duplicate, and
                    // every mapping sharing that name reports the error.
                    if (Parent.Count(mapping => mapping.SymbolName == this.SymbolName) > 1)
                    {
                        result = Properties.Resources.stringSymbolNameExists;
                    }
                }

                return result;
            }
        }

        public void CreateContextMenu(IExtensibleMenuItems items)
        {
            PlatformTriggerVariableMappingContextMenu.Create(items, this);
        }
    }                
}
