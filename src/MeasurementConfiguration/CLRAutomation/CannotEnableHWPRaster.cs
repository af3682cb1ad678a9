using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 37: "Raster %1 cannot be changed to hardware polling ! Only one raster per platform can use hardware polling !".
    /// </summary>
    public class CannotEnableHWPRaster : BaseMessage
    {

        /// <summary>
        /// Raster %1 cannot be changed to hardware polling ! Only one raster per platform can use hardware polling !
        /// </summary>
        public CannotEnableHWPRaster(string rasterName)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 37 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 37;

            DialogFormat = DialogFormat.Knopf1;
            // rasterName fills %1, the raster that may not switch to hardware polling.
            AddParameter(rasterName);
        }
    }
}
