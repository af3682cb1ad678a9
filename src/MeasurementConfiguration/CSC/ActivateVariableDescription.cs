using Csc = torneTec.ControlDeskSequenceController;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.CSC
{
    /// <summary>
    /// Another variable description of a platform becomes active: the configuration of the platform starts,
    /// so that its settings are kept for the rasters of the new variable description.
    /// </summary>
    internal class ActivateVariableDescription : CSCBase, System.IDisposable
    {
        readonly Csc::Interfaces.ICSCSequenceEventsActivateVariableDescription seq;
        readonly IPlatformsInternal platforms;

        /// <param name="csc">ControlDeskSequenceController control server</param>
        /// <param name="platforms">Internal platforms object</param>
        public ActivateVariableDescription(Csc::Interfaces.ISequenceController csc, IPlatformsInternal platforms)
        {
            seq = csc.GetSequence(Csc::Enums.SequenceTypes.ActivateVariableDescription) as Csc::Interfaces.ICSCSequenceEventsActivateVariableDescription;
            this.platforms = platforms;
            seq.PrepareRasters += OnPrepareRasters;
        }

        void OnPrepareRasters(Csc::Interfaces.ICSCContext context)
        {
            var ctx = (Csc::Interfaces.ICSCContextActivateVariableDescription)context;

            platforms.ConfigurationStarting(ctx.PlatformId);
        }

        public void Dispose()
        {
            seq.PrepareRasters -= OnPrepareRasters;
        }
    }
}
