/*
 * Builds a platform's measurement configuration when a variable description is published. The
 * constructor subscribes to the publish sequence's CreateRasters step, and the handler passes the
 * context's platform id, new description, raster service and additional raster provider to the
 * internal platforms object. Dispose removes the subscription.
 */
using Csc = torneTec.ControlDeskSequenceController;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.CSC
{
    /// <summary>
    /// A variable description is published with its raster service: the platform and its rasters are built.
    /// </summary>
    internal class PublishVariableDescription : CSCBase, System.IDisposable
    {
        readonly Csc::Interfaces.ICSCSequenceEventsPublishVariableDescription seq;
        readonly IPlatformsInternal platforms;

        /// <param name="csc">ControlDeskSequenceController control server</param>
        /// <param name="platforms">Internal platforms object</param>
        public PublishVariableDescription(Csc::Interfaces.ISequenceController csc, IPlatformsInternal platforms)
        {
            seq = csc.GetSequence(Csc::Enums.SequenceTypes.PublishVariableDescription) as Csc::Interfaces.ICSCSequenceEventsPublishVariableDescription;
            this.platforms = platforms;
            seq.CreateRasters += OnCreateRasters;
        }

        void OnCreateRasters(Csc::Interfaces.ICSCContext context)
        {
            // The cast throws InvalidCastException for any other context type; Program.Publish
            // fills all four fields used below before it runs the sequence.
            var ctx = (Csc::Interfaces.ICSCContextPublishVariableDescription)context;

            platforms.PrepareMeasurementConfiguration(ctx.PlatformId, ctx.NewVariableDescription, ctx.RasterService, ctx.AdditionalRasterProvider);
        }

        public void Dispose()
        {
            seq.CreateRasters -= OnCreateRasters;
        }
    }
}
