using System;
using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 8: "Raster %1 uses hardware polling, only one raster per platform can use hardware polling ! ".
    /// </summary>
    public class NotRemoveHWPollingRaster : BaseMessage
    {

        /// <summary>
        /// Raster %1 uses hardware polling, only one raster per platform can use hardware polling !
        /// </summary>
        public NotRemoveHWPollingRaster(Int32 param1)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 8 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 8;

            DialogFormat = DialogFormat.Knopf1;
            // The raster for %1 arrives as an Int32, so it is shown as a number, not a name.
            AddParameter(param1);
        }
    }
}
