using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 30: "The trigger %1 in raster %2 is using advanced trigger conditions. Triggers with advanced trigger conditions cannot be changed!".
    /// </summary>
    public class TriggerUsesAdvancedConditions : BaseMessage
    {

        /// <summary>
        /// The trigger %1 in raster %2 is using advanced trigger conditions. Triggers with advanced trigger conditions cannot be changed!
        /// </summary>
        public TriggerUsesAdvancedConditions(string param1, string param2)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 30 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 30;

            DialogFormat = DialogFormat.Knopf1;
            // Order follows the text: trigger for %1, raster for %2; swapping them mislabels both
            // names.
            AddParameter(param1);
            AddParameter(param2);
        }
    }
}
