// Stand-in for the IPEmotion host's namespaces of the importer object model (CALVETIX.Acquisition.*, CALVETIX.Import.*) that the plug-in only imports.

namespace CALVETIX.Acquisition.Interface
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Acquisition.Model.Configuration
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Acquisition.Model.Ipe
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Acquisition.UserInterface.Explorer.Decorations
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Import.BaseClasses
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Import.Dialog.Controls
{
    internal static class NamespaceMarker { }
}

namespace CALVETIX.Import.Interfaces.Constants.Datalog
{
    internal static class NamespaceMarker { }
}
