// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.PlatformServices.
// Declarations only.

namespace torneTec.Common.PlatformServices
{
    public delegate void PlatformRenamedEventHandler(string id, string oldDisplayName, string newDisplayName);

    public interface IPlatformNameProvider
    {
        string GetPlatformID(string platformName);
        string GetPlatformDisplayName(string platformId);
        event PlatformRenamedEventHandler PlatformRenamed;
    }
}
