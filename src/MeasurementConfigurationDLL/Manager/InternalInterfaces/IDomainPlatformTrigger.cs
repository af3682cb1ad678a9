/*
 * A platform trigger in the domain model. It has an id, an editable name, a delay, a condition, an
 * optional timeout, a defines collection and validity flags, and it can be assigned to a triggered
 * raster or removed.
 */
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    public interface IDomainPlatformTrigger : ITrigger
    {
        string Id { get; }
        string Name { get; set; }
        bool IsValid { get; }
        double Delay { get; set; }
        string Condition { get; set; }
        IDomainPlatformTriggerDefines Defines { get; }
        bool UsesSimpleCondition { get; }
        double? Timeout { get; set; }
        void AssignToRaster(ITriggeredRaster triggeredRaster, RasterTriggerType rasterTriggerType);

        void Remove();
    }
}
