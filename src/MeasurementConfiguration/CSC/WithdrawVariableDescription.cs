/*
 * Connects the withdraw-variable-description sequence of the sequence controller to the internal
 * platforms object. When the sequence raises DeleteRasters, the handler reads the platform id from
 * the context and asks the platforms object to withdraw that platform's variable description. Call
 * Dispose once the object is no longer needed, so the sequence stops calling into it.
 */
using Csc = torneTec.ControlDeskSequenceController;
using Enums = torneTec.ControlDeskSequenceController.Enums;
using Callbacks = torneTec.ControlDeskSequenceController.Callbacks;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager.CSC
{
    internal class WithdrawVariableDescription : CSCBase, System.IDisposable
    {
        readonly Csc::Interfaces.ICSCSequenceEventsWithdrawVariableDescription seq;
        readonly IPlatformsInternal platforms;

        /// <param name="csc">ControlDeskSequenceController control server</param>
        /// <param name="platforms">Internal platforms object</param>
        public WithdrawVariableDescription(Csc::Interfaces.ISequenceController csc, IPlatformsInternal platforms)
        {
            // The sequence must implement the withdraw events interface, because the `as` cast
            // otherwise yields null and the subscription below throws.
            seq = csc.GetSequence(Enums.SequenceTypes.WithdrawVariableDescription) as Csc::Interfaces.ICSCSequenceEventsWithdrawVariableDescription;
            this.platforms = platforms;
            seq.DeleteRasters += OnDeleteRasters;
        }

        void OnDeleteRasters(Csc::Interfaces.ICSCContext context)
        {
            // The direct cast throws InvalidCastException if the context is not the
            // withdraw-specific kind.
            var ctx = (Csc::Interfaces.ICSCContextWithdrawVariableDescription)context;

            var oldVariableDescription = ctx.OldVariableDescription.VarDescWrapper;

            platforms.WithdrawVariableDescription(ctx.PlatformId);
        }

        public void Dispose()
        {
            // Removes the same handler added in the constructor.
            seq.DeleteRasters -= OnDeleteRasters;
        }
    }
}
