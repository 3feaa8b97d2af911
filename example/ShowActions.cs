using System;
using System.Linq;
using System.Reflection;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using DevExpress.Skins;

namespace EldeLio.Example
{
    public static partial class Program
    {
        /// <summary>
        /// The host's property-grid button: calls the extension's Show…(IMalNode[]) on the selected node (the plug-in opens
        /// its dialog and writes the user's choice), then shows the node's parameters that changed, as the grid refreshes them.
        /// </summary>
        private static int Show(MalConfiguration configuration, string path, string showName)
        {
            var node = FindNode(configuration, path);
            var method = node.Extension?.GetType().GetMethod(showName, BindingFlags.Instance | BindingFlags.Public, null, new[] { typeof(IMalNode[]) }, null);
            if (!showName.StartsWith("Show", StringComparison.Ordinal) || method == null)
            {
                Console.Error.WriteLine("node " + path + " (" + node.TypeName + ") has no button " + showName);
                return 1;
            }

            var before = node.GetParameterList().ToDictionary(x => x, x => node.GetParameter(x));
            MalPlugIn.CallHook(node, showName, (object)new[] { node });
            foreach (var name in node.GetParameterList().Where(x => !before.ContainsKey(x) || !Equals(before[x], node.GetParameter(x))))
            {
                Console.WriteLine(path + ": " + name + " = " + node.GetParameter(name));
            }
            return 0;
        }

        /// <summary>The skins registered with DevExpress's skin manager, which the host's look-and-feel options offer.</summary>
        private static void Skins()
        {
            foreach (SkinContainer skin in SkinManager.Default.Skins)
            {
                Console.WriteLine(skin.SkinName);
            }
        }
    }
}
