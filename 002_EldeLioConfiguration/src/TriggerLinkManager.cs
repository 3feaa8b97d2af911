/*
 * Forwards adding, renaming and removing a trigger node's link to the inherited link helpers,
 * giving them every node in that node's system whose extension is an ITriggerLinkContainer.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;
using IPE = CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class TriggerLinkManager : LoggerObject
    {
        private static List<IPE.IMalNode> GetContainerNodes(IPE.IMalSystem malSystem)
        {
            return GetAllChildNodesFlat(malSystem, false).Where(x => x.Extension is ITriggerLinkContainer).ToList();
        }

        public static void AddTriggerLink(IPE.IMalNode triggerNode)
        {
            AddCustomLink(GetContainerNodes(triggerNode.MalSystem), triggerNode);         
        }

        public static void RenameTriggerLink(IPE.IMalNode linkTargetNode)
        {
            // The system to search comes from the renamed target node itself, so only containers
            // in that node's own system are handed on.
            RenameCustomLink(GetContainerNodes(linkTargetNode.MalSystem), linkTargetNode);
        }

        public static void RemoveTriggerLink(IPE.IMalNode triggerNode)
        {
            RemoveCustomLink(GetContainerNodes(triggerNode.MalSystem), triggerNode);
        }
    }
}
