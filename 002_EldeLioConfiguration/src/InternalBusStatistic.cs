/*
 * Keeps the statistic signal children of a bus connector node in line with that connector's kind.
 * ValidateAddComponent decides which child type names are allowed. It looks for a CAN, LIN,
 * FlexRay or Ethernet connector above the node, in that order, and checks the matching static
 * list. InitAfterUserCreate and PatchAfterLoad both walk a copy of the child list and drop
 * children that fail that check. On load, a plain state signal under a FlexRay connector is first
 * swapped for its FlexRay type at the same position, with its settings and channel links carried
 * over. RenameConnector writes a renamed connector's new name into the names of the statistic
 * signals below it.
 */
using System;
using System.IO.Compression;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using static EldeLio.Configuration.HelperClasses.TemplateNames;
using CALVETIX.IPEmotion.Acquisition.MalApi;

// ReSharper disable CheckNamespace

namespace EldeLio
// ReSharper restore CheckNamespace
{
    public class InternalBusStatistic : InternalSignalGroup, ISupportSubConfig, IPatchAfterLoad
    {
        public override void InitAfterUserCreate()
        {
            // we can not add any bus statistic signals before creation of node in tree because we have to check parent node type
            // and we are not able to check it here
            // all bus statistic signals will be removed at this point

            foreach (var child in MalNode.ChildMalNodeList.ToList())
            {
                // A child whose type is allowed for the connector found above is kept. ToList on
                // the loop makes a copy, so removing children during the loop does not disturb the
                // enumeration.
                if (ValidateAddComponent(child.TypeName)) continue;

                MalNode.RemoveComponent(child, false);
            }

            // The base hook runs after the pruning and writes a fresh guid into the node.
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// Returns the replacement type for a child that is not allowed here, or an empty string
        /// when there is none. Only one mapping exists: BusStatisticSignalState becomes
        /// BusStatisticSignalStateFlexRay when this group sits directly under a node whose
        /// extension is a FlexRay connector. Any other type, or the same type under a CAN parent,
        /// yields empty, and the caller then just deletes the child.
        /// </summary>
        private string PatchType(string originalType)
        {
            if (originalType == "BusStatisticSignalState"
                && MalNode.ParentMalNode != null
                && MalNode.ParentMalNode.Extension is ConnectorFlexRay)
            {
                return "BusStatisticSignalStateFlexRay";
            }

            return string.Empty;
        }

        /// <summary>
        /// Only PatchAfterLoad sets it, through the private setter, and nothing sets it back to
        /// false.
        /// </summary>
        public bool PatchingDone { get; private set; }

        /// <summary>
        /// Runs over a copy of the child list and gives each child one of three outcomes. Hidden
        /// children are removed. Children allowed for the connector are kept untouched. All others
        /// are removed, after an optional replacement from PatchType has taken their place.
        /// </summary>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            foreach (var child in MalNode.ChildMalNodeList.ToList())
            {
                var removeNode = child;   // -> closure access to removeNode
                // Hidden children are dropped before the type check, so even an allowed type
                // disappears when it is not visible.
                if (!removeNode.Visible)
                {
                    MalNode.RemoveComponent(removeNode, false);
                    continue;
                }
            
                if (ValidateAddComponent(child.TypeName)) continue;
                string newType = PatchType(child.TypeName);

                // replace old CAN/LIN/ETH BusStatisticSignal* signal with new BusStatisticSignal*Can/...
                if (!string.IsNullOrEmpty(newType))
                {
                    // The index is taken while the old node is still in the list, so the
                    // replacement is moved into the slot the old node held; e.g. an old node at
                    // index 2 gets its replacement moved to index 2.
                    int index = MalNode.ChildMalNodeList.IndexOf(removeNode);  // possibly to costly but ok for patching

                    var patchedNode = MalNode.AddComponent(newType);
                    // we want to have the replacement at the same position (alphabetical order is not respected by standard AddComponent, but before PatchAfterLoad happens, which means the correct new type move themselfves to correct position before...) 
                    MalNode.MoveComponent(patchedNode, index);
                    if (patchedNode != null)
                    {
                        // Activity, name and comment come over from the old node, which still
                        // exists at this point.
                        patchedNode.Active = removeNode.Active;
                        patchedNode.Name = removeNode.Name;
                        patchedNode.Comment = removeNode.Comment;
                        // parameters indivudually per signal
                        if (removeNode.HasParameterValue("special"))
                            patchedNode.WriteParameterValue("special", removeNode.ReadParameterValue("special", string.Empty));
                        // As with special above, signalnumber is copied only when the old node
                        // stores it; otherwise the new node keeps its own default.
                        if (removeNode.HasParameterValue("signalnumber"))
                            patchedNode.WriteParameterValue("signalnumber", removeNode.ReadParameterValue("signalnumber", 0));
                        if (removeNode.HasParameterValue("persistence"))
                        {
                            // persistence_dataset is copied only inside this branch, so it travels
                            // only together with a stored persistence value.
                            patchedNode.WriteParameterValue("persistence", removeNode.ReadParameterValue("persistence", Signal.PersistenceTypes.dataset));
                            if (removeNode.HasParameterValue("persistence_dataset"))
                                patchedNode.WriteParameterValue("persistence_dataset", removeNode.ReadParameterValue("persistence_dataset", string.Empty));
                        }
                        // re-link sensors
                        foreach (var link in LoggerObject.GetAllChannelLinksOfSystem(removeNode.MalSystem).Where(x => x.LinkedChannel == removeNode))
                        {
                            // Every channel link in the system that pointed at the old node is
                            // re-pointed to the replacement before the old node is removed below.
                            link.LinkedChannel = patchedNode;
                        }
                    }
                }

                // Reached for every child that was neither hidden nor allowed, whether or not a
                // replacement was added.
                MalNode.RemoveComponent(removeNode, false);
            }

            // mark patching done after patck all nodes even if no patches are needed (new InternalBusStatistic), in order to prevent default creation of bus statistic signals in InitAfterLoad
            PatchingDone = true;
        }

        /// <summary>
        /// Checks are tried in the fixed order CAN, LIN, FlexRay, Ethernet, and each one looks at
        /// all ancestors, not only the nearest connector. A group with none of these above it
        /// accepts no type, so every child is rejected. For example, BusStatisticSignalLoad passes
        /// under CAN or LIN but fails under FlexRay, whose list has no load signal.
        /// </summary>
        public bool ValidateAddComponent(string typeName)
        {
            if (this.GetAncestorWithExtensionType(typeof(ConnectorCan)) != null)
            {
                return CanStatisticSignals.Contains(typeName);
            }
            
            if (this.GetAncestorWithExtensionType(typeof(ConnectorLin)) != null)
            {
                return LinStatisticSignals.Contains(typeName);
            }

            if (this.GetAncestorWithExtensionType(typeof(ConnectorFlexRay)) != null)
            {
                return FlexRayStatisticSignals.Contains(typeName);
            }

            if (this.GetAncestorWithExtensionType(typeof(ConnectorEth)) != null)
            {
                return EthStatisticSignals.Contains(typeName);
            }

            return false;
        }
        
        /// <summary>
        /// Nodes whose extension is not a Connector are ignored. The connector's PreviousName is
        /// the text searched for and its current name is the replacement. Only the first ordinal
        /// occurrence in each name is replaced. E.g. with previous name CAN1 and new name CAN_A, a
        /// signal named CAN1_Load becomes CAN_A_Load.
        /// </summary>
        public static void RenameConnector(IMalNode connectorNode)
        {
            if (!(connectorNode.Extension is Connector connector)) 
                return;
            
            var pattern = connector.PreviousName;
            var replace = connectorNode.Name;
            
            foreach (var internalBusStatistic in connectorNode.GetChildListOfType(nameof(InternalBusStatistic), false))
            {
                foreach (var statisticSignal in internalBusStatistic.ChildMalNodeList)
                {
                    // node names
                    var pos = statisticSignal.Name.IndexOf(pattern, StringComparison.Ordinal);
                    var length = pattern.Length;
                    if (pos >= 0)
                    {
                        statisticSignal.Name = statisticSignal.Name.Substring(0, pos) + replace + statisticSignal.Name.Substring(pos + length);
                    }
                    // display names of signal
                    if (!(statisticSignal is IMalChannel channel)
                        || statisticSignal.Name == channel.DisplayIdentifier)
                        continue;
                    // The display identifier is rewritten only for channels whose identifier
                    // differs from the node name just updated. It uses the same first-occurrence
                    // replacement and pattern length as above.
                    pos = channel.DisplayIdentifier.IndexOf(pattern, StringComparison.Ordinal);
                    if (pos >= 0)
                    {
                        channel.DisplayIdentifier = channel.DisplayIdentifier.Substring(0, pos) + replace + channel.DisplayIdentifier.Substring(pos + length);
                    }
                }
            }
        }

        /// <summary>
        /// Type names allowed under a CAN connector; nameof yields each type's simple name, which
        /// is compared with a child's TypeName.
        /// </summary>
        private static readonly string[] CanStatisticSignals =
        {
            nameof(BusStatisticSignalState),
            nameof(BusStatisticSignalLoad),
            nameof(BusStatisticSignalAbsMsg),
            nameof(BusStatisticSignalRateMsg),
            nameof(BusStatisticSignalAbsNormalStd),
            nameof(BusStatisticSignalAbsNormalExt),
            nameof(BusStatisticSignalAbsRemoteStd),
            nameof(BusStatisticSignalAbsRemoteExt),
            nameof(BusStatisticSignalAbsError),
            nameof(BusStatisticSignalRateNormalStd),
            nameof(BusStatisticSignalRateNormalExt),
            nameof(BusStatisticSignalRateRemoteStd),
            nameof(BusStatisticSignalRateRemoteExt),
            nameof(BusStatisticSignalRateError)
        };

        /// <summary>
        /// LIN allows only the state, load and message count and rate signals, a subset of the CAN
        /// list.
        /// </summary>
        private static readonly string[] LinStatisticSignals =
        {
            nameof(BusStatisticSignalState),
            nameof(BusStatisticSignalLoad),
            nameof(BusStatisticSignalAbsMsg),
            nameof(BusStatisticSignalRateMsg)
        };

        /// <summary>
        /// FlexRay uses its own state type instead of BusStatisticSignalState, which is the one
        /// type PatchType converts.
        /// </summary>
        private static readonly string[] FlexRayStatisticSignals =
        {
            nameof(BusStatisticSignalStateFlexRay),
            nameof(BusStatisticSignalAbsStatic),
            nameof(BusStatisticSignalAbsDynamic),
            nameof(BusStatisticSignalAbsNull),
            nameof(BusStatisticSignalAbsError),
            nameof(BusStatisticSignalRateMsg),
            nameof(BusStatisticSignalRateStatic),
            nameof(BusStatisticSignalRateDynamic),
            nameof(BusStatisticSignalRateNull),
            nameof(BusStatisticSignalRateError)
        };

        /// <summary>
        /// Ethernet has no state or load signal; its list covers link state, speed, duplex mode and
        /// packet, byte and error counts and rates.
        /// </summary>
        private static readonly string[] EthStatisticSignals =
        {
            nameof(BusStatisticSignalLinkUp),
            nameof(BusStatisticSignalLinkSpeed),
            nameof(BusStatisticSignalDuplexMode),
            nameof(BusStatisticSignalAbsPackets),
            nameof(BusStatisticSignalRatePackets),
            nameof(BusStatisticSignalAbsBytes),
            nameof(BusStatisticSignalRateBytes),
            nameof(BusStatisticSignalAbsError),
            nameof(BusStatisticSignalRateError)
        };
    }
}
