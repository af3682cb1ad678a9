// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Infrastructure.FeatureFlags.

namespace torneTec.ControlDesk.Infrastructure.FeatureFlags
{
    public interface IFeatureFlagService
    {
        bool GetState<TFeatureFlag>();
    }

    /// <summary>Feature flag of the platform triggers.</summary>
    public class PlatformTriggerFeatureFlag { }
}
