using Csc = torneTec.ControlDeskSequenceController;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.CSC
{
    /// <summary>
    /// The variable description of a platform is reloaded: the configuration of the platform starts,
    /// so that its settings are kept for the reloaded rasters.
    /// </summary>
    internal class ReloadVariableDescription : CSCBase, System.IDisposable
    {
        readonly Csc::Interfaces.ICSCSequenceEventsReloadVariableDescription seq;
        readonly IPlatformsInternal platforms;

        /// <param name="csc">ControlDeskSequenceController control server</param>
        /// <param name="platforms">Internal platforms object</param>
        public ReloadVariableDescription(Csc::Interfaces.ISequenceController csc, IPlatformsInternal platforms)
        {
            seq = csc.GetSequence(Csc::Enums.SequenceTypes.ReloadVariableDescription) as Csc::Interfaces.ICSCSequenceEventsReloadVariableDescription;
            this.platforms = platforms;
            seq.PrepareRasters += OnPrepareRasters;
        }

        void OnPrepareRasters(Csc::Interfaces.ICSCContext context)
        {
            var ctx = (Csc::Interfaces.ICSCContextReloadVariableDescription)context;

            platforms.ConfigurationStarting(ctx.PlatformId);
        }

        public void Dispose()
        {
            seq.PrepareRasters -= OnPrepareRasters;
        }
    }
}
