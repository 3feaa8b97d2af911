using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Host;

namespace EldeLio.Example
{
    public static partial class Program
    {
        /// <summary>
        /// The host's export of the chosen nodes as a sub-configuration: it marks them (parameter "subconfig"), so that
        /// the main configuration leaves them out, and writes them with their children to the include file; the
        /// include refers to what stays in the main configuration by alias.
        /// </summary>
        private static bool SubConfig(MalConfiguration configuration, IMalNode system, string file, IEnumerable<string> paths)
        {
            var chosen = paths.Select(x => FindNode(configuration, x)).ToList();
            chosen.ForEach(x => x.SetParameter("subconfig", file));
            var logger = (Logger)system.Extension;
            logger.ReferenceViaAlias = true;
            var error = logger.ExportSubConfig(file, chosen.SelectMany(Flat).Distinct().ToList(), string.Empty);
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
