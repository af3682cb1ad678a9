using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 34: "This Variable is currently not supported for this platform type.".
    /// </summary>
    public class VariablesNotSupported : BaseMessage
    {

        /// <summary>
        /// This Variable is currently not supported for this platform type.
        /// </summary>
        public VariablesNotSupported()
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 34 picks this text; no
            // parameters.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 34;

            DialogFormat = DialogFormat.Knopf1;
        }
    }
}
