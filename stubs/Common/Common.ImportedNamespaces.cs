// Stand-in for the maker's common framework assemblies: namespaces the files import without using any
// of their types. Each holds one empty internal marker so that the imports resolve.

namespace torneTec.Common.Accessors
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Automation.Events
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Automation.Types
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Automation.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.CmnDS
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Collections
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Config
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Events
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.ExceptionHandling
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.OsUtilities.FileSystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.QueryContainers
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Serialize
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.ServiceProviderInterfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Visualization
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.Xml
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.MeasurementDataModel
{
    internal static class NamespaceMarker
    {
    }
}

namespace torneTec.Common.RasterService
{
    internal static class NamespaceMarker
    {
    }
}
