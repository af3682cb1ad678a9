using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.PlatformServices;
using torneTec.Common.Types.Utilities;
using torneTec.Common.ExceptionHandling;
using torneTec.Common.BasicVarDesc;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.Common.DaqTCC;
using System.Linq;
using torneTec.Common.MessageHandler;
using torneTec.MeasurementConfiguration.Messages;

namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// This class represents the list of signals or local variables that is linked to a trigger.
    /// </summary>
    internal class PlatformTriggerVariableMappings : ObservableCollection<IPlatformTriggerVariableMapping>, IPlatformTriggerVariableMappings, IDropSupport
    {
        /// <summary>   
        /// Variable to hold the instance of this class.
        /// </summary>
        private readonly PlatformTrigger parent;
        
        /// <summary>
        /// drag and drop mode
        /// </summary>
        private DragDropEffects effect;
        /// <summary>
        /// name of the platform on which the mapped variables are supported
        /// </summary>
        private string platformName = string.Empty;

        /// <summary>
        /// Constructor to initialize.
        /// </summary>
        /// <param name="parent">The problem trigger.</param>        
        public PlatformTriggerVariableMappings(PlatformTrigger parent)
        {
            this.parent = parent;
            // Clears the bound platform once the collection becomes empty, so the next added
            // mapping can bind a different one.
            this.RegisterCollectionChanged(this.OnMappingsCollectionChanged);
        }

        /// <summary>
        /// Updates the device platform name if the mapping collection is empty.
        /// </summary>
        /// <param name="sender"><see cref="PlatformTriggerVariableMappings"/> mapping collection.</param>
        /// <param name="e">Event arguments.</param>
        private void OnMappingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.Count == 0) 
            {
                this.PlatformName = string.Empty;
            }
        }

        /// <summary>
        /// Provides access to the related <see cref="PlatformTrigger"/>.
        /// </summary>
        public PlatformTrigger Parent
        {
            get
            {
                return this.parent;
            }
        }

        /// <summary>
        /// Returns wether exactly one element of this collection is selected.
        /// </summary>
        public bool IsSingleItemSelected
        {
            get
            {
                // Mappings of other IPlatformTriggerVariableMapping types are not counted.
                return this.OfType<PlatformTriggerVariableMapping>()
                      .Count<PlatformTriggerVariableMapping>(mapping => mapping.IsSelected) == 1;
            }
        }

        /// <summary>
        /// Sets the name of the platform on which the mapped variables are supported with the first element added to this collection.
        /// </summary>
        [Browsable(false)]
        public string PlatformName
        {
            get
            {
                return this.platformName;
            }
            set
            {
                this.platformName = value;
            }
        }

        /// <summary>
        /// Returns the name of the platform that is shown to the user.
        /// </summary>
        public string PlatformDisplayName
        {
            get
            {
                var platformNameProvider = ServiceAccess.GetService<IPlatformNameProvider>();
                // Without the name provider service, the internal platform name is shown.
                if (platformNameProvider == null)
                {
                    return this.PlatformName;
                }
                return platformNameProvider.GetPlatformDisplayName(this.PlatformName);
            }
        }

        /// <summary>
        /// Checks whether mapped variables can be used on the specified platform
        /// </summary>
        /// <param name="platformNameCheck">the name of the platform as given in the variable description file</param>
        /// <returns>true or false</returns>
        private bool CanBeUsedWithPlatform(string platformNameCheck)
        {
            bool result = false;
            // The platform three parent levels up decides which variables may be mapped.
            var platform = this.Parent.Parent.Parent;
            if (platform != null)
            {
                // On a multi-platform, the named sub-platform must exist and this collection must
                // be unbound or already bound to that sub-platform.
                if (platform is MpPlatform mpPlatform)
                {
                    platform = mpPlatform.Platforms.FirstOrDefault(p => p.Name == platformNameCheck);
                    if (platform != null && platform.Name == platformNameCheck)
                    {
                        if (this.PlatformName == platformNameCheck || this.PlatformName == string.Empty)
                        {
                            result = true;
                        }
                    }

                    // While ConfiguringPlatform is set, every name is accepted on a
                    // multi-platform, overriding the checks above.
                    if (MeasurementSignalList.Instance.Serializer.ConfiguringPlatform)
                    {
                        result = true;
                    }
                }
                else if (platform.Name == platformNameCheck)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Adds a variable that is used in the trigger condition.
        /// </summary>
        /// <param name="symbolName">The name used in conditions.</param>
        /// <param name="uniqueName">The unique name of the measurement variable.</param>
        /// <param name="platformId">the platform name that is used in the variable description</param>
        /// <returns>The added <see cref="IPlatformTriggerVariableMapping"/>.</returns>
        public IPlatformTriggerVariableMapping Add(string symbolName, string uniqueName, string platformId)
        {
            PlatformTriggerVariableMapping variableMapping = null;

            // Check if the variable is Excludable
            bool isVariableExcludable = true;
            // Skip checking this when opening old experiments
            if (!MeasurementSignalList.Instance.Serializer.ConfiguringPlatform)
            {
                var vardescFile = VoCoordinator.GetVariableDescription(platformId);
                var variable = vardescFile.VarDescWrapper.Variables.Item(uniqueName);
                isVariableExcludable = variable != null && IsValidVariable(variable);
            }

            if (isVariableExcludable && IsValidSymbolName(symbolName) && CanBeUsedWithPlatform(platformId))
            {
                // The first accepted add binds the collection to its platform, even when a
                // duplicate below then stops the mapping from being added.
                if (this.PlatformName == string.Empty)
                {
                    this.PlatformName = platformId;
                }

                // Both the unique name and the symbol must be unused. Otherwise no new mapping is
                // created and null is returned.
                if (FindByUniqueName(uniqueName) == null && FindBySymbol(symbolName) == null)
                {
                    variableMapping = new PlatformTriggerVariableMapping(this);
                    variableMapping.SymbolName = symbolName;
                    variableMapping.UniqueName = uniqueName;
                    this.Add(variableMapping);
                }
                else
                {
                    // a variable is dragged into the raster group exclude list and this variable is already used 
                    // in an trigger condition but the alias name is not used in the condition -> 
                    // exclude the already existing variable and include it again so that it appears 
                    // in the bottom of the list
                    // The Alias remains the same because the user has no chance to change it. 
                    // Since no alias is given within the drag and drop. Using the variable name is a convenient solution 
                    // so far.
                    if (string.IsNullOrEmpty(Parent.Condition) && FindByUniqueName(uniqueName) != null)
                    {
                        IPlatformTriggerVariableMapping var = FindByUniqueName(uniqueName);
                        Remove(var);
                        // This is the collection's own Add(T), not this overload, so no validation
                        // runs.
                        Add(var);
                    }
                }
            }

            return variableMapping;
        }

        /// <summary>
        /// Finds a variable mapping for the symbol name.
        /// </summary>
        /// <param name="symbolName">The name used for the variable in conditions.</param>
        /// <returns>Variable mapping found for the symbol name, or null.</returns>
        public IPlatformTriggerVariableMapping FindBySymbol(string symbolName)
        {
            return this.FirstOrDefault(o => o.SymbolName == symbolName);
        }

        /// <summary>
        /// Finds a variable mapping for the unique name.
        /// </summary>
        /// <param name="uniqueName">The unique name of the measurement variable.</param>
        /// <returns>Variable mapping found for the unique name, or null.</returns>
        public IPlatformTriggerVariableMapping FindByUniqueName(string uniqueName)
        {
            return this.FirstOrDefault(o => o.UniqueName == uniqueName);
        }

        /// <summary>
        /// Provides the variable mapping for an index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The found variable mapping.</returns>
        public IPlatformTriggerVariableMapping Item(int index)
        {
            return this[index];
        }

        public string UnifyAliasName(string aliasName)
        {
            // Each character is kept only if "X" plus that character parses as one snippet equal
            // to itself; any other character becomes '_'.
            StringBuilder aliasBuilder = new StringBuilder(aliasName.Length);
            foreach (char letter in aliasName)
            {
                string[] snippets;
                bool isValidLetter = DsDaqTCCWrapper.ValidateCondition("X" + letter, out snippets) && snippets.Length == 1 && snippets[0] == "X" + letter;
                // Only the first character is tested for a digit, so "3x" yields "_x" if 'x'
                // passes the check.
                if (aliasBuilder.Length == 0 && char.IsDigit(letter)) // name cannot start with digits, but can contain digits
                {
                    isValidLetter = false;
                }
                char newChar = isValidLetter ? letter : '_';
                aliasBuilder.Append(newChar);
            }
            string result = aliasBuilder.ToString();
            string temp = result;
            // The suffix is appended to the base each time, not stacked: if "a" and "a_1" are
            // taken, the result is "a_2".
            for (int i = 1; FindBySymbol(result) != null; ++i)
            {
                // alias given is already in use, make sure its unique
                result = temp + "_" + i;
            }
            return result;
        }
        /// <summary>
        /// Tells whether aliasName is usable
        /// </summary>
        /// <param name="symbolName"></param>
        /// <returns></returns>
        public bool IsValidSymbolName(string symbolName)
        {
            string[] snippets;
            // A symbol is valid only when the whole name parses as exactly one snippet identical
            // to the input.
            if (DsDaqTCCWrapper.ValidateCondition(symbolName, out snippets) && snippets.Length == 1 && snippets[0] == symbolName)
                return true;
            return false;
        }

        /// <summary>
        /// Checks whether a given variable can be used by the raster group to include it as a trigger condition variable
        /// </summary>
        /// <param name="variable">the variable to check</param>
        /// <returns>true or false</returns>
        public bool IsValidVariable(IVDVariable variable)
        {
            // Virtual variables are always rejected.
            bool isValidVariable = !(variable is IVDVirtualVariable);

            if (isValidVariable)
            {
                // Inside a raster group, the variable's description name must equal the variable
                // description file name of one of the group's rasters. Outside a group, any
                // non-virtual variable passes.
                if (this.Parent.Raster is InternalInterfaces.IRasterGroupInternal rasterGroup && variable != null)
                {
                    var platformNames = rasterGroup.Rasters.OfType<Raster>().Select(r => r.Platform.VariableDescriptionFileName);
                    string currentName = variable.VariableDescription.Information.Name;
                    isValidVariable = platformNames.Contains(currentName);
                }
            }
            return isValidVariable;
        }

        /// <summary>
        /// Called when drag enters element.
        /// </summary>
        /// <param name="sender">The variable collection adapter.</param>
        /// <param name="args">The dragged variable identifiers.</param>
        /// <returns>drag and drop effects</returns>
        public DragDropEffects OnDragEnter(object sender, object args)
        {
            // The result is reset on every enter and cached for OnDragOver and OnDragLeave. Move
            // requires at least one dragged variable, and every one of them must be usable on this
            // platform.
            this.effect = DragDropEffects.None;
            var variableIdentifiers = MeasurementSignalList.GetDraggedVariables(args).Select(si => si.VariableIdentifier);
            if (variableIdentifiers.Any() && variableIdentifiers.All(v => this.CanBeUsedWithPlatform(MeasurementSignalList.Instance.GetPlatformName(v))))
            {
                this.effect = DragDropEffects.Move;
            }
            return this.effect;
        }

        /// <summary>
        /// Called when drag moves outside element.
        /// </summary>
        /// <param name="sender">The variable collection adapter.</param>
        /// <param name="args">The dragged variable identifiers.</param>
        /// <returns>The drag effect occured.</returns>
        public DragDropEffects OnDragLeave(object sender, object args)
        {
            return this.effect;
        }

        /// <summary>
        /// Called when drag moves over element.
        /// </summary>
        /// <param name="sender">The variable collection adapter.</param>
        /// <param name="args">The dragged variable identifiers.</param>
        /// <returns>The drag effect occured.</returns>
        public DragDropEffects OnDragOver(object sender, object args)
        {
            return this.effect;
        }

        /// <summary>
        /// creates an alias name
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        private string CreateAliasName(IVDVariable v)
        {
            IVDBase variableBase = v;
            // Walks up to the nearest block group, so a variable "v" in group "G" gets the alias
            // "G/v" and one without a named group keeps "v".
            while (!(variableBase is IVDBlockGroup) && variableBase != null)
            {
                variableBase = variableBase.Parent;
            }

            IVDBlockGroup variableGroup = variableBase as IVDBlockGroup;

            if (variableGroup != null && !string.IsNullOrEmpty(variableGroup.Name))
            {
                return variableGroup.Name + "/" + v.Name;
            }
            else
            {
                return v.Name;
            }
        }

        /// <summary>
        /// Called when mouse button is released over element.
        /// </summary>
        /// <param name="sender">The variable collection adapter.</param>
        /// <param name="args">The dragged variable identifiers.</param>
        public void OnDrop(object sender, object args)
        {
            var vm = ServiceAccess.GetService<IVariablesManagement>();
            // Identifiers that cannot be resolved to a variable are dropped. The query is
            // deferred, so it runs again on each enumeration below.
            var variableIdentifiers = MeasurementSignalList.GetDraggedVariables(args).Select(si =>
            {
                var identifierConverter = vm.IdentifierConverter;
                var variableIdentifier = si.VariableIdentifier;
                if (identifierConverter.TryResolve(ref variableIdentifier, out IVariable variable))
                {
                    return vm.VarDescWrapperConverter.GetLegacyForModern(variable);
                }
                return null;
            }).Where(v => v != null);

            IEnumerable<IVDVariable> notSupportedVariables = Enumerable.Empty<IVDVariable>();
            if (this.Parent.Raster is InternalInterfaces.IRasterGroupInternal rasterGroup)
            {
                // Only a raster group filters variables; otherwise the unsupported set stays empty
                // and every variable is offered to Add.
                notSupportedVariables = variableIdentifiers.Where(v => !IsValidVariable(v));
                if (notSupportedVariables.Any())
                {
                    // The message lists each rejected variable's unique name on its own line.
                    string displayableIdentifiers = string.Join("\n", notSupportedVariables.Select(v => v.UniqueName));
                    Messages.VariablesNotSupportedByRaster message = new Messages.VariablesNotSupportedByRaster(rasterGroup.Name, displayableIdentifiers);
                    IMessage parentMessage = MessageHandlerAccess.MessageHandler.SubmitMessage(message, null, null);
                    // there is no information if the message has been displayed
                    MessageHandlerAccess.MessageHandler.DisplayMessages(parentMessage, null, Properties.Resources.stringDisplayModuleName);
                }
            }

            foreach (var v in variableIdentifiers.Except(notSupportedVariables))
            {
                IVariable variable = vm.VarDescWrapperConverter.GetModernForLegacy(v);
                var platformName = MeasurementSignalList.Instance.GetPlatformName(variable);
                string aliasName = this.CreateAliasName(v);
                // Add may still refuse a variable, for example for a duplicate or the wrong
                // platform; it then returns null and the drop skips it silently.
                this.Add(this.UnifyAliasName(aliasName), v.UniqueName, platformName);
            }
        }
    }
}
