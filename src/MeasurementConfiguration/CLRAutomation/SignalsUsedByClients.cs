using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 3: "Reference can be lost if the signal is removed !".
    /// </summary>
    public class SignalsUsedByClients : BaseMessage
    {

        /// <summary>
        /// Reference can be lost if the signal is removed !
        /// </summary>
        public SignalsUsedByClients()
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10; code 3, next to code 4 in SignalUsedByClients; no
            // parameters are added.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 3;

            DialogFormat = DialogFormat.Knopf2;
        }
    }
}
