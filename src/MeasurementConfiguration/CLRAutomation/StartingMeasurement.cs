using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 6: "Starting Measurement".
    /// </summary>
    public class StartingMeasurement : BaseMessage
    {

        /// <summary>
        /// Starting Measurement.
        /// </summary>
        public StartingMeasurement()
            : base(Severity.SeverityInformation)
        {
            // Module 41, submodule 10; code 6 pairs with code 7 for stopping; no parameters.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 6;

            DialogFormat = DialogFormat.KnopfOKAdditionalInformation;
        }
    }
}
