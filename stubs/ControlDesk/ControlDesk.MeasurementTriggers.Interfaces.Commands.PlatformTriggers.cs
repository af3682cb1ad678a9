// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers.

using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Commands;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers
{
    public class AddPlatformTriggerCommand : ApplicationCommandBase<PlatformTriggerDto>
    {
        public AddPlatformTriggerCommand(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class AddPlatformTriggerDefineCommand : ApplicationCommandBase<DefineDto>
    {
        public AddPlatformTriggerDefineCommand(string platformTriggerId, string symbolName, string uri)
        {
            PlatformTriggerId = platformTriggerId;
            SymbolName = symbolName;
            Uri = uri;
        }

        public string PlatformTriggerId { get; }

        public string SymbolName { get; }

        public string Uri { get; }
    }

    public class AssignPlatformTriggerToRasterTriggerCommand : ApplicationCommandBase
    {
        public AssignPlatformTriggerToRasterTriggerCommand(string rasterTriggerId, string platformTriggerId)
        {
            RasterTriggerId = rasterTriggerId;
            PlatformTriggerId = platformTriggerId;
        }

        public string RasterTriggerId { get; }

        public string PlatformTriggerId { get; }
    }

    public class RemovePlatformTriggerCommand : ApplicationCommandBase
    {
        public RemovePlatformTriggerCommand(string platformTriggerId)
        {
            PlatformTriggerId = platformTriggerId;
        }

        public string PlatformTriggerId { get; }
    }

    public class RemovePlatformTriggerDefineCommand : ApplicationCommandBase
    {
        public RemovePlatformTriggerDefineCommand(string platformTriggerId, string symbolName)
        {
            PlatformTriggerId = platformTriggerId;
            SymbolName = symbolName;
        }

        public string PlatformTriggerId { get; }

        public string SymbolName { get; }
    }

    public class RenamePlatformTriggerCommand : ApplicationCommandBase
    {
        public RenamePlatformTriggerCommand(string platformTriggerId, string newName)
        {
            PlatformTriggerId = platformTriggerId;
            NewName = newName;
        }

        public string PlatformTriggerId { get; }

        public string NewName { get; }
    }

    public class RenamePlatformTriggerDefineSymbolNameCommand : ApplicationCommandBase<DefineDto>
    {
        public RenamePlatformTriggerDefineSymbolNameCommand(string platformTriggerId, string symbolName, string newSymbolName)
        {
            PlatformTriggerId = platformTriggerId;
            SymbolName = symbolName;
            NewSymbolName = newSymbolName;
        }

        public string PlatformTriggerId { get; }

        public string SymbolName { get; }

        public string NewSymbolName { get; }
    }

    public class SetPlatformTriggerConditionCommand : ApplicationCommandBase
    {
        public SetPlatformTriggerConditionCommand(string platformTriggerId, string condition)
        {
            PlatformTriggerId = platformTriggerId;
            Condition = condition;
        }

        public string PlatformTriggerId { get; }

        public string Condition { get; }
    }

    public class SetPlatformTriggerDefineUriCommand : ApplicationCommandBase
    {
        public SetPlatformTriggerDefineUriCommand(string platformTriggerId, string symbolName, string uri)
        {
            PlatformTriggerId = platformTriggerId;
            SymbolName = symbolName;
            Uri = uri;
        }

        public string PlatformTriggerId { get; }

        public string SymbolName { get; }

        public string Uri { get; }
    }

    public class SetPlatformTriggerDelayCommand : ApplicationCommandBase
    {
        public SetPlatformTriggerDelayCommand(string platformTriggerId, double delay)
        {
            PlatformTriggerId = platformTriggerId;
            Delay = delay;
        }

        public string PlatformTriggerId { get; }

        public double Delay { get; }
    }

    public class SetPlatformTriggerTimeoutCommand : ApplicationCommandBase
    {
        public SetPlatformTriggerTimeoutCommand(string platformTriggerId, double? timeout)
        {
            PlatformTriggerId = platformTriggerId;
            Timeout = timeout;
        }

        public string PlatformTriggerId { get; }

        public double? Timeout { get; }
    }
}
