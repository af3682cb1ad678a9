// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.PlatformServices.

namespace torneTec.Common.PlatformServices
{
    public interface IPlatformNameProvider { }
}
