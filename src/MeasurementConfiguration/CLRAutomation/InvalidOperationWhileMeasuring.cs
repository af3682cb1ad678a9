using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 45: "Cannot execute the action because measurement is running.".
    /// </summary>
    public class InvalidOperationWhileMeasuring : BaseMessage
    {

        /// <summary>
        /// Cannot execute the action because measurement is running.
        /// </summary>
        public InvalidOperationWhileMeasuring()
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 45 picks this text; no
            // parameters are added.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 45;

            DialogFormat = DialogFormat.Knopf1;
        }
    }
}
