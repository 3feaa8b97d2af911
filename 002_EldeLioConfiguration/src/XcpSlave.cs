/*
 * Configures an XCP slave whose child nodes are links to Ethernet connectors of the system.
 * GetLinkTypeName decides which system children qualify as link targets. Each link stores an
 * isXcpSlave flag. CheckStateOfCustomLinks warns unless exactly one link or all links are flagged,
 * and DoExport writes an xcpslave block that reports "one" or "all" from the flagged active links.
 * For configurations from older versions, PatchAfterLoad moves each link's Active state into
 * isXcpSlave and takes Active from the matching target. It then syncs links and sets PatchingDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Model;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class XcpSlave : LoggerObject, IConnectorEthLinkContainer, ICustomLinkContainer, IPatchAfterLoad
    {
        /// <summary>
        /// Finds the system's Ethernet connector with the link's name and maps its type to a
        /// channel name. An empty result makes DoExport fall back to writing the channel number.
        /// </summary>
        private static string GetA2LEthernetChannelname(IMalNode malNode)
        {
            var linkTarget =
                ((IMalNode) malNode.MalSystem).ChildMalNodeList.Find(x => x is IMalConnectorEth && x.Name == malNode.Name);
            if (linkTarget is null)
            {
                return string.Empty;
            }
            switch (linkTarget.TypeName)
            {
                case "ConnectorEthOpenAbk":
                    return "openABK";
                case "ConnectorEthFront":
                    return "front";
                default:
                    return string.Empty;
            }
        }

        public override void InitAfterUserCreate()
        {
            // A newly created slave gets its links to the current target connectors at once.
            AddCustomLinks();
        }

        public bool PatchingDone { get; private set; }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // The affected versions are 15.10.0–15.10.2, 15.14.0, 16.10.0–16.10.1, 17.10.0 and
            // 18.2.0; links are matched to targets by name.
            if (major == 15 && minor == 10 && revision < 3 ||
                major == 15 && minor == 14 && revision < 1 ||
                major == 16 && minor == 10 && revision < 2 ||
                major == 17 && minor == 10 && revision < 1 ||
                major == 18 && minor == 2 && revision == 0)
            {
                var linkTargetNodes = GetLinkTargetNodes();
                foreach (var link in MalNode.ChildMalNodeList)
                {
                    var linkTargetNode = linkTargetNodes.Find(x => x.Name == link.Name);
                    if (linkTargetNode != null)
                    {
                        // The old Active value must be saved into isXcpSlave before it is
                        // overwritten with the target's state.
                        link.SetParameter("isXcpSlave", link.Active);
                        link.Active = linkTargetNode.Active;
                    }
                }
            }
            // Syncing runs for every loaded version, not only for patched ones.
            SyncCustomLinks();
            PatchingDone = true;
        }

        /// <summary>
        /// The member names are written verbatim into the export through ToString.
        /// </summary>
        public enum a2l_transportlayer_instances
        {
            one,
            all
        }

        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            // Internal Ethernet connectors never become link targets.
            if (linkTargetNode.Extension is ConnectorEthInternal) return string.Empty;
            if (linkTargetNode.Extension is ConnectorEthFeature)
            {
                // Feature connectors are accepted only on these two system types.
                if (((IMalNode) MalNode.MalSystem).TypeName == "SystemLoggerBarros" ||
                    ((IMalNode) MalNode.MalSystem).TypeName == "SystemLoggerBarros20")
                {
                    return "XcpSlaveChannel";
                }
            }
            // This check must come before the general ConnectorEth check so that Feature
            // connectors on other systems stay excluded.
            if (linkTargetNode.Extension is ConnectorEthFeature) return string.Empty;
            if (linkTargetNode.Extension is ConnectorEth) return "XcpSlaveChannel";
            return string.Empty;
        }

        public List<IMalNode> GetLinkTargetNodes()
        {
            // Targets are system children for which GetLinkTypeName gives a non-empty link type.
            return ((IMalNode) MalNode.MalSystem).ChildMalNodeList
                .Where(x => !String.IsNullOrEmpty(GetLinkTypeName(x))).ToList();
        }

        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // When the target has no "num" parameter, the link's chnum defaults to 1.
            var num = (ushort) linkTargetNode.ReadParameterValue("num", (ushort) 1);
            linkNode.SetParameter("chnum", num);
        }

        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // Ordering of links is delegated to the shared connector link index.
            return BusTraceBase.GetConnectorLinkIndex(linkNode);
        }

        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return "LinkedConnectorTypeName";
        }

        public ConfigurationState CheckStateOfCustomLinks()
        {
            var state = ConfigurationState.Ok;
            // Flagged links are counted whether or not they are active.
            var activeXcpSlaveCount = MalNode.ChildMalNodeList
                .Count(x => (bool) x.ReadParameterValue("isXcpSlave", false));
            // With three links, one or three flagged links pass, while zero or two flagged links
            // warn; with no links, 0 equals 0 and there is no warning.
            var warnOneOrAll = activeXcpSlaveCount != 1 && activeXcpSlaveCount != MalNode.ChildMalNodeList.Count;
            state |= ManageWarningStatus(UniqueStatusId.WarningXcpSlaveTransportLayerInstancesOneOrAll,
                Resources.WarningXcpSlaveTransportLayerInstancesOneOrAll,
                warnOneOrAll);
            // The cast assumes every child's extension is an XcpSlaveChannel. It warns when an
            // inactive link is still marked as link-active.
            var warnActiveInactive = MalNode.ChildMalNodeList.Any(link => link.Active == false && ((XcpSlaveChannel) link.Extension).LinkActive);
            state |= ManageWarningStatus(UniqueStatusId.WarningXcpSlaveChannelInactive, Resources.WarningAtLeastOneSelectedChannelIsInactive,
                warnActiveInactive);
            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState state = ConfigurationState.Ok;

            state |= CheckStateOfCustomLinks();

            return state;
        }

        public override bool CanExport()
        {
            if (!base.CanExport()) return false;

            var allChildrenExportable = true;
            foreach (var malNodeChild in MalNode.ChildMalNodeList)
            {
                // &= keeps looping, so every child's CheckConfiguration runs even after one has
                // failed.
                allChildrenExportable &= ((LoggerObject) malNodeChild.Extension).CheckConfiguration() ==
                                         ConfigurationState.Ok;
            }

            return allChildrenExportable;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) return String.Empty;

            iw.WriteOpenTag("xcpslave");
            iw.WriteParameter("a2l_in_dataset", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("a2l_in_webif", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("a2l_stripped", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("a2l_invert_measurementnames", MalNode, DatalogParameterType.Bool);
            // Unlike the warning check, a link here must be both active and flagged.
            var activeXcpSlaveLinks = MalNode.ChildMalNodeList
                .Where(x => x.Active && (bool) x.ReadParameterValue("isXcpSlave", false))
                .ToArray();
            // When the count is neither one nor the total number of children, no instances
            // parameter is written.
            if (activeXcpSlaveLinks.Length == 1)
            {
                iw.WriteParameter("a2l_transportlayer_instances",
                    a2l_transportlayer_instances.one.ToString(),
                    DatalogParameterType.StringWithoutInvComma);
                var a2LEthernetChannelname = GetA2LEthernetChannelname(activeXcpSlaveLinks[0]);
                if (!String.IsNullOrEmpty(a2LEthernetChannelname))
                    iw.WriteParameter("a2l_eth_channelname", a2LEthernetChannelname,
                        DatalogParameterType.StringWithoutInvComma);
                else
                    iw.WriteParameter("a2l_eth_channelnumber",
                        ((XcpSlaveChannel) activeXcpSlaveLinks[0].Extension).ChannelNumber,
                        DatalogParameterType.Integer);
            }
            else if (activeXcpSlaveLinks.Length == MalNode.ChildMalNodeList.Count)
            {
                iw.WriteParameter("a2l_transportlayer_instances",
                    a2l_transportlayer_instances.all.ToString(),
                    DatalogParameterType.StringWithoutInvComma);
            }
            // The transport layer is always written as UDP/IP.
            iw.WriteOpenTag("transportlayer");
            iw.WriteLine("type=udp_ip");
            iw.WriteCloseTag("transportlayer");
            iw.WriteCloseTag("xcpslave");
            return string.Empty;
        }

        public static void DoExportXcpSlave(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Slaves are picked by type name. Each extension is cast to XcpSlave, and its return
            // value is discarded because output goes to iw.
            foreach (var node in nodes.Where(x => x.TypeName == "XcpSlave"))
            {
                ((XcpSlave) node.Extension).DoExport(iw);
            }
        }
    }
}
