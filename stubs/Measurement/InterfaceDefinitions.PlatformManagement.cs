// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.InterfaceDefinitions.PlatformManagement.

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    public interface IExperimentPlatformAccess { }
    public interface IPlatformCalibration { }
}
