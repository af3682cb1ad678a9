using torneTec.Common.MessageHandler;

namespace torneTec.MeasurementConfiguration.Messages
{
    /// <summary>
    /// Message class for Message 9: "Rasters that can not be changed: %1".
    /// </summary>
    public class ChangeRasterConflicts : BaseMessage
    {

        /// <summary>
        /// Rasters that can not be changed: %1
        /// </summary>
        public ChangeRasterConflicts(string param1)
            : base(Severity.SeverityQuestion)
        {
            // Module 41, submodule 10; code 9 picks this text.
            ModuleName = "MeasurementConfiguration";
            MainModuleNumber = 41;
            SubModuleNumber = 10;
            MessageCode = 9;

            DialogFormat = DialogFormat.Knopf2;
            // param1 fills %1, the list of rasters that cannot be changed.
            AddParameter(param1);
        }
    }
}
