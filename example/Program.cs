/*
 * Entry point of the example host. The first argument names the project, which Load reads with the
 * plug-in before running the load hooks; Run then carries out the remaining arguments as actions,
 * from left to right. Run keeps one index into the action list, and each action consumes its own
 * arguments by advancing that index, so the next loop step lands on the next action name. All
 * later actions share the configuration and its system node, and open replaces both. A failed
 * action ends the run with 1, an unknown action ends it with 2, and logger ends it with its own
 * code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;

namespace EldeLio.Example
{
    /// <summary>
    /// The example host: loads the plug-in and a project file as the IPEmotion host does, then runs the user's actions.
    /// </summary>
    public static partial class Program
    {
        /// <summary>
        /// Printed when no project is given and after an unknown action or logger step.
        /// </summary>
        private const string Usage =
            "usage: EldeLio.Example.exe <project.xml> [action...]\n" +
            "actions:\n" +
            "  export <file.cfg>   write the datalog configuration\n" +
            "  save <file.xml>     save the project\n" +
            "  logger <address> <user> <password> <step>...   talk to the logger, steps (to the end): detect login logout heartbeat general hardware additionalhardware platform configinfo licenses putconfig <file> getconfig <dir> putinclude <path> <file> getinclude <path> <dir> firmware <file> restart unified\n" +
            "  importer            build a small ECU description in the importer object model and print it\n" +
            "  candb <connector path> <file> [xml]   export a CAN connector's messages as CAN database (.dbc; xml: XML CANdb)\n" +
            "  func <node path> <FuncName>          press the node's function button (FuncName(IMalNode[]))\n" +
            "  command <node path> <Name> <text>    send CommandNotification_<Name> with the text as bytes\n" +
            "  add <parent> <TypeName> <name>    create a node, unless its parent refuses (nodes are named by path: Logger/Triggers/Start)\n" +
            "  change <node> <TypeName>          change a node's type, unless it refuses\n" +
            "  paste <source> <target>           paste a copy of the source below the target (or where the target says)\n" +
            "  delete <node>                     delete a node, unless it refuses\n" +
            "  rename <node> <new name>          rename a node; its references follow\n" +
            "  set <node> <name> <value>         set a property (Active, Comment) or a parameter, unless the plug-in refuses the value\n" +
            "  check                             check the configuration: status messages by node\n" +
            "  licences                          the licences the configuration needs\n" +
            "  container <file.ccmc>             export the datalog container (datalog.cfg, tool configuration, files)\n" +
            "  open <file.ccmc>                  open a datalog container: its tool configuration becomes the project\n" +
            "  subconfig <file> <node path>...   export the nodes (paths hold a '/') as a sub-configuration include (.ccmi: its container)\n" +
            "  file <node path> <Name> <file>...   the node's file import or export Name(file) (files hold a '/')\n" +
            "  show <node path> <ShowName>   the node's property-grid button Show...: opens the plug-in's dialog (needs a display)\n" +
            "  skins               list the skins registered with the skin manager\n";

        public static int Main(string[] args)
        {
            // Without a project there is nothing to act on, so the usage goes to standard error
            // and the exit code is 2.
            if (args.Length < 1)
            {
                Console.Error.Write(Usage);
                return 2;
            }
            // Only I/O, invalid-data and argument exceptions become a message and exit code 1. Set
            // raises ArgumentException for an unreadable value, and Open raises
            // InvalidDataException for a container without a tool configuration. Other exceptions
            // pass through.
            try
            {
                var configuration = Load(args[0]);
                return Run(configuration, args.Skip(1).ToArray());
            }
            catch (Exception e) when (e is IOException || e is InvalidDataException || e is ArgumentException)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        /// <summary>
        /// Loads the plug-in beside the example and the project; then the load hooks: InitAfterLoad on every node, and
        /// PatchAfterLoad with the version of a project saved by an older host.
        /// </summary>
        public static MalConfiguration Load(string projectFile)
        {
            // The plug-in assembly is looked up in the application's base directory, not the
            // current directory.
            var plugIn = new MalPlugIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EldeLio.Configuration.dll"));
            var configuration = MalProject.Load(projectFile, plugIn);
            // The node list is taken once, before any hook runs, so a node that a hook adds gets
            // neither hook. InitAfterLoad runs on every node before any PatchAfterLoad.
            var nodes = Flat(configuration).ToList();
            nodes.ForEach(x => MalPlugIn.CallHook(x, "InitAfterLoad"));
            var version = configuration.Version;
            // PatchAfterLoad runs only for a project whose version is below
            // MalProject.HostVersion. It receives that version's major, minor and build numbers,
            // e.g. 2, 1 and 0 for version 2.1.0.
            if (version < MalProject.HostVersion)
            {
                nodes.ForEach(x => MalPlugIn.CallHook(x, "PatchAfterLoad", version.Major, version.Minor, version.Build));
            }
            return configuration;
        }

        public static int Run(MalConfiguration configuration, string[] actions)
        {
            // The first IMalSystem among the configuration's children is the node that export,
            // save, check, licences, container and subconfig work on.
            var system = (IMalNode)configuration.ChildMalNodeList.OfType<IMalSystem>().First();
            for (var i = 0; i < actions.Length; i++)
            {
                switch (actions[i])
                {
                    case "export":
                        // The result of GetNodesForMainConfig goes unchanged into
                        // ExportMainConfig. actions[++i] is evaluated before the message is built,
                        // so the message names the file.
                        var nodes = MalPlugIn.CallHook(system, "GetNodesForMainConfig");
                        if (!Report((string)MalPlugIn.CallHook(system, "ExportMainConfig", actions[++i], nodes), "exported " + actions[i])) return 1;
                        break;
                    case "save":
                        // PreSave runs before the project is written.
                        MalPlugIn.CallHook(system, "PreSave");
                        ((IMalSystem)system).ExportSystem(actions[++i], true, false);
                        Console.WriteLine("saved " + actions[i]);
                        break;
                    case "importer": Importer(); break;
                    case "add": Add(configuration, actions[++i], actions[++i], actions[++i]); break;
                    case "change": Change(configuration, actions[++i], actions[++i]); break;
                    case "paste": Paste(configuration, actions[++i], actions[++i]); break;
                    case "delete": Delete(configuration, actions[++i]); break;
                    case "rename": Rename(configuration, actions[++i], actions[++i]); break;
                    case "set": Set(configuration, actions[++i], actions[++i], actions[++i]); break;
                    case "check": Check(configuration, system); break;
                    case "licences": Licences(system); break;
                    case "subconfig":
                        // subconfig takes the file and then every following argument that holds a
                        // '/'. For "subconfig out.ccmi Logger/A Logger/B check" the paths are the
                        // two nodes and i moves on by 3, so the loop's increment lands on check.
                        var paths = actions.Skip(i + 2).TakeWhile(x => x.Contains("/")).ToList();
                        if (!SubConfig(configuration, system, actions[i + 1], paths)) return 1;
                        i += 1 + paths.Count;
                        break;
                    case "skins": Skins(); break;
                    case "container": if (!Container(system, actions[++i])) return 1; break;
                    // Later actions work on the opened project; the project loaded from args[0] is
                    // no longer used.
                    case "open": configuration = Open(actions[++i], out system); break;
                    // logger takes every remaining argument as its steps, so no action can follow
                    // it.
                    case "logger": return Logger(configuration, actions.Skip(i + 1).ToArray());
                    // CanDb advances i itself: by 2, or by 3 with the optional xml.
                    case "candb": if (!CanDb(configuration, actions, ref i)) return 1; break;
                    case "func": if (!Func(configuration, actions[++i], actions[++i])) return 1; break;
                    case "file":
                        // file takes the node, the Name, and then the arguments that hold a '/'; i
                        // moves past the node, the name and each file.
                        var files = actions.Skip(i + 3).TakeWhile(x => x.Contains("/")).ToList();
                        if (!NodeFile(configuration, actions[i + 1], actions[i + 2], files)) return 1;
                        i += 2 + files.Count;
                        break;
                    case "command": if (!Command(configuration, actions[++i], actions[++i], actions[++i])) return 1; break;
                    case "show": if (Show(configuration, actions[++i], actions[++i]) != 0) return 1; break;
                    default:
                        Console.Error.Write("unknown action " + actions[i] + "\n" + Usage);
                        return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Walks the tree in pre-order: the node, then each child's whole subtree in child order.
        /// The sequence is lazy and reads the tree again on each enumeration, which is why callers
        /// take a list before they change the tree.
        /// </summary>
        private static IEnumerable<IMalNode> Flat(IMalNode node)
        {
            return new[] { node }.Concat(node.ChildMalNodeList.SelectMany(Flat));
        }
    }
}
