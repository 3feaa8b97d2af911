using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio.Example
{
    public static partial class Program
    {
        /// <summary>
        /// The host's export of the chosen nodes as a sub-configuration: it marks them (parameter "subconfig"), so that
        /// the main configuration leaves them out, and writes them with their children to the include file; the
        /// include refers to what stays in the main configuration by alias. A .ccmi file is the sub-configuration
        /// container: the include (named after the file) with the tool configuration (the project as save writes it).
        /// </summary>
        private static bool SubConfig(MalConfiguration configuration, IMalNode system, string file, IEnumerable<string> paths)
        {
            var chosen = paths.Select(x => FindNode(configuration, x)).ToList();
            chosen.ForEach(x => x.SetParameter("subconfig", file));
            var logger = (Logger)system.Extension;
            var nodes = chosen.SelectMany(Flat).Distinct().ToList();
            logger.ReferenceViaAlias = true;
            string error;
            if (file.EndsWith(".ccmi", StringComparison.OrdinalIgnoreCase))
            {
                string project = Path.GetTempFileName(), name = Path.GetFileNameWithoutExtension(file);
                ((IMalSystem)system).ExportSystem(project, true, false);
                var workspace = ((DatalogConfiguration)configuration.Extension).WorkspaceFileName;
                using (var isz = new MemoryStream(File.ReadAllBytes(project)))
                {
                    error = new CcmiWriter(system, nodes, string.IsNullOrEmpty(workspace) ? null : logger.GetDataLogContainerReader(workspace),
                        name + ".cfginclude", isz, name + ".isz", string.Empty).ExportConfiguration(file);
                }
                File.Delete(project);
            }
            else
            {
                error = logger.ExportSubConfig(file, nodes, string.Empty);
            }
            logger.ReferenceViaAlias = false;
            return Report(error, "exported " + file);
        }

        /// <summary>The host's "export configuration" to a datalog container (.ccmc).</summary>
        private static bool Container(IMalNode system, string file)
        {
            return Report(((Logger)system.Extension).ExportContainer(file), "exported " + file);
        }

        private static bool Report(string error, string done)
        {
            if (!string.IsNullOrEmpty(error))
            {
                Console.Error.WriteLine(error);
                return false;
            }
            Console.WriteLine(done);
            return true;
        }
    }
}
