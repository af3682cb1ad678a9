// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.VariablesManagementInterfaces.StateManager.

using System;
using System.Collections.Generic;
using torneTec.Common.VariableFramework.VariableDescriptionModel;
using torneTec.ControlDesk.VariablesManagementInterfaces.Identifier;

namespace torneTec.ControlDesk.VariablesManagementInterfaces.StateManager
{
    public interface IVariableStateManager
    {
        event EventHandler<VariableStateChangedEventArgs> VariableStateChanged;

        bool GetConnectedState(IVariable variable);

        void SetMeasuredState(IVariable variable, bool isMeasured);
    }

    public enum StateProperty
    {
        IsConnected,
    }

    public class VariableStateChangedEventArgs : EventArgs
    {
        public VariableStateChangedEventArgs(StateProperty property, bool newState, IEnumerable<VariableIdentifier> variables)
        {
            Property = property;
            NewState = newState;
            Variables = variables;
        }

        public StateProperty Property { get; }

        public bool NewState { get; }

        public IEnumerable<VariableIdentifier> Variables { get; }
    }
}
