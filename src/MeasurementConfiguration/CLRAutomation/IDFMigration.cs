using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 36: "Existing measurement configuration could not be used, because it refers to a different device! (%1 instead of %2)
    /// Using the X-Grid from the  selected platform (%3) now.".
    /// </summary>
    public class IDFMigration : BaseMessage
    {

        /// <summary>
        /// Existing measurement configuration could not be used, because it refers to a different device! (%1 instead of %2)
        /// Using the X-Grid from the  selected platform (%3) now.
        /// </summary>
        public IDFMigration(string param1, string param2, string param3)
            : base(Severity.SeverityInformation)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 36 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 36;

            DialogFormat = DialogFormat.Knopf1;
            // Order follows the text: %1 is the device the configuration refers to, %2 the device
            // expected instead, %3 the platform whose X-Grid is used.
            AddParameter(param1);
            AddParameter(param2);
            AddParameter(param3);
        }
    }
}
