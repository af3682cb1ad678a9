using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 5: "The changes made require the measurement to be stopped and restarted. ARE YOU SURE YOU WANT TO SAVE THE CHANGES?".
    /// </summary>
    public class StopStartMeasurement : BaseMessage
    {

        /// <summary>
        /// The changes made require the measurement to be stopped and restarted.
        ///
        /// ARE YOU SURE YOU WANT TO SAVE THE CHANGES?
        /// </summary>
        public StopStartMeasurement()
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 5 picks this text, which
            // asks before saving changes.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 5;

            DialogFormat = DialogFormat.JaNein;
        }
    }
}
