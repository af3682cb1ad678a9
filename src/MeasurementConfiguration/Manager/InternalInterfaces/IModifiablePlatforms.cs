using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Interface for Platforms class.
    /// </summary>
    internal interface IModifiablePlatforms : IPlatforms
    {
        /// <summary>
        /// Adds a platform.
        /// </summary>
        /// <param name="platform">Platform to add.</param>
        void Add(IPlatform platform);

        /// <summary>
        /// Removes a platform.
        /// </summary>
        /// <param name="index">Index of the platform to remove.</param>
        void Remove(int index);

        /// <summary>
        /// Removes all platforms.
        /// </summary>
        void RemoveAll();
    }
}
