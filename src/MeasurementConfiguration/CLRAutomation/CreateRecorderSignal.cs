using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 28: "Failed to create signals for recorder %1 in raster %2 (%3)!".
    /// </summary>
    public class CreateRecorderSignal : BaseMessage
    {

        /// <summary>
        /// Failed to create signals for recorder %1 in raster %2 (%3)!
        /// </summary>
        public CreateRecorderSignal(string param1, string param2, string param3)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 28 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 28;

            DialogFormat = DialogFormat.Knopf1;
            // Added in placeholder order: recorder for %1, raster for %2, then the detail shown in
            // parentheses for %3.
            AddParameter(param1);
            AddParameter(param2);
            AddParameter(param3);
        }
    }
}
