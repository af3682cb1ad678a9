// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.GlobalStateManagerInternalLib5.
// The global state manager COM library as plain C# interfaces and enums (declarations only).

using System;

namespace torneTec.GlobalStateManagerInternalLib5
{
    public enum GSMGlobalModelExecutionStyle
    {
        GSM_GSMES_IDLE,
        GSM_GSMES_MEASUREMENT,
    }

    public enum GSMGlobalState
    {
        GSM_GS_MODEL_EXECUTION_STYLE = 1,
        GSM_GS_PROJECT_OPEN = 2,
        GSM_GS_PROJECT_MODIFICATION = 4,
    }

    public enum GSMGlobalStateProjMod
    {
        GSM_GSPM_ALLOWED,
        GSM_GSPM_DISALLOWED,
    }

    public enum GSMGlobalStateProject
    {
        GSM_GSP_CLOSED,
        GSM_GSP_OPEN,
    }

    public enum GSMStateTransitionSuccess
    {
        GSM_ST_OK,
    }

    public interface IGlobalNotifyCCPoint
    {
        void AdviseForNotification(ref Guid sinkInterface, object sink, int notificationMask, int timeout, out int cookie);
        void UnadviseNotification(int cookie);
    }

    public interface IGlobalNotifyDataSink
    {
        void OnGlobalNotify(int notifyID, object param1, object param2, object param3);
    }

    public interface IGlobalStateCCPoint
    {
        void AdviseForState(ref Guid sinkInterface, object sink, int stateMask, int timeout, out int cookie);
        void UnadviseState(int cookie);
    }

    public interface IGlobalStateDataSinkEx
    {
        void OnPreStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState);
        void OnStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState);
        void OnPostStateChange(int stateID, int newValue, int oldValue, object param1, object param2, object param3, out int successState);
    }

    public interface _GlobalStateManager { }

    public interface _GlobalStateManager2 : _GlobalStateManager
    {
        void GetGlobalState(int stateID, out int value);
        void SetGlobalState(int stateID, int value, object param1, object param2, object param3);
        void SetGlobalStateEx(int stateID, int value, object param1, object param2, object param3, out int successState);
    }
}
