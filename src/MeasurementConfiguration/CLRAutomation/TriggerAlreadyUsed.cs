using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 1: "Trigger is already used".
    /// </summary>
    public class TriggerAlreadyUsed : BaseMessage
    {

        /// <summary>
        /// Trigger is already used.
        /// </summary>
        public TriggerAlreadyUsed(string param1, string param2, string param3)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 1 picks this text; the
            // three parameters follow.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 1;

            DialogFormat = DialogFormat.Knopf1;
            AddParameter(param1);
            AddParameter(param2);
            AddParameter(param3);
        }
    }
}
