// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.Rasters.Interfaces.Dtos.

using System;
using torneTec.Common.DataTypes;

namespace torneTec.ControlDesk.Rasters.Interfaces.Dtos
{
    public enum RasterTriggeringCapability
    {
        None,
        Calibration,
        Stimulation,
    }

    /// <summary>Identifies a raster by its name and the name of its raster container (platform); equal when both are.</summary>
    public sealed class RasterIdDto : IEquatable<RasterIdDto>
    {
        public RasterIdDto(string id, string rasterContainerId)
        {
            Id = id;
            RasterContainerId = rasterContainerId;
        }

        public string Id { get; }

        public string RasterContainerId { get; }

        public bool Equals(RasterIdDto other)
        {
            return other is not null && Id == other.Id && RasterContainerId == other.RasterContainerId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as RasterIdDto);
        }

        public override int GetHashCode()
        {
            return ((Id?.GetHashCode() ?? 0) * 397) ^ (RasterContainerId?.GetHashCode() ?? 0);
        }
    }

    public class RasterDto
    {
        public RasterDto(RasterIdDto id, RasterTypes type, RasterTriggeringCapability triggeringCapability)
        {
            Id = id;
            Type = type;
            TriggeringCapability = triggeringCapability;
        }

        public RasterIdDto Id { get; }

        public RasterTypes Type { get; }

        public RasterTriggeringCapability TriggeringCapability { get; }
    }
}
