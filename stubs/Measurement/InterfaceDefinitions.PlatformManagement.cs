// Stand-in for the maker's measurement, variable and platform interface assemblies and COM interop libraries: namespace torneTec.InterfaceDefinitions.PlatformManagement.
// Declarations only.

namespace torneTec.InterfaceDefinitions.PlatformManagement
{
    public enum PfmPlatformType
    {
        Unknown,
        AutomotivePlatform,
    }

    public interface IPlatformObject
    {
        PfmPlatformType ProvidedPlatformType { get; }
    }

    public interface IExperimentPlatformAccess
    {
        IPlatformObject GetPlatform(string platformName);
    }

    public interface IPlatformCalibration { }
}
