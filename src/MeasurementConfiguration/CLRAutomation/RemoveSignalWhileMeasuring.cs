using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 23: "The signal '%1' from platform '%2' was used in raster '%3' and could not be deleted.".
    /// </summary>
    public class RemoveSignalWhileMeasuring : BaseMessage
    {

        /// <summary>
        /// The signal '%1' from platform '%2' was used in raster '%3' and could not be deleted.
        /// </summary>
        public RemoveSignalWhileMeasuring(string signalName, string platformName, string rasterName)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 23 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 23;

            DialogFormat = DialogFormat.KnopfOKAdditionalInformation;
            // Order follows the text: signal for %1, platform for %2, raster for %3; swapping them
            // mislabels the names.
            AddParameter(signalName);
            AddParameter(platformName);
            AddParameter(rasterName);
        }
    }
}
