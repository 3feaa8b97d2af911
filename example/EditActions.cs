using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio.Example
{
    /// <summary>
    /// The user's edits of the project tree, with the plug-in hooks the host calls around them: add, delete, rename,
    /// set a parameter, the configuration check and the licences the configuration needs. A node is named by its path,
    /// the names below the configuration node joined by '/' (e.g. "Logger/Triggers/Start").
    /// </summary>
    public static partial class Program
    {
        /// <summary>
        /// The host asks the parent (MalPlugIn.MayAdd: its ValidateAddComponent and the node description's predicate for the
        /// TypeName), creates the node under it, names it and calls InitAfterUserCreate on it; lists every node that came with
        /// it (its children, links elsewhere).
        /// </summary>
        private static void Add(MalConfiguration configuration, string parentPath, string typeName, string name)
        {
            IMalNode parent = FindNode(configuration, parentPath);
            if (!((MalNode)parent).PlugIn.MayAdd(parent, typeName))
            {
                Console.WriteLine("add " + parentPath + "/" + name + " (" + typeName + ") refused");
                return;
            }
            var before = Flat(configuration).ToList();
            IMalNode node = parent.AddComponent(typeName);
            node.Name = name;
            MalPlugIn.CallHook(node, "InitAfterUserCreate");
            Flat(configuration).Where(x => !before.Contains(x)).ToList().ForEach(x => Console.WriteLine("added " + PathOf(x) + " (" + x.TypeName + ")"));
        }

        /// <summary>
        /// The user changes the node's type: its ValidateChangeComponent may refuse; else the parent's ChangeComponent, then the
        /// parent's OnChangeNotification with the new and the old node; prints the new node.
        /// </summary>
        private static void Change(MalConfiguration configuration, string path, string typeName)
        {
            IMalNode node = FindNode(configuration, path);
            string error = (string)MalPlugIn.CallHook(node, "ValidateChangeComponent", typeName);
            if (!string.IsNullOrEmpty(error))
            {
                Console.WriteLine("change " + path + " refused: " + error);
                return;
            }
            IMalNode parent = node.ParentMalNode;
            int index = parent.ChildMalNodeList.IndexOf(node);
            parent.ChangeComponent(node, typeName);
            MalPlugIn.CallHook(parent, "OnChangeNotification", parent.ChildMalNodeList[index], node);
            Console.WriteLine("changed " + path + " (" + parent.ChildMalNodeList[index].TypeName + ")");
        }

        /// <summary>The user pastes the copied source onto the target (MalClipboard.Paste); prints where it landed and the status messages left.</summary>
        private static void Paste(MalConfiguration configuration, string sourcePath, string targetPath)
        {
            IMalNode source = FindNode(configuration, sourcePath), target = FindNode(configuration, targetPath);
            ShowStatus(configuration, () =>
            {
                IMalNode landing = MalClipboard.Paste(source, target);
                Console.WriteLine(landing == null ? "paste " + sourcePath + " " + targetPath + " refused" : "pasted " + sourcePath + " to " + PathOf(landing));
            });
        }

        /// <summary>Deletes the node unless it refuses; lists every node that went with it.</summary>
        private static void Delete(MalConfiguration configuration, string path)
        {
            var before = Flat(configuration).ToDictionary(x => x, PathOf);
            if (!MalHost.Delete(FindNode(configuration, path)))
            {
                Console.WriteLine("delete " + path + " refused");
                return;
            }
            var after = Flat(configuration).ToList();
            before.Where(x => !after.Contains(x.Key)).ToList().ForEach(x => Console.WriteLine("deleted " + x.Value));
        }

        private static void Rename(MalConfiguration configuration, string path, string newName)
        {
            string error = MalHost.Rename(FindNode(configuration, path), newName);
            Console.WriteLine(string.IsNullOrEmpty(error) ? "renamed " + path + " to " + newName : "rename " + path + " refused: " + error);
        }

        /// <summary>
        /// The property grid: the text is read as the property's or parameter's current type (or, for a parameter the node
        /// doesn't have yet, the type the node description gives it or its validation/notification hook takes), then the
        /// plug-in may refuse it; the status messages the edit leaves are printed.
        /// </summary>
        private static void Set(MalConfiguration configuration, string path, string parameter, string text)
        {
            IMalNode node = FindNode(configuration, path);
            Type type = MalHost.PropertyType(parameter) ?? node.ReadParameterValue(parameter, null)?.GetType()
                ?? ((MalNode)node).PlugIn.ParameterType(node.TypeName, parameter) ?? HookParameterType(node, parameter) ?? typeof(string);
            object value;
            try
            {
                value = type.IsEnum ? Enum.Parse(type, text) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                throw new ArgumentException("'" + text + "' is no " + type.Name + " value for " + parameter + ".", e);
            }
            ShowStatus(configuration, () =>
            {
                string error = MalHost.SetParameter(node, parameter, value);
                Console.WriteLine(string.IsNullOrEmpty(error) ? "set " + path + " " + parameter + "=" + text : "set " + path + " " + parameter + " refused: " + error);
            });
        }

        /// <summary>
        /// The host's check: every node's status is cleared, the plug-in checks every active node, then each node's
        /// status messages are listed with its path (nothing for a clean project).
        /// </summary>
        private static void Check(MalConfiguration configuration, IMalNode system)
        {
            Flat(configuration).ToList().ForEach(x => ((MalNode)x).ClearStatus());
            Helper.CheckConfiguration(system);
            foreach (IMalNode node in Flat(configuration))
            {
                ((MalNode)node).StatusMessages.ForEach(x => Console.WriteLine(PathOf(node) + ": " + (x.Type == StatusType.Error ? "Error" : x.Type.ToString()) + ": " + x.Text));
            }
        }

        /// <summary>The licences the configured features need (informational: nothing is compared or unlocked).</summary>
        private static void Licences(IMalNode system)
        {
            Helper.CheckLicences(system);
            Console.WriteLine(((MalNode)system).StatusMessages.Last().Text);
        }

        /// <summary>The type the node's validation or notification hook of the parameter takes, null when it has none.</summary>
        private static Type HookParameterType(IMalNode node, string parameter)
        {
            var names = MalHost.Hooks(node, parameter, true).Concat(MalHost.Hooks(node, parameter, false)).ToList();
            return node.Extension?.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => names.Contains(x.Name) && x.GetParameters().Length == 1)
                .Select(x => x.GetParameters()[0].ParameterType).FirstOrDefault(x => x != typeof(object));
        }
    }
}
