using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 20: "There is no valid recording configuration included in the measurement data file!".
    /// </summary>
    public class MC3NoValidRecordingFile : BaseMessage
    {

        /// <summary>
        /// There is no valid recording configuration included in the measurement data file!
        /// </summary>
        public MC3NoValidRecordingFile()
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 20 picks this text; no
            // placeholders, so no parameters.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 20;

            DialogFormat = DialogFormat.Knopf1;
        }
    }
}
