using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 12: "However, some input variables are not yet activated.
    ///
    ///Do you want to activate the required input variables?
    ///
    ///This does not affect the measurement data, only the variables active state.".
    /// </summary>
    public class ActivateCalculatedVariables : BaseMessage
    {

        /// <summary>
        /// However, some input variables are not yet activated.
        /// 
        ///Do you want to activate the required input variables?
        /// 
        ///This does not affect the measurement data, only the variables active state.
        /// </summary>
        public ActivateCalculatedVariables()
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 is the pair MessageHandlerAccess passes to
            // MessageHandlerFactory; code 12 picks this text within it. The text has no
            // placeholders, so nothing is added.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 12;

            DialogFormat = DialogFormat.Knopf2;
        }
    }
}
