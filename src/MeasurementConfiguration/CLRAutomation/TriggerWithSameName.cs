using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 22: "A trigger with the name %1 already exists!".
    /// </summary>
    public class TriggerWithSameName : BaseMessage
    {

        /// <summary>
        /// A trigger with the name %1 already exists!
        /// </summary>
        public TriggerWithSameName(string param1)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10; code 22 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 22;

            DialogFormat = DialogFormat.Knopf1;
            // param1 fills %1, the duplicate trigger name.
            AddParameter(param1);
        }
    }
}
