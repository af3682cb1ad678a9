using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 46: "Failed to add the following %1 signals to platform '%2'.".
    /// </summary>
    public class FailedToAddSignals : BaseMessage
    {

        /// <summary>
        /// Failed to add the following %1 signals to platform '%2'.
        /// </summary>
        public FailedToAddSignals(string param1)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 46 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 46;

            DialogFormat = DialogFormat.KnopfOKAdditionalInformation;
            // param1 is the only parameter added, so it fills %1.
            AddParameter(param1);
        }
    }
}
