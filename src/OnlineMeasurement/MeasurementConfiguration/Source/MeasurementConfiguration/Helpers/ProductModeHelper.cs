using System;

using torneTec.ControlDesk.ProductMode;
using torneTec.Common.Types.Utilities;
using Microsoft.Extensions.DependencyInjection;

namespace torneTec.MeasurementConfiguration.Helpers
{
    /// <summary>
    /// Helper class for determining the current product mode.
    /// </summary>
    internal static class ProductModeHelper
    {
        /// <summary>
        /// Determines whether the current result module is hosted in ControlDesk Full mode or ControlDesk BusNavigator Standalone mode.
        /// </summary>
        public static bool IsFullOrBusNavigatorStandaloneModeActive()
        {
            return GetService().IsFullModeOrBusNavigatorStandaloneActive();
        }

        /// <summary>
        /// Determines whether the current result module is hosted in ControlDesk Full mode.
        /// </summary>
        public static bool IsFullModeActive()
        {
            return GetService().IsFullModeActive();
        }

        /// <summary>
        /// Resolved again on every call, not cached. GetRequiredService throws
        /// InvalidOperationException when IProductModeService is not registered.
        /// </summary>
        private static IProductModeService GetService()
        {
            var serviceProvider = ServiceAccess.GetService<IServiceProvider>();
            return serviceProvider.GetRequiredService<IProductModeService>();
        }
    }
}
