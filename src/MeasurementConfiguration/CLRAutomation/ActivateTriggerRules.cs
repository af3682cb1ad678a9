using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 14: "However, some input variables for trigger rule(s) %1 are not yet activated.
    ///
    ///Do you want to activate these input variables?
    ///
    ///This does not affect the measurement data, only the variables active state.".
    /// </summary>
    public class ActivateTriggerRules : BaseMessage
    {

        /// <summary>
        /// However, some input variables for trigger rule(s) %1 are not yet activated.
        /// 
        ///Do you want to activate these input variables?
        /// 
        ///This does not affect the measurement data, only the variables active state.
        /// </summary>
        public ActivateTriggerRules(string param1)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 14 picks this text and
            // must stay distinct from the other codes in this module.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 14;

            DialogFormat = DialogFormat.Knopf2;
            // param1 fills %1, the trigger rule or rules whose input variables are not active.
            AddParameter(param1);
        }
    }
}
