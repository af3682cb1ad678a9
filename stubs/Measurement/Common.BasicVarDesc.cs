// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.BasicVarDesc.
// Declarations only.

namespace torneTec.Common.BasicVarDesc
{
    public interface IVDBase
    {
        IVDBase Parent { get; }
    }

    public interface IVDBlockGroup : IVDBase
    {
        string Name { get; }
    }

    public interface IVDVirtualVariable { }

    public interface IVDVariable : IVDBase
    {
        string Name { get; }
        string UniqueName { get; }
        VDVariableTypeConstants Type { get; }
        IVDVariableDescription VariableDescription { get; }
    }

    public interface IVDVariableDescription
    {
        IVDVariables Variables { get; }
        int Active { get; }
        IVDInformation Information { get; }
        IVDRelatedFiles RelatedFiles { get; }
    }

    public interface IVDVariables
    {
        IVDVariable Item(string uniqueName);
    }

    public interface IVDInformation
    {
        string Name { get; }
    }

    public interface IVDRelatedFiles
    {
        IVDRelatedFile Item(int index);
    }

    public interface IVDRelatedFile
    {
        string FilePathName { get; }
    }

    public enum VDVariableTypeConstants
    {
        VD_CHAR,
        VD_CONJUGATE_COMPLEX_CHAR,
        VD_CONJUGATE_COMPLEX_REAL,
        VD_CONJUGATE_COMPLEX_SHORT,
        VD_CONJUGATE_COMPLEX_UCHAR,
        VD_CONJUGATE_COMPLEX_USHORT,
        VD_INT,
        VD_LONG,
        VD_LONGLONG,
        VD_REAL,
        VD_SHORT,
        VD_STRING,
        VD_UCHAR,
        VD_UINT,
        VD_ULONG,
        VD_ULONGLONG,
        VD_USHORT,
    }
}
