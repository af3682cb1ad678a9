// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.VariablesManagementInterfaces.
// Declarations only; the host's variables management implements them.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using torneTec.Common.BasicVarDesc;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;
using torneTec.ControlDesk.VariablesManagementInterfaces.StateManager;
using torneTec.ToolAutomation.ControlDeskNG;

namespace torneTec.ControlDesk.VariablesManagementInterfaces
{
    public interface IVariablesManagement
    {
        IActiveExperiment ActiveExperiment { get; }

        IVariableIdentifierConverter IdentifierConverter { get; }

        ISignalIdentifierSerializer IdentifierSerializer { get; }

        ISignalIdentifierSerializer ConnectionStringSerializer { get; }

        IVariableUrnSerializer VariableUriSerializer { get; }

        IVarDescWrapperConverter VarDescWrapperConverter { get; }

        IDataObjectConverter DataObjectConverter { get; }

        IVariableBrowser VariableBrowser { get; }

        IMappingBrowser MappingBrowser { get; }

        IVariableStateManager VariableStateManager { get; }

        IVariablesManagementOptions Options { get; }

        event EventHandler<VariableIdentifierChangedEventArgs> VariableIdentifierChanged;
    }

    /// <summary>The variable descriptions of the experiment that is open.</summary>
    public interface IActiveExperiment
    {
        IVariableDescriptionContainer CalculatedVariables { get; }

        IVDVariableDescription CalculatedVariablesLegacy { get; }

        string GetPlatformIdOfVariableDescription(object containerPart);

        ISubVariableDescription GetActiveVariableDescriptionOfPlatform(string platformId);
    }

    public interface ISubVariableDescription
    {
        string Name { get; }

        string MemberPlatformId { get; }

        IVDVariableDescription VarDescWrapper { get; }
    }

    /// <summary>Maps the legacy (COM) variables to the variable description model.</summary>
    public interface IVarDescWrapperConverter
    {
        IVariable GetModernForLegacy(IVDVariable legacyVariable);

        IVDVariable GetLegacyForModern(IVariable variable);
    }

    /// <summary>Converts dragged variables to and from drag and drop data.</summary>
    public interface IDataObjectConverter
    {
        IDataObject FromSignalIdentifier(IEnumerable<SignalIdentifier> signalIdentifiers);

        IEnumerable<SignalIdentifier> ToSignalIdentifier(IDataObject dataObject);
    }

    public interface IVariableBrowser
    {
        IEnumerable<VariableIdentifier> SelectedVariables { get; }

        void SelectVariable(VariableIdentifier variable);
    }

    public interface IMappingBrowser
    {
        void SelectVariableMapping(VariableIdentifier variable, bool show);
    }

    public interface IVariableUrnSerializer : ISignalIdentifierSerializer
    {
        string ExtractVariableMapping(string uri);
    }

    /// <summary>The options of the variables management that the variable lists follow.</summary>
    public interface IVariablesManagementOptions
    {
        Color AlternatingRowColor { get; }

        event PropertyChangedEventHandler OptionChanged;
    }

    public interface IVariablesManagementToolAutomationProvider
    {
        IXaVariableIdentifier GetVariableIdentifier(SignalIdentifier signalIdentifier);
    }

    public enum VariableKind
    {
        Value,
        OfferedVariable,
    }
}
