using System;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;

namespace EldeLio.Example
{
    public static partial class Program
    {
        /// <summary>
        /// candb &lt;connector path&gt; &lt;file&gt; [xml]: the host's CAN database export of a CAN connector (or its free-running
        /// protocol): the plug-in validates, proposes the file name (used when the file given is a directory), then exports.
        /// </summary>
        private static bool CanDb(MalConfiguration configuration, string[] actions, ref int i)
        {
            string path = actions[++i];
            string file = actions[++i];
            bool xml = i + 1 < actions.Length && actions[i + 1] == "xml";
            if (xml)
            {
                i++;
            }
            IMalNode node = FindNode(configuration, path);
            var warning = (string)MalPlugIn.CallHook(node, "ValidationBeforeCanDbExport");
            if (!string.IsNullOrEmpty(warning))
            {
                Console.Error.WriteLine(warning);
                return false;
            }
            var name = (string)MalPlugIn.CallHook(node, "GetCanDbExportFileName", Path.GetFileNameWithoutExtension(file));
            if (Directory.Exists(file))
            {
                file = Path.Combine(file, name + (xml ? ".xml" : ".dbc"));
            }
            try
            {
                var text = (string)MalPlugIn.CallHook(node, xml ? "ExportToXmlCanDb" : "ExportToCanDb", file);
                if (!string.IsNullOrEmpty(text))
                {
                    Console.WriteLine(text);
                }
            }
            catch (ApplicationException e)
            {
                Console.Error.WriteLine(e.Message);
                return false;
            }
            Console.WriteLine("exported " + file);
            return true;
        }
    }
}
