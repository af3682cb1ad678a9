// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib.
// Declaration only.

using torneTec.Common.InterfaceDefinitions.DeviceInterfacesEnums;

namespace torneTec.Common.InterfaceDefinitions.DeviceInterfacesLib
{
    public interface ICaptureCapabilities
    {
        CaptureCapabilities CaptureCapabilities { get; }
    }
}
