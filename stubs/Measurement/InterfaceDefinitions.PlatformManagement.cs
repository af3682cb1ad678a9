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

    /// <summary>Looked up by its interface id (COM IID), which the attribute gives on every runtime.</summary>
    [System.Runtime.InteropServices.Guid("B690453B-88EF-5FDB-82EB-1A6E03D4DACE")]
    public interface IExperimentPlatformAccess
    {
        IPlatformObject GetPlatform(string platformName);
    }

    public interface IPlatformCalibration { }
}
