using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 19: "The measurement data file does not contain raster sections and therefore cannot be read!".
    /// </summary>
    public class MC3NoStreamFile : BaseMessage
    {

        /// <summary>
        /// The measurement data file does not contain raster sections and therefore cannot be read!
        /// </summary>
        public MC3NoStreamFile()
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 19 picks this text; no
            // placeholders, so no parameters.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 19;

            DialogFormat = DialogFormat.Knopf1;
        }
    }
}
