using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 49: "Deactivation of data logging was not successful on platform %1.".
    /// </summary>
    public class DataLoggerDeactivateFailed : BaseMessage
    {

        /// <summary>
        /// Deactivation of data logging was not successful on platform %1.
        /// </summary>
        public DataLoggerDeactivateFailed(string param1)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10; code 49 pairs with 48 for the failed activation.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 49;

            DialogFormat = DialogFormat.Knopf1;
            // param1 fills %1, the platform name.
            AddParameter(param1);
        }
    }
}
