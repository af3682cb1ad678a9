// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.GlobalStateManagerInternalLib5.

namespace torneTec.GlobalStateManagerInternalLib5
{
    public enum GSMGlobalModelExecutionStyle { }
    public enum GSMGlobalState { }
    public enum GSMGlobalStateProjMod { }
    public enum GSMGlobalStateProject { }
    public enum GSMStateTransitionSuccess { }
    public interface IGlobalNotifyCCPoint { }
    public interface IGlobalNotifyDataSink { }
    public interface IGlobalStateCCPoint { }
    public interface IGlobalStateDataSinkEx { }
    public interface _GlobalStateManager { }
    public interface _GlobalStateManager2 { }
}
