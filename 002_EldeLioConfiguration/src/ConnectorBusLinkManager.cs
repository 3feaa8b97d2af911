/*
 * Forwards adding, renaming and removing a connector node's link to the inherited link helpers,
 * giving them every node in that node's system whose extension is an IConnectorBusLinkContainer.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;
using IPE = CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class ConnectorBusLinkManager : LoggerObject
    {
        private static List<IPE.IMalNode> GetContainerNodes(IPE.IMalSystem malSystem)
        {
            // The container list is rebuilt on each call, so containers added since an earlier
            // call are found, and an empty list is passed on unchanged.
            return GetAllChildNodesFlat(malSystem, false).Where(x => x.Extension is IConnectorBusLinkContainer).ToList();
        }

        public static void AddConnectorLink(IPE.IMalNode connectorNode)
        {
            AddCustomLink(GetContainerNodes(connectorNode.MalSystem), connectorNode);
        }

        public static void RenameConnectorLink(IPE.IMalNode linkTargetNode)
        {
            RenameCustomLink(GetContainerNodes(linkTargetNode.MalSystem), linkTargetNode);
        }

        public static void RemoveConnectorLink(IPE.IMalNode connectorNode)
        {
            RemoveCustomLink(GetContainerNodes(connectorNode.MalSystem), connectorNode);
        }
    }
}
