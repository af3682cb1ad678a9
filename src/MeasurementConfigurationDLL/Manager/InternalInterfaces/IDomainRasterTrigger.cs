/*
 * A trigger bound to one raster, with a trigger type, an enable switch, validity and ready-for-use
 * flags, and an assigned platform trigger that UnassignTrigger detaches.
 */
using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;

namespace torneTec.MeasurementConfiguration.Manager.InternalInterfaces
{
    public interface IDomainRasterTrigger : ITrigger
    {
        string Id { get; }
        IRaster Raster { get; }
        RasterTriggerType Type { get; }
        bool IsEnabled { get; set; }
        bool IsValid { get; }
        bool IsReadyForUse { get; }
        IDomainPlatformTrigger AssignedPlatformTrigger { get; }

        void UnassignTrigger();
    }
}
