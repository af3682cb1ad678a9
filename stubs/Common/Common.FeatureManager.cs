// Stand-in for the maker's common framework assemblies: namespace torneTec.Common.FeatureManager.

namespace torneTec.Common.FeatureManager
{
    public interface IDSFeatureManager
    {
        bool IsFeatureEnabled(string featureName);
    }
}
