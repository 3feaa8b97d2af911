/*
 * Configures a diagnostic job sequence as a start/stop trigger and keeps its custom links in step
 * with the node's life. Links are added on create and load, renamed with the node, switched with
 * the active flag and removed before delete. Validation combines the inherited trigger check with
 * a name check. The name check requires the name to be unique among every job sequence that
 * GetAllJobNodesOfSystem finds.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    public class DiagnosticJobSequence : TriggerConfigWithStartStop, ITriggerConfiguration
    {
        /// <summary>
        /// Passes the parameter names the base trigger logic reads for mode, start, stop, pretime
        /// and posttime.
        /// </summary>
        public DiagnosticJobSequence() : base("triggerMode", "start", "stop", "pretime", "posttime", TriggerSelectionOptions.Selectable)
        {
        }

        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.DiagnosticJobSequence);
        }

        public override void InitAfterLoad()
        {
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.DiagnosticJobSequence);
        }

        public override void CleanupBeforeUserDelete()
        {
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.DiagnosticJobSequence);
        }

        public void NotificationPropertyName(string newName)
        {
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.DiagnosticJobSequence);
        }

        public void NotificationPropertyActive(bool newValue)
        {
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.DiagnosticJobSequence, newValue);
        }

        public ConfigurationState CheckName()
        {
            ConfigurationState state = ConfigurationState.Ok;

            // The node itself is in this list, so it is excluded by reference. The name comparison
            // is an exact, case-sensitive string match.
            var jobNodes = GetAllJobNodesOfSystem(MalNode.MalSystem);
            var errorForSameJobNodeName = jobNodes.Any(x => x.Name == MalNode.Name && (x != MalNode));
            state = state | ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Configuration.Properties.Resources.ErrorNotAllowedEqualNames, errorForSameJobNodeName);

            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckName() | CheckTriggerConfiguration();
        }

        /// <summary>
        /// Walks a fixed five-level path down from each connector, keeping only direct children
        /// with the listed type names at every level: ECU configuration, ECU, UDS protocol,
        /// DiagnosticUnit and finally DiagnosticJobSequence. A job sequence placed anywhere else in
        /// the tree is not found, so its name is not compared.
        /// </summary>
        public static List<IMalNode> GetAllJobNodesOfSystem(IMalSystem malSystem)
        {
            List<IMalNode> ecuConfigurationNodes = new List<IMalNode>();

            var connectorNodes = Connector.GetAllConnectorNodesOfSystem(malSystem);
            foreach (var connectorNode in connectorNodes)
                ecuConfigurationNodes.AddRange(connectorNode.ChildMalNodeList.Where(y => y.TypeName == "CanEcuConfiguration" || y.TypeName == "EthEcuConfiguration"));

            List<IMalNode> ecuNodes = new List<IMalNode>();
            ecuConfigurationNodes.ForEach(x => ecuNodes.AddRange(x.ChildMalNodeList.Where(y => y.TypeName == "CanEcu" || y.TypeName == "EthEcu")));

            List<IMalNode> protocolNodes = new List<IMalNode>();
            ecuNodes.ForEach(x => protocolNodes.AddRange(x.ChildMalNodeList.Where(y => y.TypeName == "CanProtocolUds" || y.TypeName == "CanFdProtocolUds" || y.TypeName == "EthProtocolUds")));

            List<IMalNode> diagnosticUnits = new List<IMalNode>();
            protocolNodes.ForEach(x => diagnosticUnits.AddRange(x.ChildMalNodeList.Where(y => y.TypeName == "DiagnosticUnit")));

            List<IMalNode> jobNodes = new List<IMalNode>();
            diagnosticUnits.ForEach(x => jobNodes.AddRange(x.ChildMalNodeList.Where(z => z.TypeName == "DiagnosticJobSequence").ToList()));

            return jobNodes;
        }
    }
}
