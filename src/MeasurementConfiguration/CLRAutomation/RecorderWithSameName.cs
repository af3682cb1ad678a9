using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 21: "A measurement recorder with the name %1 already exists!".
    /// </summary>
    public class RecorderWithSameName : BaseMessage
    {

        /// <summary>
        /// A measurement recorder with the name %1 already exists!
        /// </summary>
        public RecorderWithSameName(string param1)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10; code 21, distinct from code 31 in RecorderNameExists
            // despite the similar text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 21;

            DialogFormat = DialogFormat.Knopf1;
            AddParameter(param1);
        }
    }
}
