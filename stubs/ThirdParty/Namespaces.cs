// Namespaces of third-party libraries that the plug-in only imports (no type of theirs is used).
// (ScriptEngine itself and its class SyntaxCheck are the plug-in's own. IPE.Emotion.Acquisition.MalApi.Helper is
// left out: a global namespace IPE would clash with the plug-in's alias `using IPE = CALVETIX.IPEmotion.Acquisition.MalApi;`.)
namespace ScriptEngine.Handler
{
    internal static class NamespaceMarker { }
}

namespace ScriptEngine.Parser
{
    internal static class NamespaceMarker { }
}

namespace ScriptEngine.Scanner
{
    internal static class NamespaceMarker { }
}

namespace ScriptEngine.FormulaCreator
{
    internal static class NamespaceMarker { }
}

namespace SimpleScriptEditorLib
{
    internal static class NamespaceMarker { }
}

namespace EcuCommBase
{
    internal static class NamespaceMarker { }
}

namespace Lantavio.CsOmanager.Common
{
    internal static class NamespaceMarker { }
}

namespace Lantavio.IPEmotion.Datalog.Configurator
{
    internal static class NamespaceMarker { }
}

namespace LantavioLicensingWrapper
{
    internal static class NamespaceMarker { }
}

namespace LantavioUtilities
{
    internal static class NamespaceMarker { }
}

namespace DataImport.Utilities
{
    internal static class NamespaceMarker { }
}
