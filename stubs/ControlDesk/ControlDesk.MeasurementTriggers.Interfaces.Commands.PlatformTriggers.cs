// Stand-in for the host's service interface assemblies: namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers.

namespace torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers
{
    public class AddPlatformTriggerCommand { }
    public class AddPlatformTriggerDefineCommand { }
    public class AssignPlatformTriggerToRasterTriggerCommand { }
    public class RemovePlatformTriggerCommand { }
    public class RemovePlatformTriggerDefineCommand { }
    public class RenamePlatformTriggerCommand { }
    public class RenamePlatformTriggerDefineSymbolNameCommand { }
    public class SetPlatformTriggerConditionCommand { }
    public class SetPlatformTriggerDefineUriCommand { }
    public class SetPlatformTriggerDelayCommand { }
    public class SetPlatformTriggerTimeoutCommand { }
}
