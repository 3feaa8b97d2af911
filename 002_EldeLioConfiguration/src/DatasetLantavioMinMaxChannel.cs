using CALVETIX.IPEmotion.Acquisition;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    public class DatasetLantavioMinMaxChannel : ChannelLink, ISupportSubConfig
    {
        /// <summary>
        /// Null or empty input writes nothing. The active channel list is taken from the first
        /// node's system and applied to all nodes.
        /// </summary>
        public static void DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            var activeChannels = nodes[0].MalSystem.GetActiveChannelList();
            // Links whose channel is not active are dropped here; links with no channel but bound
            // to a subconfiguration are appended separately below.
            var subNodes = nodes.Where(x => activeChannels.Contains(((IMalChannelLink)x).LinkedChannel)).ToList();
            // OrderBy is a stable sort, so CAN signals with equal ExportOrder keep their input
            // order.
            var canSignalsWithExportOrder = subNodes.Where(x => ((IMalChannelLink)x).LinkedChannel.Extension is SignalCanManual).OrderBy(x => ((SignalCanManual)((IMalChannelLink)x).LinkedChannel.Extension).ExportOrder).ToList();

            var otherSignals = subNodes.Where(x => !(((IMalChannelLink)x).LinkedChannel.Extension is SignalCanManual)).ToList();
            // CAN Signals with ExportOrder need to be written in Export Order prior to all others thus they will be inserted at the beginning of the new signal list.
            canSignalsWithExportOrder.AddRange(otherSignals);
            // Inject all signals, that are linked to a dataset and not in the measurement as datablocks (do not result in an external signalsource)
            var subconfigSignals = nodes.Where(x => ((LoggerObject)x.Extension).IsLinkedToSubConfig && ((IMalChannelLink)x).LinkedChannel == null).ToList();
            // The final order is CAN signals by ExportOrder, then the other active signals, then
            // subconfiguration signals.
            canSignalsWithExportOrder.AddRange(subconfigSignals);
            foreach (var childNode in canSignalsWithExportOrder)
            {
                ((DatasetLantavioMinMaxChannel)childNode.Extension).DoExport(iw);
            }
        }

        /// <summary>
        /// The signal tag wraps the base link export and is written only when CanExport passes.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }
            iw.WriteOpenTag("signal");
            base.DoExport(iw);
            iw.WriteCloseTag("signal");
            return string.Empty;
        }
    }
}
