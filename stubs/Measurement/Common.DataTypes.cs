// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.DataTypes.

namespace torneTec.Common.DataTypes
{
    public enum RasterTypes { }
}
