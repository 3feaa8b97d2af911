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
        private const string Usage =
            "usage: EldeLio.Example.exe <project.xml> [action...]\n" +
            "actions:\n" +
            "  export <file.cfg>   write the datalog configuration\n" +
            "  save <file.xml>     save the project\n" +
            "  show <node path> <ShowName>   the node's property-grid button Show...: opens the plug-in's dialog (needs a display)\n" +
            "  skins               list the skins registered with the skin manager\n";

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.Write(Usage);
                return 2;
            }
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
            var plugIn = new MalPlugIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EldeLio.Configuration.dll"));
            var configuration = MalProject.Load(projectFile, plugIn);
            var nodes = Flat(configuration).ToList();
            nodes.ForEach(x => MalPlugIn.CallHook(x, "InitAfterLoad"));
            var version = configuration.Version;
            if (version < MalProject.HostVersion)
            {
                nodes.ForEach(x => MalPlugIn.CallHook(x, "PatchAfterLoad", version.Major, version.Minor, version.Build));
            }
            return configuration;
        }

        public static int Run(MalConfiguration configuration, string[] actions)
        {
            var system = (IMalNode)configuration.ChildMalNodeList.OfType<IMalSystem>().First();
            for (var i = 0; i < actions.Length; i++)
            {
                switch (actions[i])
                {
                    case "export":
                        var nodes = MalPlugIn.CallHook(system, "GetNodesForMainConfig");
                        var error = (string)MalPlugIn.CallHook(system, "ExportMainConfig", actions[++i], nodes);
                        if (!string.IsNullOrEmpty(error))
                        {
                            Console.Error.WriteLine(error);
                            return 1;
                        }
                        Console.WriteLine("exported " + actions[i]);
                        break;
                    case "save":
                        MalPlugIn.CallHook(system, "PreSave");
                        ((IMalSystem)system).ExportSystem(actions[++i], true, false);
                        Console.WriteLine("saved " + actions[i]);
                        break;
                    case "show": if (Show(configuration, actions[++i], actions[++i]) != 0) return 1; break;
                    case "skins": Skins(); break;
                    default:
                        Console.Error.Write("unknown action " + actions[i] + "\n" + Usage);
                        return 2;
                }
            }
            return 0;
        }

        private static IEnumerable<IMalNode> Flat(IMalNode node)
        {
            return new[] { node }.Concat(node.ChildMalNodeList.SelectMany(Flat));
        }
    }
}
