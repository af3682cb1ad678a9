using System;
using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 15: "Raster %1 cannot be removed !".
    /// </summary>
    public class NotRemoveRaster : BaseMessage
    {

        /// <summary>
        /// Raster %1 cannot be removed !
        /// </summary>
        public NotRemoveRaster(Int32 param1)
            : base(Severity.SeverityError)
        {
            // Module 41, submodule 10; code 15 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 15;

            DialogFormat = DialogFormat.Knopf1;
            // The raster for %1 arrives as an Int32, so it is shown as a number.
            AddParameter(param1);
        }
    }
}
