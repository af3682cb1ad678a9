using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 4: "The signal '%1' is used by %2 !".
    /// </summary>
    public class SignalUsedByClients : BaseMessage
    {

        /// <summary>
        /// The signal '%1' is used by %2 !
        /// </summary>
        public SignalUsedByClients(string signal, string clients)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10; code 4, next to code 3 in SignalsUsedByClients.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 4;

            DialogFormat = DialogFormat.Knopf1;
            // signal fills the quoted %1, clients fills %2.
            AddParameter(signal);
            AddParameter(clients);
        }
    }
}
