/*
 * Base for DLT stations on an Ethernet connector. Subclasses supply the address accessors and the
 * protocol and transport layer writers. This class handles naming, custom links, gateway
 * parameters, migration of older IPv6 settings and the station export frame. DoExportStations
 * collects every exportable station into one dlt element. DoExport writes each station's name and
 * source, then its protocol parameters, trigger configuration and transport layer, in that order.
 * Export depends on CanExport, which needs the node and its parent active and a configuration
 * check that passes.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using System.Linq;

namespace EldeLio
{
    public abstract class EcuProtocolDlt : TriggerConfigForEcuProtocol, ILicensedFeature, ISignalEngineStation, ITriggerConfiguration, ISupportSubConfig, IEthernetDeviceMember, IPatchAfterLoad
    {
        protected abstract uint IpAddress();
        public abstract bool Ipv6ActiveFunc();
        public abstract void SetIpv6Active(bool active);
        protected abstract void SetIpAddressV6(string value);
        protected abstract string IpAddressV6();

        protected abstract string DoExportTransportLayer(DatalogConfigurationWriter iw);

        protected abstract string DoExportProtocolParameters(DatalogConfigurationWriter iw);

        public bool PatchingDone
        {
            get; private set;
        }

        /// <summary>
        /// Moves the older ipv6Active and ipv6 parameters into the subclass's own IPv6 storage. The
        /// old parameters are removed only when both exist, the flag is true and the address is
        /// non-empty; otherwise they stay. PatchingDone becomes true in every case, whether or not
        /// anything was moved.
        /// </summary>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            if (MalNode.HasParameterValue("ipv6Active") && MalNode.HasParameterValue("ipv6"))
            {
                var ipv6Address = MalNode.ReadParameterValue("ipv6", string.Empty).ToString();
                if ((bool)MalNode.ReadParameterValue("ipv6Active", false) && !string.IsNullOrEmpty(ipv6Address))
                {
                    SetIpAddressV6(ipv6Address);
                    SetIpv6Active(true);

                    MalNode.RemoveParameterValue("ipv6Active");
                    MalNode.RemoveParameterValue("ipv6");
                }
            }
            PatchingDone = true;
        }

        /// <summary>
        /// The UDP subclass casts the protocol's numeric log level to this enum and writes the
        /// name, so 3 is written as warn.
        /// </summary>
        public enum LogLevelType
        {
            all = -1,
            none = 0,
            fatal = 1,
            error = 2,
            warn = 3,
            info = 4,
            debug = 5,
            verbose = 6
        }

        public string LicenceIdentifier { get { return "SE_DLT"; } }

        public string StationName { get { return MalNode.Name; } }

        public IMalNode StationNode { get { return MalNode; } }

        public bool Ipv6Active { get { return Ipv6ActiveFunc(); } }

        public uint Ipv4Address { get { return IpAddress(); } }

        /// <summary>
        /// Same value as Ipv4Address, exposed under a second name.
        /// </summary>
        public uint Address => Ipv4Address;

        public string Ipv6Address { get { return IpAddressV6(); } }

        /// <summary>
        /// Resolved on every read by walking up the tree, so it is null when no ConnectorEth sits
        /// above the node.
        /// </summary>
        public IEthernetNetworkProvider NetworkProvider { get { return Connector; } }

        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            ModifyName(NodeSearchMode.Station);
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.DltStation);
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.DltStation);
        }

        public override void CleanupBeforeUserDelete()
        {
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.DltStation);
            base.CleanupBeforeUserDelete();
        }

        public bool GatewayActive
        {
            get { return (bool)MalNode.ReadParameterValue("gatewayActive", false); }
            set { MalNode.WriteParameterValue("gatewayActive", value); }
        }

        /// <summary>
        /// Stored as a byte mode in gatewayIpvXMode. 0x02 means IPv6; any other value means IPv4,
        /// including the default 0x01 used when the parameter is missing.
        /// </summary>
        public bool GatewayIpv6Active
        {
            get { return (byte)MalNode.ReadParameterValue("gatewayIpvXMode", (byte)0x01) == (byte)0x02; }
            set { MalNode.SetParameter("gatewayIpvXMode", value ? (byte)0x02 : (byte)0x01); }
        }

        public uint GatewayIpv4Address
        {
            get { return (uint)MalNode.ReadParameterValue("gatewayIpv4", 0U); }
            set { MalNode.WriteParameterValue("gatewayIpv4", value); }
        }

        public string GatewayIpv6Address
        {
            get { return MalNode.ReadParameterValue("gatewayIpv6", string.Empty).ToString(); }
            set { MalNode.WriteParameterValue("gatewayIpv6", value); }
        }

        /// <summary>
        /// Rejects a name already used by another station found through ISignalEngineStation under
        /// the system node. Only stations that are active both through their StationNode and
        /// through their own node count; otherwise the base check decides. For example, an inactive
        /// station named DLT1 does not block a new DLT1.
        /// </summary>
        public override string ValidationPropertyName(string newName)
        {
            var systemConfiguration = GetSystem();

            if (systemConfiguration != null
                && systemConfiguration.GetChildNodesByInterfaceType(typeof(ISignalEngineStation))
                                      .Where(x => x != MalNode && ((ISignalEngineStation)x.Extension).StationNode.Active)
                                      .ToList()
                                      .Any(x => x.Active && ((ISignalEngineStation)x.Extension).StationName == newName))
            {
                return Configuration.Properties.Resources.ErrorNotAllowedEqualNames;
            }

            return base.ValidationPropertyName(newName);
        }

        public void NotificationPropertyName(string newName)
        {
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.DltStation);
        }

        public void NotificationPropertyActive(bool newActiveState)
        {
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.DltStation, newActiveState);
        }

        public string ValidateIPv6Address(string newValue)
        {
            return Configuration.HelperClasses.IpProtocol.CheckIPv6Address(newValue);
        }

        public string ValidateIPv6GatewayAddress(string newValue)
        {
            return Configuration.HelperClasses.IpProtocol.CheckIPv6Address(newValue);
        }

        /// <summary>
        /// Checks the parent extension of each node, moving one level up per step, and returns the
        /// first ConnectorEth found. It returns null once it reaches a node with no parent.
        /// </summary>
        private static ConnectorEth FindParentConnectorEth(IMalNode malNode)
        {
            while (true)
            {
                if (malNode.ParentMalNode == null)
                {
                    return null;
                }
                else
                {
                    var result = malNode.ParentExtension as ConnectorEth;
                    if (result != null)
                        return result;

                    malNode = malNode.ParentMalNode;
                }
            }
        }

        private ConnectorEth Connector
        {
            get { return FindParentConnectorEth(MalNode); }
        }

        /// <summary>
        /// The states are ORed, so a problem reported by either the base check or the Ethernet
        /// member check shows in the result.
        /// </summary>
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok
                | base.CheckConfiguration()
                | CheckEthernetDeviceMember(null);
        }

        /// <summary>
        /// Both the station and its direct parent must be active, and the full configuration check
        /// must return Ok.
        /// </summary>
        public override bool CanExport()
        {
            if (!MalNode.Active)
                return false;

            if (!MalNode.ParentMalNode.Active)
                return false;

            return CheckConfiguration() == ConfigurationState.Ok;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            // Shows the export progress text on the node before writing.
            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingDlt);

            iw.WriteOpenTag("station");
            iw.WriteParameter("name", StationName, DatalogParameterType.String);
            // The source parameter is always written as an empty string.
            iw.WriteParameter("source", string.Empty, DatalogParameterType.String);

            DoExportProtocolParameters(iw);
            DoExportTriggerConfig(iw);
            DoExportTransportLayer(iw);

            iw.WriteCloseTag("station");

            return string.Empty;
        }

        public static void DoExportStations(DatalogConfigurationWriter iw, System.Collections.Generic.List<IMalNode> nodes)
        {
            // Filtering by CanExport before the open tag means no empty dlt element is written
            // when no station qualifies.
            System.Collections.Generic.List<IMalNode> dltNodes = nodes.Where(x => x.Extension is EcuProtocolDlt && ((EcuProtocolDlt)x.Extension).CanExport()).ToList();

            if (dltNodes.Count <= 0)
                return;

            iw.WriteOpenTag("dlt");
            foreach (var node in dltNodes)
            {
                ((EcuProtocolDlt)node.Extension).DoExport(iw);
            }
            iw.WriteCloseTag("dlt");
        }

        protected EcuProtocolDlt() : base("triggerMode", "start", "stop", TriggerSelectionOptions.Selectable)
        {
        }
    }
}
