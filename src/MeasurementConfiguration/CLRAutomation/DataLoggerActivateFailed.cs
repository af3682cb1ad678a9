using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 48: "Activation of data logging was not successful on platform %1.".
    /// </summary>
    public class DataLoggerActivateFailed : BaseMessage
    {

        /// <summary>
        /// Activation of data logging was not successful on platform %1.
        /// </summary>
        public DataLoggerActivateFailed(string param1)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10; code 48 pairs with 49 for the failed deactivation.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 48;

            DialogFormat = DialogFormat.Knopf1;
            // param1 fills %1, the platform name.
            AddParameter(param1);
        }
    }
}
