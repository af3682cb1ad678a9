using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 27: "The recorder file %1 cannot be imported. Maybe the content of the recorded data is corrupted!".
    /// </summary>
    public class ImportRecorder : BaseMessage
    {

        /// <summary>
        /// The recorder file %1 cannot be imported. Maybe the content of the recorded data is corrupted!
        /// </summary>
        public ImportRecorder(string fullPath)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 27 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 27;

            DialogFormat = DialogFormat.Knopf1;
            // fullPath fills %1, so the user sees the whole path of the recorder file.
            AddParameter(fullPath);
        }
    }
}
