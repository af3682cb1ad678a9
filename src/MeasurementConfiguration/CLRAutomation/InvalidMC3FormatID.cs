using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 18: "The measurement data file has an unknown format and cannot be loaded!".
    /// </summary>
    public class InvalidMC3FormatID : BaseMessage
    {

        /// <summary>
        /// The measurement data file has an unknown format and cannot be loaded!
        /// </summary>
        public InvalidMC3FormatID()
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 18 picks this text; no
            // placeholders, so no parameters.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 18;

            DialogFormat = DialogFormat.Knopf1;
        }
    }
}
