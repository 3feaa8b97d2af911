// Namespaces of the host's UI library that the plug-in imports but takes no type from.
namespace CALVETIX.Visual.Controls.Contributor
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Visual.Controls.FileOperations.Export
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Visual.Dialogs.ControlElements
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Visual.Dialogs.ExceptionDialog
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Visual.PropertyGrid
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Visual.Types
{
    internal static class NamespaceMarker { }
}
