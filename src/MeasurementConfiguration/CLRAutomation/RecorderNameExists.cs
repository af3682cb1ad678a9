using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 31: "A recorder with the name '%1' already exists!".
    /// </summary>
    public class RecorderNameExists : BaseMessage
    {

        /// <summary>
        /// A recorder with the name '%1' already exists!
        /// </summary>
        public RecorderNameExists(string recorderName)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10; code 31, distinct from code 21 in RecorderWithSameName
            // despite the similar text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 31;

            DialogFormat = DialogFormat.Knopf1;
            AddParameter(recorderName);
        }
    }
}
