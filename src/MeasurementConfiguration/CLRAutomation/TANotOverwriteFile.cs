using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 17: "Task Analyzer template %1 cannot be created.
    ///
    ///Check file access rights!".
    /// </summary>
    public class TANotOverwriteFile : BaseMessage
    {

        /// <summary>
        /// Task Analyzer template %1 cannot be created.
        /// 
        ///Check file access rights!
        /// </summary>
        public TANotOverwriteFile(string param1)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 17 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 17;

            DialogFormat = DialogFormat.Knopf1;
            // param1 fills %1, the template that could not be created.
            AddParameter(param1);
        }
    }
}
