using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 29: "The measurement data file contains advanced trigger conditions that cannot be read!
    ///
    ///%1"
    ///.
    /// </summary>
    public class AdvancedTriggerConditionsFound : BaseMessage
    {

        /// <summary>
        /// The measurement data file contains advanced trigger conditions that cannot be read!
        ///
        ///%1" 
        /// </summary>
        public AdvancedTriggerConditionsFound(string param1)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 29 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 29;

            DialogFormat = DialogFormat.Knopf2;
            // param1 fills %1, which the text shows on its own line below the main sentence.
            AddParameter(param1);
        }
    }
}
