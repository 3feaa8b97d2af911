// Namespaces of the maker's shared libraries that the plug-in only imports (no type of theirs is used;
// CALVETIX.Shared.Base exists through Base.ErrorHandling).
namespace CALVETIX.Shared.Base.Helper
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Shared.Base.Log
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Shared.Base.Types
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Shared.BaseEx.ErrorHandling
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Shared.Errors
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Shared.Types.Configuration
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Shared.Types.Validation
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Shared.XmlSerialize
{
    internal static class NamespaceMarker { }
}
