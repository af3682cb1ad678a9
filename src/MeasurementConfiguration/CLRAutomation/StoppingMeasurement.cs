using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 7: "Stopping Measurement".
    /// </summary>
    public class StoppingMeasurement : BaseMessage
    {

        /// <summary>
        /// Stopping Measurement.
        /// </summary>
        public StoppingMeasurement()
            : base(Severity.SeverityInformation)
        {
            // Module 41, submodule 10; code 7 pairs with code 6 for starting; no parameters.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 7;

            DialogFormat = DialogFormat.KnopfOKAdditionalInformation;
        }
    }
}
