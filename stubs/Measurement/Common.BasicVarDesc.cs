// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.BasicVarDesc.

namespace torneTec.Common.BasicVarDesc
{
    public interface IVDVariable { }
    public interface IVDVariableDescription { }
}
