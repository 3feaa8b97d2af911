// Stand-in for host namespaces (CALVETIX.IPEmotion.*, CALVETIX.Configuration.*, CALVETIX.IPEformulaCtc.*) that the plug-in
// only imports: each needs to exist, nothing from it is used.

namespace CALVETIX.IPEmotion.Acquisition.GUI.DataStorage
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Acquisition.MalApi.Export
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Acquisition.MalApi.Extensions
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Acquisition.MalApi.Import
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Acquisition.MalApiEx.ErrorHandling
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Acquisition.Model
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Acquisition.Model.Devices
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Acquisition.Model.Extensions
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Import.Interfaces
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.Model
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEmotion.SharedResources
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Configuration.MalApiEx.Types
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Configuration.MalApiEx.Types.Exceptions
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.IPEformulaCtc.Wrapper
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Applications
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Common
{
    internal static class NamespaceMarker { }
}
