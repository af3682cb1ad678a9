// Stand-in for the host's assemblies: namespaces that files of src/ import with `using` but take no type from.
// A namespace exists for the compiler only through a type in it, so each gets one internal marker class.

namespace torneTec.ControlDesk.CmnExceptionLogger
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.Configuration.Settings
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.DataAccessInterfaces
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.Infrastructure.ApplicationMessaging
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.MeasurementConfiguration
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.MeasurementConfiguration.Infrastructure.Util
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.Options
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.ProgressBar
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.Ribbon
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ControlDesk.VariablesManagementInterfaces.NG
{
    internal static class NamespaceMarker { }
}

namespace torneTec.Diagnostics
{
    internal static class NamespaceMarker { }
}

namespace torneTec.InterfaceDefinitions.Platform
{
    internal static class NamespaceMarker { }
}

namespace torneTec.InternalAutomationInterfaces
{
    internal static class NamespaceMarker { }
}

namespace torneTec.LegacyRasterService.Interfaces
{
    internal static class NamespaceMarker { }
}

namespace torneTec.LegacyVarDescInterfaces
{
    internal static class NamespaceMarker { }
}

namespace torneTec.Serializing
{
    internal static class NamespaceMarker { }
}

namespace torneTec.ToolAutomation
{
    internal static class NamespaceMarker { }
}

namespace VariableDescription
{
    internal static class NamespaceMarker { }
}
