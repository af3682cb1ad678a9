using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Serves as base class for all messages in this module.
    /// </summary>
    public class MessageContext : BaseMessage
    {
        /// <summary>
        /// Creates basic message contents and set defaults.
        /// </summary>
        public MessageContext() : base(Severity.Information)
        {
            // These fixed identifiers apply to every derived message unless a subclass overwrites
            // them after this constructor runs.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 16;
            DialogFormat = DialogFormat.Text;
        }
    }
}
