using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 44: "Data logging is not supported on platform %1!".
    /// </summary>
    public class DataLoggingNotSupported : BaseMessage
    {

        /// <summary>
        /// Data logging is not supported on platform %1!
        /// </summary>
        public DataLoggingNotSupported(string param1)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 44 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 44;

            DialogFormat = DialogFormat.Knopf1;
            // param1 fills %1, the platform name.
            AddParameter(param1);
        }
    }
}
