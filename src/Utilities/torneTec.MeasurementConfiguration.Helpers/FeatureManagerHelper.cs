using torneTec.Common.FeatureManager;
using torneTec.Common.Types.Utilities;

namespace torneTec.MeasurementConfiguration.Helpers
{
    internal class FeatureManagerHelper
    {
        private static FeatureManagerHelper instance;

        private IDSFeatureManager featureManager;

        /// <summary>
        /// Get the FeatureManagerHelper instance
        /// </summary>
        /// <returns>
        /// A FeatureManagerHelper instance.
        /// </returns>
        public static FeatureManagerHelper Instance
        {
            get
            {
                // Created on first access. The service is looked up only in the constructor, so a
                // feature manager registered later is not picked up.
                instance = instance ?? new FeatureManagerHelper();
                return instance;
            }
        }


        /// <summary>
        /// Create the class instance.
        /// </summary>
        public FeatureManagerHelper()
        {
            featureManager = ServiceAccess.GetService<IDSFeatureManager>();
        }

        /// <summary>
        /// Checks if a feature is enabled.
        /// </summary>
        /// <param name="featureName">name of the feature</param>
        /// <returns>True if feature is enabled otherwise False</returns>
        public bool IsFeatureEnabled(string featureName)
        {
            bool isSelected = false;
            // When no feature manager service is available, every feature reports as disabled.
            if (featureManager != null)
            {
                isSelected = featureManager.IsFeatureEnabled(featureName);
            }

            return isSelected;
        }
    }
}
