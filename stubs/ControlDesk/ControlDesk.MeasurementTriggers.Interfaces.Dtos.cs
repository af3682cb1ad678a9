// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos.

using System.Collections.Generic;
using torneTec.ControlDesk.Rasters.Interfaces.Dtos;

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos
{
    public enum RasterTriggerType
    {
        Start,
        Stop,
        StartTrigger = Start,
        StopTrigger = Stop,
    }

    public class DefineDto
    {
        public DefineDto(string symbolName, string uri)
        {
            SymbolName = symbolName;
            Uri = uri;
        }

        public string SymbolName { get; }

        public string Uri { get; }
    }

    public class PlatformTriggerDto
    {
        public PlatformTriggerDto(string id, string name, string condition, double delay, double? timeout, bool isValid, IReadOnlyCollection<DefineDto> defines)
        {
            Id = id;
            Name = name;
            Condition = condition;
            Delay = delay;
            Timeout = timeout;
            IsValid = isValid;
            Defines = defines;
        }

        public string Id { get; }

        public string Name { get; }

        public string Condition { get; }

        public double Delay { get; }

        public double? Timeout { get; }

        public bool IsValid { get; }

        public IReadOnlyCollection<DefineDto> Defines { get; }
    }

    public class RasterTriggerDto
    {
        public RasterTriggerDto(string id, RasterIdDto rasterId, RasterTriggerType rasterTriggerType, string assignedPlatformTriggerId, bool isEnabled, bool isValid, bool isReadyForUse)
        {
            Id = id;
            RasterId = rasterId;
            RasterTriggerType = rasterTriggerType;
            AssignedPlatformTriggerId = assignedPlatformTriggerId;
            IsEnabled = isEnabled;
            IsValid = isValid;
            IsReadyForUse = isReadyForUse;
        }

        public string Id { get; }

        public RasterIdDto RasterId { get; }

        public RasterTriggerType RasterTriggerType { get; }

        public string AssignedPlatformTriggerId { get; }

        public bool IsEnabled { get; }

        public bool IsValid { get; }

        public bool IsReadyForUse { get; }
    }
}
