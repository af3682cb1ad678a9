using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 32: "Variable '%1' has at least one dynamic axis ! Dynamic axes are not supportet.".
    /// </summary>
    public class DynamicAxisFound : BaseMessage
    {

        /// <summary>
        /// Variable '%1' has at least one dynamic axis ! Dynamic axes are not supportet.
        /// </summary>
        public DynamicAxisFound(string varName)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 32 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 32;

            DialogFormat = DialogFormat.Ok;
            // varName fills %1, shown in quotes.
            AddParameter(varName);
        }
    }
}
