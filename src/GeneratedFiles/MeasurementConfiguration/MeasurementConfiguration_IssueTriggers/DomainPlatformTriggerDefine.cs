/*
 * Represents one define of a platform trigger, pairing a fixed symbol name used in the trigger
 * condition with a variable URI. As in the trigger, edits are not applied locally. The SymbolName
 * and Uri setters and Remove send commands through DomainAdapter, addressed by the Id reached
 * through Parent.Parent together with the current symbol name, while DoSetUri changes the stored
 * URI. The URI is also decoded through the variables-management serializer to show a path and to
 * select the variable in a browser.
 */
using System;
using System.ComponentModel;
using System.Linq;
using torneTec.Common.Automation;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Helpers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Properties;


namespace torneTec.MeasurementConfiguration.Manager
{
    /// <summary>
    /// Implementation of mapping clases
    /// </summary>
    internal class DomainPlatformTriggerDefine : IDomainPlatformTriggerDefine, IDataErrorInfo, IContextMenuCreator
    {
        #region Private variables

        private readonly DomainAdapter domainAdapter;
        private readonly MeasurementSignalList measurementSignalList;
        private readonly IVariablesManagement variablesManagement;
        /// <summary>
        /// Readonly, so a define never changes its own symbol name; the SymbolName setter only
        /// dispatches a rename command.
        /// </summary>
        private readonly string symbolName;
        /// <summary>
        /// Written only by the constructor and DoSetUri; the Uri setter dispatches a command
        /// instead.
        /// </summary>
        private string uri;

        #endregion Private variables

        #region Constructor

        public DomainPlatformTriggerDefine(
            DomainPlatformTriggerDefines parent,
            string symbolName,
            string uri,
            DomainAdapter domainAdapter,
            MeasurementSignalList measurementSignalList,
            IVariablesManagement variablesManagement)
        {
            Parent = parent;
            this.symbolName = symbolName;
            this.uri = uri;
            this.domainAdapter = domainAdapter;
            this.measurementSignalList = measurementSignalList;
            this.variablesManagement = variablesManagement;
        }

        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Gets or sets the mapping's parent, i.e. the list of mappings.
        /// </summary>
        [Browsable(false)]
        public DomainPlatformTriggerDefines Parent
        {
            get;
            set;
        }

        [Browsable(false)]
        public bool IsSelected
        {
            get;
            set;
        }

        [Browsable(false)]
        public string VariablePath
        {
            get
            {
                // Prefers the unique name taken from the URI and falls back to the variable
                // mapping part when that is null or empty.
                IVariableUrnSerializer serializer = this.variablesManagement.VariableUriSerializer;
                string path = serializer.ExtractUniqueName(Uri);

                if (String.IsNullOrEmpty(path))
                {
                    path = serializer.ExtractVariableMapping(Uri);
                }

                return path;
            }
        }

        [Browsable(false)]
        public string SymbolName
        {
            get => this.symbolName;
            set
            {
                // The command names the define by its current symbol and carries the new one,
                // using the dispatch overload typed with DefineDto. A rejection throws only under
                // automation.
                RenamePlatformTriggerDefineSymbolNameCommand command = new(this.Parent.Parent.Id, SymbolName, value);
                if ((!this.domainAdapter.DispatchApplicationCommand<RenamePlatformTriggerDefineSymbolNameCommand, DefineDto>(command)) && AutomationFlag.IsAutomated)
                {
                    throw new ArgumentException();
                }
            }
        }

        #endregion Public Properties

        public void Remove()
        {
            RemovePlatformTriggerDefineCommand command = new(this.Parent.Parent.Id, SymbolName);
            // A rejected removal throws whether or not automation is active.
            if (!this.domainAdapter.DispatchApplicationCommand(command))
            {
                throw new ArgumentException();
            }
        }

        public void SelectInBrowser()
        {
            // Does nothing when there is no parent or when the URI does not deserialize to a valid
            // identifier.
            if (Parent != null)
            {
                SignalIdentifier identifier = this.variablesManagement.VariableUriSerializer.Deserialize(Uri);
                if (identifier != SignalIdentifier.Invalid)
                {
                    // A variable with a mapping name is shown in the mapping browser; any other
                    // variable is shown in the variable browser.
                    if (identifier.VariableIdentifier.VariableMappingName != null)
                    {
                        this.measurementSignalList.SelectInMappingBrowser(identifier.VariableIdentifier);
                    }
                    else
                    {
                        this.measurementSignalList.SelectInVariableBrowser(identifier.VariableIdentifier);
                    }
                }
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets the URI of the mapping.
        /// </summary>
        [Browsable(false)]
        public string Uri
        {
            get => this.uri;
            set
            {
                // Parent and its Parent must be set, because the command is addressed through
                // them; a rejection throws only under automation.
                SetPlatformTriggerDefineUriCommand command = new(this.Parent.Parent.Id, SymbolName, value);
                if ((!this.domainAdapter.DispatchApplicationCommand(command)) && AutomationFlag.IsAutomated)
                {
                    throw new ArgumentException();
                }
            }
        }

        #endregion Public Properties

        #region IDataErrorInfo Member

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        public string Error => string.Empty;

        /// <summary>
        /// Gets the error message for the property or column with the supplied name.
        /// </summary>
        /// <param name="columnName">[in] error index (name of property or column).</param>
        /// <returns>Returns the error messages as string.</returns>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                // The count includes this define itself, so more than one match means another
                // define uses the same symbol. For example, symbols A, B, A flag both A entries.
                // Parent must be set when SymbolName is validated.
                if ((columnName == "SymbolName") && (Parent.Count(mapping => mapping.SymbolName == SymbolName) > 1))
                {
                    result = Resources.stringSymbolNameExists;
                }
                return result;
            }
        }

        #endregion IDataErrorInfo Member

        #region IContextMenuCreator

        /// <summary>
        /// Fills the given extensible context menu items with internal items. (IContextMenuCreator)
        /// </summary>
        /// <param name="items"></param>
        public void CreateContextMenu(Common.ExtensibleContextMenus.IExtensibleMenuItems items)
        {
            DomainPlatformTriggerDefineContextMenu.Create(items, this);
        }

        #endregion IContextMenuCreator

        /// <summary>
        /// Stores the URI without dispatching or raising a notification; the trigger's
        /// UpdateDefines calls it when an existing symbol's URI differs.
        /// </summary>
        internal void DoSetUri(string uri)
        {
            this.uri = uri;
        }
    }
}
