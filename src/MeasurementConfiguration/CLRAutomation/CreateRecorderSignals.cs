using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 26: "Create signals for all%1 recorder raster signals now?".
    /// </summary>
    public class CreateRecorderSignals : BaseMessage
    {

        /// <summary>
        /// Create signals for all%1 recorder raster signals now?
        /// </summary>
        public CreateRecorderSignals()
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 26 picks this text, and
            // the constructor takes no arguments.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 26;

            DialogFormat = DialogFormat.Knopf1;
        }
    }
}
