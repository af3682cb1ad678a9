using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 2: "Trigger is for a different platform".
    /// </summary>
    public class TriggerForDifferentPlatform : BaseMessage
    {

        /// <summary>
        /// Trigger is for a different platform.
        /// </summary>
        public TriggerForDifferentPlatform(string param1)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 2 picks this text; one
            // parameter follows.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 2;

            DialogFormat = DialogFormat.Knopf1;
            AddParameter(param1);
        }
    }
}
