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
