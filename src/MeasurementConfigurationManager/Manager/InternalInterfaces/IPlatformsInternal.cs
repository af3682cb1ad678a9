using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.VariableFramework.RasterService.Interfaces.Consumer;
using torneTec.ControlDesk.VariablesManagementInterfaces.Model;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    /// <summary>
    /// Interface for <see cref="Platforms"/> class.
    /// </summary>
    internal interface IPlatformsInternal : IPlatforms
    {
        /// <summary>
        /// Restructure and update all measurement configuration elements for the given platform
        /// and refills the variables into variable description.
        /// </summary>
        /// <param name="platformId">Platform to update.</param>
        /// <param name="varDesc">Variable description.</param>
        /// <param name="rasterService">Raster service for providing raster accessor for given platforms and domains.</param>
        /// <param name="additionalRasterProvider">Add / remove raster of the platform.</param>
        void PrepareMeasurementConfiguration(string platformId, IVariableDescription varDesc, IRasterService rasterService, IAddRemoveRaster additionalRasterProvider);

        /// <summary>
        /// Removes the variable description of the given platform.
        /// </summary>
        /// <param name="platformId">Platform to update.</param>
        void WithdrawVariableDescription(string platformId);

        /// <summary>
        /// Indicates that configuration starts, especially the mechanism
        /// for keeping variable ids unique is started.
        /// </summary>
        /// <param name="platformId"></param>
        void ConfigurationStarting(string platformId);

        /// <summary>
        /// Cleares all information, e.g. after a measurement configuration is removed.
        /// </summary>
        void Cleanup();
    }
}
