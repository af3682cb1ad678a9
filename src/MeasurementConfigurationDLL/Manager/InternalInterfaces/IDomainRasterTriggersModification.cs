/*
 * Write operations on raster triggers. Add, remove and platform-trigger assignment take a whole
 * RasterTriggerDto, while the enabled, validity and ready-for-use flags are set by raster trigger
 * id.
 */
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    internal interface IDomainRasterTriggersModification
    {
        void Add(RasterTriggerDto rasterTriggerDto);
        void Remove(RasterTriggerDto rasterTriggerDto);
        void AssignPlatformTrigger(RasterTriggerDto rasterTriggerDto);
        internal void SetEnabled(string rasterTriggerId, bool isEnabled);
        internal void SetValidity(string rasterTriggerId, bool isValid);
        void SetReadyForUse(string rasterTriggerId, bool isReadyForUse);
    }
}
