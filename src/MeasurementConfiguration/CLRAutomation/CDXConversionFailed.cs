using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 24: "Measurement data cannot be converted.".
    /// </summary>
    public class CDXConversionFailed : BaseMessage
    {

        /// <summary>
        /// Measurement data cannot be converted.
        /// </summary>
        public CDXConversionFailed()
            : base(Severity.SeverityFatal)
        {
            // Code 24 within module 41, submodule 10; the text has no placeholders, so no
            // parameter is added.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 24;

            DialogFormat = DialogFormat.Knopf1;
        }
    }
}
