using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 25: "Raster %1 does not support the following types of variables:
    /// 
    /// %2
    ///
    /// These variables will not be acquired".
    /// </summary>
    public class VariablesNotSupportedByRaster : BaseMessage
    {

        /// <summary>
        /// Raster %1 does not support the following types of variables:
        /// 
        /// %2
        ///
        /// These variables will not be acquired
        /// </summary>
        public VariablesNotSupportedByRaster(string rasterName, string variableList)
            : base(Severity.SeverityFatal)
        {
            // Module 41, submodule 10 matches MessageHandlerAccess; code 25 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 25;

            DialogFormat = DialogFormat.Knopf1;
            // rasterName fills %1 and variableList fills %2, which the text shows on its own line.
            AddParameter(rasterName);
            AddParameter(variableList);
        }
    }
}
