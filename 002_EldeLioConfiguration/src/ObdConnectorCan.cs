/*
 * Exposes a CAN OBD connector as its own station, deleting and exporting through the base helpers.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class ObdConnectorCan : EcuProtocolKwpOnCan
    {
        public override string StationName => MalNode.Name;

        public override IMalNode StationNode => MalNode;

        public override void CleanupBeforeUserDelete() => CleanupBeforeUserDeleteForChildren();

        public override bool CanExport() => BaseCanExport();
    }
}
