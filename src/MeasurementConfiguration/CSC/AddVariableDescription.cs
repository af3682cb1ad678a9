/*
 * Ties the measurement configuration into the sequence controller's add-variable-description
 * sequence. The constructor fetches that sequence and subscribes to its PrepareRasters step, which
 * tells the internal platforms object that configuration of the context's platform is starting.
 * Dispose removes the subscription.
 */
using Csc = torneTec.ControlDeskSequenceController;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.CSC
{
    /// <summary>
    /// A variable description is added for a platform: the configuration of the platform starts.
    /// </summary>
    internal class AddVariableDescription : CSCBase, System.IDisposable
    {
        readonly Csc::Interfaces.ICSCSequenceEventsAddVariableDescription seq;
        readonly IPlatformsInternal platforms;

        /// <param name="csc">ControlDeskSequenceController control server</param>
        /// <param name="platforms">Internal platforms object</param>
        public AddVariableDescription(Csc::Interfaces.ISequenceController csc, IPlatformsInternal platforms)
        {
            // The as cast yields null if the sequence lacks the events interface, and the
            // subscription below would then throw NullReferenceException.
            seq = csc.GetSequence(Csc::Enums.SequenceTypes.AddVariableDescription) as Csc::Interfaces.ICSCSequenceEventsAddVariableDescription;
            this.platforms = platforms;
            seq.PrepareRasters += OnPrepareRasters;
        }

        void OnPrepareRasters(Csc::Interfaces.ICSCContext context)
        {
            var ctx = (Csc::Interfaces.ICSCContextAddVariableDescription)context;

            platforms.ConfigurationStarting(ctx.PlatformId);
        }

        public void Dispose()
        {
            seq.PrepareRasters -= OnPrepareRasters;
        }
    }
}
