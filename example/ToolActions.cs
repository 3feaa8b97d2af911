using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using CALVETIX.Shared.Types;

namespace EldeLio.Example
{
    public static partial class Program
    {
        /// <summary>
        /// The node at the path: names from below the configuration node joined by '/', e.g.
        /// "ARCOS 1.5/CAN 01/ECUs/ECU 1". Throws ArgumentException when there is none.
        /// </summary>
        internal static IMalNode FindNode(MalConfiguration configuration, string path)
        {
            IMalNode node = configuration;
            foreach (string name in path.Split('/'))
            {
                node = node.ChildMalNodeList.FirstOrDefault(x => x.Name == name)
                    ?? throw new ArgumentException("no node " + path + " (" + name + " not found)");
            }
            return node;
        }

        /// <summary>
        /// The user presses a function button of the selected node (the property grid's Func…(IMalNode[]), or a
        /// menu item such as the Ecu's ConvertA2LToCfgInclude): the host calls it with the selected nodes.
        /// </summary>
        private static bool Func(MalConfiguration configuration, string path, string function)
        {
            IMalNode node = FindNodeWith(configuration, path, function);
            return ShowStatus(configuration, () => MalPlugIn.CallHook(node, function, new object[] { new[] { node } }));
        }

        /// <summary>
        /// The host sends a command to the node (no dialogs): CommandNotification_&lt;name&gt;(byte[] of the text).
        /// </summary>
        private static bool Command(MalConfiguration configuration, string path, string name, string text)
        {
            IMalNode node = FindNodeWith(configuration, path, "CommandNotification_" + name);
            return ShowStatus(configuration, () => MalPlugIn.CallHook(node, "CommandNotification_" + name, Encoding.Default.GetBytes(text)));
        }

        /// <summary>The host's check before a node's file import or export, where it has one (a non-empty answer stops it).</summary>
        private static readonly Dictionary<string, string> FileChecks = new Dictionary<string, string>
        {
            ["ExportFederScriptExchangeXml"] = "ValidateScriptBeforeFederExchangeXmlExport",
            ["ImportFederScriptExchangeXml"] = "ValidateFederImportScriptParameters",
        };

        /// <summary>
        /// The host's file import or export on a node: Name(string) with one file or Name(string[]) with several, after the
        /// host's check; prints what it returns (the error text, empty when done) and the status messages it leaves.
        /// </summary>
        private static bool NodeFile(MalConfiguration configuration, string path, string name, List<string> files)
        {
            IMalNode node = FindNodeWith(configuration, path, name);
            if (files.Count == 0)
            {
                throw new ArgumentException(name + " needs a file (a path holding a '/')");
            }
            if (FileChecks.TryGetValue(name, out string check))
            {
                // An import's check gets the file and the user's selection (the plug-in's checks don't read it), an export's nothing.
                object[] args = name.StartsWith("Import", StringComparison.Ordinal) ? new object[] { files[0], null } : new object[0];
                string refusal = (string)MalPlugIn.CallHook(node, check, args);
                if (!string.IsNullOrEmpty(refusal))
                {
                    Console.WriteLine(name + " " + path + " refused: " + refusal);
                    return true;
                }
            }
            object file = files.Count == 1 ? (object)files[0] : files.ToArray();
            return ShowStatus(configuration, () =>
            {
                string result = (string)MalPlugIn.CallHook(node, name, file);
                Console.WriteLine(name + " " + path + (string.IsNullOrEmpty(result) ? " done" : ": " + result));
            });
        }

        /// <summary>The node at the path, if its extension has the public method (the host offers no other).</summary>
        private static IMalNode FindNodeWith(MalConfiguration configuration, string path, string method)
        {
            IMalNode node = FindNode(configuration, path);
            if (node.Extension == null || !node.Extension.GetType().GetMethods().Any(x => x.Name == method))
            {
                throw new ArgumentException(path + " has no " + method);
            }
            return node;
        }

        /// <summary>
        /// Runs the call and prints the status messages it left at the nodes, as the host shows them; false if one is an error.
        /// </summary>
        private static bool ShowStatus(MalConfiguration configuration, Action call)
        {
            List<MalNode> nodes = Flat(configuration).OfType<MalNode>().ToList();
            var before = new HashSet<MalStatusMessage>(nodes.SelectMany(x => x.StatusMessages));
            call();
            bool ok = true;
            foreach (MalNode node in nodes)
            {
                foreach (MalStatusMessage message in node.StatusMessages.Where(x => !before.Contains(x)))
                {
                    Console.WriteLine((message.Type == StatusType.Error ? "Error" : message.Type.ToString()) + " " + PathOf(node) + ": " + message.Text);
                    ok &= message.Type != StatusType.Error;
                }
            }
            return ok;
        }

        /// <summary>The node's path as FindNode takes it.</summary>
        private static string PathOf(IMalNode node)
        {
            var names = new List<string>();
            for (; node != null && !(node is MalConfiguration); node = node.ParentMalNode)
            {
                names.Insert(0, node.Name);
            }
            return string.Join("/", names);
        }
    }
}
