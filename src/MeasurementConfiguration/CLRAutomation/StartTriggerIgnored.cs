using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 35: "Trigger %1 of %2 will be ignored until measurement start. After starting the measurement the trigger restrictions will apply.".
    /// </summary>
    public class StartTriggerIgnored : BaseMessage
    {

        /// <summary>
        /// Trigger %1 of %2 will be ignored until measurement start. After starting the measurement the trigger restrictions will apply.
        /// </summary>
        public StartTriggerIgnored(string param1, string param2)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 35 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 35;

            DialogFormat = DialogFormat.Ok;
            // param1 fills %1, the trigger; param2 fills %2, what it belongs to.
            AddParameter(param1);
            AddParameter(param2);
        }
    }
}
