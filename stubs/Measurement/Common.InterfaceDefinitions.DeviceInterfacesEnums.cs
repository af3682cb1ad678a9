// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums.
// Declaration only.

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums
{
    public enum CaptureCapabilities
    {
        Simple,
        Advanced,
    }
}
