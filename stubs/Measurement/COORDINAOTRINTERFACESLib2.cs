// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.COORDINAOTRINTERFACESLib2.
// The variable object coordinator COM library as plain C# interfaces (declarations only).

using System;
using System.Collections;

namespace torneTec.COORDINAOTRINTERFACESLib2
{
    public interface _VariableObject
    {
        object Variable { get; }
        object CalibrationObject { get; }
        object GetSignalBuffer(string rasterName);
    }

    public interface ISignalBuffer { }

    public interface _SignalBuffer
    {
        int EnableSignal { get; set; }
    }

    public interface _SimpleSignalValue3
    {
        int Observable { get; }
    }

    public interface _VariableObjectCoordinator
    {
        double TimeFrame { get; set; }
        object VariableSets { get; }
    }

    public interface _VariableSet
    {
        string DeviceName { get; }
        object GetVariableObject(string variableName);
        void GetVariableTree(out object variableTree);
    }

    public interface _VariableSet4 : _VariableSet
    {
        _VariableSetRaster GetVariableSetRaster(string rasterName);
    }

    public interface _VariableSets : IEnumerable { }

    public interface _VariableSetRaster { }

    public interface _DeviceCoordinator
    {
        object QueryDeviceInterface(string platformId);
    }

    public interface _OnVONotify
    {
        void OnPageChanged();
        void OnRemoveVarDesc();
        void OnReplace(object varNewRaster);
        void OnValueChanged();
    }

    public interface _OnVOValueChangeCCPoint
    {
        void Advise(ref Guid sinkInterface, object sink, uint timeout, out uint cookie);
        void Unadvise(uint cookie);
    }
}
