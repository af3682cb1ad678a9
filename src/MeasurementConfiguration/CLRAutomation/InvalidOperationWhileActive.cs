using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 47: "This signal cannot be added or removed because the raster is active and measurement data has been captured with this raster. Please clear all captured data first.".
    /// </summary>
    public class InvalidOperationWhileActive : BaseMessage
    {

        /// <summary>
        /// This signal cannot be added or removed because the raster is active and measurement data has been captured with this raster. Please clear all captured data first.
        /// </summary>
        public InvalidOperationWhileActive()
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 is the pair MessageHandlerAccess uses; code 47 picks this
            // text. The text has no placeholders, so no parameter is added.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 47;

            DialogFormat = DialogFormat.Knopf1;
        }
    }
}
