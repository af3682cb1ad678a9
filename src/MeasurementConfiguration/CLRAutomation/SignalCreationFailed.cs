using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 10: "Signal %1 could not be added to raster %2 (%3) !". At least one signal could not be added to the raster !
    /// </summary>
    public class SignalCreationFailed : BaseMessage
    {

        /// <summary>
        /// Signal %1 could not be added to raster %2 (%3) !
        /// At least one signal could not be added to the raster !
        /// </summary>
        public SignalCreationFailed(string param1, string param2, string param3)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 10 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 10;

            DialogFormat = DialogFormat.KnopfOKAdditionalInformation;
            // Order follows the text: signal for %1, raster for %2, and the detail in parentheses
            // for %3.
            AddParameter(param1);
            AddParameter(param2);
            AddParameter(param3);
        }
    }
}
