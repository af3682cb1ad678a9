using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 41: "Data Logging was already activated on platform '%1', but it was stopped and started again.
    ///
    ///'Start from Flash' behavior might have been disturbed.".
    /// </summary>
    public class DataLoggerNotStartedFromFlash : BaseMessage
    {

        /// <summary>
        /// Data Logging was already activated on platform '%1', but it was stopped and started again.
        /// 
        ///'Start from Flash' behavior might have been disturbed.
        /// </summary>
        public DataLoggerNotStartedFromFlash(string param1)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 41 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 41;

            DialogFormat = DialogFormat.Knopf1;
            // param1 fills %1, the platform name, which the text shows in quotes.
            AddParameter(param1);
        }
    }
}
