/*
 * Collects the nodes whose type name marks them as boolean, limit or range monitoring channels,
 * and exports each one through its own extension. The comparison enums are shared with the channel
 * classes. OperationMode values are written to the export by their member names, and ParameterMode
 * values are read from per-slot byte parameters.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class Monitoring : LoggerObject
    {
        /// <summary>
        /// Stored as an int in the "mode" parameter; MonitoringLimitChannel.DoExport writes the
        /// member name, so a stored 3 is exported as "gte".
        /// </summary>
        public enum OperationMode : int
        {
            lt  = 0,
            lte = 1,
            eq  = 2,
            gte = 3,
            gt  = 4,
            @bool = 5
        }

        public enum ParameterMode : byte
        {
            none = 0,
            @static = 1,
            @dynamic = 2
        }

        /// <summary>
        /// Exact type-name strings used as the membership test; a node of any other type is left
        /// out of the monitoring list and out of the export.
        /// </summary>
        private static readonly string[] MonitoringChannelTypeNames = new[] { "MonitoringBooleanChannel", "MonitoringLimitChannel", "MonitoringRangeChannel" };

        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }

        public static List<IMalNode> GetMonitoringChannelList(List<IMalNode> nodes)
        {
            // Keeps the input order and returns a new list, so callers can iterate it while the
            // source list stays untouched.
            return nodes.Where(x => MonitoringChannelTypeNames.Contains(x.TypeName)).ToList();
        }

        public static void DoExportMonitoringChannels(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Each matching node's Extension is cast to LoggerObject, and each channel writes its
            // own export block in list order.
            foreach (var node in GetMonitoringChannelList(nodes))
            {
                ((LoggerObject)node.Extension).DoExport(iw);
            }
        }
    }
}
