/*
 * Keeps the list of symbol-to-variable defines that belong to one platform trigger and lets the
 * user add defines by dragging variables onto it. Adding goes out as an application command
 * through the domain adapter, while the list itself changes only in DoAdd and DoRemove, which also
 * flag the experiment and the parent's raster container as modified. Each symbol name comes from
 * UnifyAliasName, which replaces characters the DAQ condition parser rejects and adds a numeric
 * suffix until the name is unique in this list.
 */
namespace torneTec.MeasurementConfiguration.Manager;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

using torneTec.Common.Collections;
using torneTec.Common.DaqTCC;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

internal class DomainPlatformTriggerDefines : ObservableCollection<IDomainPlatformTriggerDefine>, IDomainPlatformTriggerDefines, IDropSupport
{
    #region Constructors and Destructors

    public DomainPlatformTriggerDefines(
        DomainPlatformTrigger parent,
        DomainAdapter domainAdapter,
        MeasurementSignalList measurementSignalList,
        ControlDesk.VariablesManagementInterfaces.IVariablesManagement variablesManagement)
    {
        this.Parent = parent;
        this.domainAdapter = domainAdapter;
        this.measurementSignalList = measurementSignalList;
        this.variablesManagement = variablesManagement;
    }

    #endregion

    #region Public Properties

    public DomainPlatformTrigger Parent { get; }

    /// <summary>
    /// Only items of the concrete DomainPlatformTriggerDefine type count, so other implementations
    /// of the interface are never treated as selected.
    /// </summary>
    public bool IsSingleItemSelected => this.OfType<DomainPlatformTriggerDefine>().Count(mapping => mapping.IsSelected) == 1;

    #endregion

    #region Implemented Interfaces

    #region IDomainPlatformTriggerDefines

    /// <summary>
    /// The define is not inserted here: the collection changes only in DoAdd, and a rejected
    /// command surfaces as ArgumentException.
    /// </summary>
    public void Add(string symbolName, string uri)
    {
        AddPlatformTriggerDefineCommand command = new AddPlatformTriggerDefineCommand(this.Parent.Id, symbolName, uri);

        if (!this.domainAdapter.DispatchApplicationCommand<AddPlatformTriggerDefineCommand, DefineDto>(command))
        {
            throw new ArgumentException();
        }
    }

    public IDomainPlatformTriggerDefine? FindBySymbol(string symbolName)
    {
        return this.FirstOrDefault(o => o.SymbolName == symbolName);
    }

    public IDomainPlatformTriggerDefine? FindByUri(string uri)
    {
        return this.FirstOrDefault(o => o.Uri == uri);
    }

    public IDomainPlatformTriggerDefine Item(int index)
    {
        return this[index];
    }

    /// <summary>
    /// Returns a name of the same length as the input unless a suffix is needed; an empty alias
    /// gives an empty name, which is then checked for uniqueness like any other.
    /// </summary>
    public string UnifyAliasName(string aliasName)
    {
        StringBuilder unifiedName = new StringBuilder(aliasName.Length);
        foreach (char character in aliasName)
        {
            // Each character is checked as part of a short identifier, so a digit is judged by its
            // place inside a name rather than on its own.
            string singleCharAlias = "X" + character; // catch "X" prefix for leading digits
            // A character is kept only if the parser accepts the two-character string and returns
            // it unchanged as its single substring; anything else becomes '_'.
            bool isValidChar = DsDaqTCCWrapper.ValidateCondition(singleCharAlias, out string[] substrings) &&
                substrings.Length == 1 && substrings[0] == singleCharAlias;

            // Every character appends exactly one character, so an empty builder means this is the
            // first character: a leading '7' in "7abc" becomes '_'.
            if (unifiedName.Length == 0 && char.IsDigit(character))
            {
                isValidChar = false;
            }

            char unifiedChar = isValidChar ? character : '_';
            unifiedName.Append(unifiedChar);
        }

        string unifiedNameCandidate = unifiedName.ToString();
        string unifiedNameCandidateBase = unifiedNameCandidate;
        int index = 1;
        // Uniqueness is checked only against defines already in this list; if "speed" and
        // "speed_1" exist, the loop tries "speed_1" and then returns "speed_2".
        while (this.FindBySymbol(unifiedNameCandidate) != null)
        {
            unifiedNameCandidate = unifiedNameCandidateBase + "_" + index;
            index++;
        }

        return unifiedNameCandidate;
    }

    #endregion

    #region IDropSupport

    public DragDropEffects OnDragEnter(object? sender, object args)
    {
        // The effect is worked out once when the drag enters and then reused by DragOver and
        // DragLeave, which do not inspect their arguments.
        this.effect = MeasurementSignalList.GetDraggedVariables(args).Any() ? DragDropEffects.Copy : DragDropEffects.None;
        return this.effect;
    }

    public DragDropEffects OnDragLeave(object? sender, object? args)
    {
        return this.effect;
    }

    public DragDropEffects OnDragOver(object? sender, object args)
    {
        return this.effect;
    }

    /// <summary>
    /// Uses the group of the parent variable when there is one, giving "Group/Name", or just the
    /// variable name when the group name is empty.
    /// </summary>
    private string CreateAliasName(IVariable variable)
    {
        var parentVariable = variable.ParentVariable ?? variable;
        if (!string.IsNullOrEmpty(parentVariable.ParentGroup.Name))
        {
            return parentVariable.ParentGroup.Name + "/" + variable.Name;
        }
        return variable.Name;
    }

    public void OnDrop(object? sender, object? args)
    {
        // A variable mapping name is used as the alias when present; otherwise the identifier is
        // resolved to build a group-qualified alias, and variables that cannot be resolved are
        // skipped. An Add that throws stops the remaining variables of the drop.
        foreach (var variable in MeasurementSignalList.GetDraggedVariables(args))
        {
            if (variable.VariableIdentifier.VariableMappingName != null)
            {
                string variableMappingName = variable.VariableIdentifier.VariableMappingName;
                string uri = this.variablesManagement.VariableUriSerializer.Serialize(variable.VariableIdentifier);
                this.Add(UnifyAliasName(variableMappingName), uri);
            }
            else if (this.variablesManagement.IdentifierConverter.TryResolve(variable.VariableIdentifier, out IVariable? result))
            {
                string aliasName = CreateAliasName(result);
                string uri = this.variablesManagement.VariableUriSerializer.Serialize(variable.VariableIdentifier);
                this.Add(UnifyAliasName(aliasName), uri);
            }
        }
    }

    #endregion

    #endregion

    #region Miscellaneous

    internal void DoAdd(string symbolName, string uri)
    {
        // Creates the local item and marks both the experiment and the owning trigger's raster
        // container as changed, so the modification is tracked.
        DomainPlatformTriggerDefine define = new DomainPlatformTriggerDefine(this, symbolName, uri, this.domainAdapter, this.measurementSignalList, this.variablesManagement);
        this.Add(define);
        ProjectExperiment.Instance.SetExperimentModified();
        this.Parent.SetRasterContainerModified();
    }

    internal void DoRemove(DomainPlatformTriggerDefine define)
    {
        this.Remove(define);
        ProjectExperiment.Instance.SetExperimentModified();
        this.Parent.SetRasterContainerModified();
    }
    #endregion

    #region Data

    private readonly DomainAdapter domainAdapter;

    private readonly MeasurementSignalList measurementSignalList;

    private readonly ControlDesk.VariablesManagementInterfaces.IVariablesManagement variablesManagement;

    private DragDropEffects effect;

    #endregion
}
