using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 11: "The array %1[%2,%3] is too big.
    ///
    ///The array will be limited to the activated indices (%4 %5, %6 %7). Do you want still to proceed?".
    /// </summary>
    public class DeactivateVariables : BaseMessage
    {

        /// <summary>
        /// The array %1[%2,%3] is too big.
        /// 
        ///The array will be limited to the activated indices (%4 %5, %6 %7). Do you want still to proceed?
        /// </summary>
        public DeactivateVariables()
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 is the pair MessageHandlerAccess passes to
            // MessageHandlerFactory; code 11 picks this text within it, and the constructor takes
            // no arguments.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 11;

            DialogFormat = DialogFormat.Knopf2;
        }
    }
}
