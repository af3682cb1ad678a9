// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Infrastructure.FeatureFlags.

namespace torneTec.ControlDesk.Infrastructure.FeatureFlags
{
    public interface IFeatureFlagService { }
    public class PlatformTriggerFeatureFlag { }
}
