using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 33: "Variable '%1' is a struct ! Structs are not supportet.".
    /// </summary>
    public class StructFound : BaseMessage
    {

        /// <summary>
        /// Variable '%1' is a struct ! Structs are not supportet.
        /// </summary>
        public StructFound(string varName)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 33 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 33;

            DialogFormat = DialogFormat.Ok;
            // varName fills %1, shown in quotes.
            AddParameter(varName);
        }
    }
}
