// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.COORDINAOTRINTERFACESLib2.

namespace torneTec.COORDINAOTRINTERFACESLib2
{
    public interface _VariableObject { }
    public interface ISignalBuffer { }
    public interface _SimpleSignalValue3 { }
    public interface _VariableObjectCoordinator { }
    public interface _VariableSet { }
    public interface _VariableSet4 { }
    public interface _VariableSets { }
    public interface IVDUserData { }
    public interface _DeviceCoordinator { }
    public interface _OnVONotify { }
    public interface _OnVOValueChangeCCPoint { }
    public interface _SignalBuffer { }
    public interface _VariableSetRaster { }
}
