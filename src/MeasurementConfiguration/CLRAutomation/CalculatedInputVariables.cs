using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 13: "Please note the following input and output variables:
    ///
    /// %1
    ///
    /// %2".
    /// </summary>
    public class CalculatedInputVariables : BaseMessage
    {

        /// <summary>
        /// Please note the following input and output variables:
        ///
        /// %1
        ///
        /// %2
        /// </summary>
        public CalculatedInputVariables(string param1, string param2)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 13 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 13;

            DialogFormat = DialogFormat.Knopf1;
            // Order matters: param1 fills %1 and param2 fills %2, each on its own line.
            AddParameter(param1);
            AddParameter(param2);
        }
    }
}
