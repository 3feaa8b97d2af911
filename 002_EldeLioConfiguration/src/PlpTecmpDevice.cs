using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    /// <summary>
    /// Checks that the parent Ethernet connector is set up for PLP/TECMP and that passive bus spec
    /// ids of child channels are unique across the system.
    /// </summary>
    public class PlpTecmpDevice : LoggerObject
    {
        /// <summary>
        /// The IP address should be static and the subnet mask reasonable, too.
        /// </summary>
        public static List<IpV4AddressNetMask> ReasonableIpAddresses => new List<IpV4AddressNetMask>()
        {
            new IpV4AddressNetMask(0x0A680310u, 0xFFFFFF00), // 10.104.3.16/24
            new IpV4AddressNetMask(0x0A680311u, 0xFFFFFF00), // 10.104.3.17/24
            new IpV4AddressNetMask(0x0A680312u, 0xFFFFFF00)  // 10.104.3.18/24
        };

        public static uint Network => 0x0A680300u;

    #region NodeInitialization

    #endregion NodeInitialization

    #region Parameters and properties

        /// <summary>
        /// Null when the parent is not a ConnectorEth; PlpConfigured and TecmpConfigured assume it
        /// is not.
        /// </summary>
        private ConnectorEth ParentEthConnector => MalNode.ParentMalNode.Extension as ConnectorEth;

        public bool PlpConfigured => ParentEthConnector.PlpActive;

        public bool TecmpConfigured => ParentEthConnector.TecmpActive;

        public static string LicencesForChannel(IMalNode malNode)
        {
            var ret = string.Empty;
            if (!(malNode.ParentMalNode.Extension is PlpTecmpDevice plpTecmp))
            {
                return string.Empty;
            }

            if (plpTecmp.PlpConfigured)
            {
                ret += "BI_PLP";
            }

            if (plpTecmp.TecmpConfigured)
            {
                if (!string.IsNullOrEmpty(ret))
                {
                    ret += ",";
                }

                ret += "BI_TECMP";
            }

            return ret;
        }

    #endregion Parameters and properties

        /// <summary>
        /// Base initialisation runs before the children, and cleanup below runs in reverse order.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            InitAfterUserCreateForChildren();
        }

        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
            base.CleanupBeforeUserDelete();
        }

    #region Check user input

        private static bool IpConfigurationCorrect(ConnectorEth ethIface)
        {
            // With neither protocol active the check fails whatever the address is.
            if (!ethIface.PlpActive && !ethIface.TecmpActive)
            {
                return false;
            }

            // Only the host address is compared, since the mask is always forced to 0xFFFFFF00;
            // the connector's own mask is never checked.
            return ReasonableIpAddresses.Contains(new IpV4AddressNetMask(ethIface.PlpTecmpIpAddress, 0xFFFFFF00));
        }

        private static bool PassiveSettingsSelected(ConnectorEth ethIface)
            => ethIface.PassivePlp || ethIface.PassiveTecmp;

        /// <summary>
        /// Checks, if the parent connector's network settings are set up correctly.
        /// In this case TECMP and/ or PLP are active and configured with a static IP address
        /// somewhere between 10.104.3.16/24 and 10.104.3.18/24 and no dhcp client is used.
        /// Since this channel can operate as passive and/or active producer or as a consumer,
        /// the check passes as well, if one of the passive settings is selected.
        /// </summary>
        public ConfigurationState CheckParentNetworkSettings()
        {
            // default = OK
            ConfigurationState retState = ConfigurationState.Ok;

            bool error = false;
            ConnectorEth ethIface = ParentEthConnector;
            // No error for an inactive node or parent, or a non-Ethernet parent. Passive settings
            // suppress the error even with DHCP or an unlisted address.
            if (MalNode.Active &&
                MalNode.ParentMalNode.Active &&
                (ethIface != null) &&
                (ethIface.UseDhcpClient || !IpConfigurationCorrect(ethIface)) &&
                !PassiveSettingsSelected(ethIface))
            {
                error = true;
            }

            retState |= ManageErrorStatus(UniqueStatusId.ErrorPlpTecmpIpMustBeActivatedAndSelected, Configuration.Properties.Resources.ErrorPlpTecmpIpMustBeActivatedAndSelected, error);

            // if plp and tecmp are in use
            ConnectorEth conEth = ParentEthConnector;
            if (conEth != null && conEth.PlpActive && conEth.TecmpActive)
            {
                // Informational only; retState is not changed.
                MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationPlpTecmpBothActive);
            }

            return retState;
        }

        public ConfigurationState CheckPassiveState()
        {
            // default = OK
            ConfigurationState retState = ConfigurationState.Ok;

            bool warning = false;
            ConnectorEth ethIface = ParentEthConnector;
            if (ethIface.PassivePlp ||
                ethIface.PassiveTecmp)
            {
                // One child with an activated passive bus spec id is enough to clear the warning.
                warning = !MalNode.ChildMalNodeList.Any(x => (bool)x.ReadParameterValue("passiveBusSpecIdActivated", false));
            }

            // The warning is attached to the Ethernet connector, not to this device.
            retState |= ethIface.ManageWarningStatus(UniqueStatusId.WarningPlpTecmpPassiveMustBeSetForChildNodes, Configuration.Properties.Resources.WarningPlpTecmpPassiveMustBeSetForChildNodes, warning);
            return retState;
        }

        /// <summary>
        /// Ids are compared across the children of every PlpTecmpDevice in the system, but only
        /// this device's children receive the warning.
        /// </summary>
        public ConfigurationState CheckBusSpecId()
        {
            // default = OK
            ConfigurationState retState = ConfigurationState.Ok;

            // get all connectors of system
            List<IMalNode> allConnectors = Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem);

            // get all PlpTecmp devices as children of connectors
            List<IMalNode> allPlpTecmpNodes = new List<IMalNode>();
            foreach (IMalNode connector in allConnectors)
            {
                allPlpTecmpNodes.AddRange(connector.ChildMalNodeList.Where(x => x.Extension is PlpTecmpDevice).ToList());
            }

            // get all child nodes of devices
            List<IMalNode> allChildNodes = new List<IMalNode>();
            foreach (IMalNode plpTecmpDevice in allPlpTecmpNodes)
            {
                allChildNodes.AddRange(plpTecmpDevice.ChildMalNodeList);
            }

            // collect all problematic nodes here
            Dictionary<uint, IMalNode> foundBusSpecIds = new Dictionary<uint, IMalNode>();
            List<IMalNode> problemNodeList = new List<IMalNode>();
            foreach (IMalNode childNode in allChildNodes)
            {
                // Children without an activated id are ignored, so their stored ids may repeat
                // freely.
                if ((bool)childNode.ReadParameterValue("passiveBusSpecIdActivated", false))
                {
                    uint candidate = (uint)childNode.ReadParameterValue("passive_tecmp_plp_busspecid", 0u);
                    // The first child seen in traversal order keeps the id. On a clash the later
                    // node is flagged if it is ours, otherwise the earlier one if that is ours. An
                    // id of 0 counts like any other.
                    if (foundBusSpecIds.ContainsKey(candidate))
                    {
                        if (MalNode.ChildMalNodeList.Contains(childNode))
                        {
                            problemNodeList.Add(childNode);
                        }
                        else if (MalNode.ChildMalNodeList.Contains(foundBusSpecIds[candidate]))
                        {
                            problemNodeList.Add(foundBusSpecIds[candidate]);
                        }
                    }
                    else
                    {
                        foundBusSpecIds.Add(candidate, childNode);
                    }
                }
            }

            // manage error
            foreach (IMalNode childNode in MalNode.ChildMalNodeList)
            {
                bool warning = problemNodeList.Contains(childNode);
                // Each child's extension must be a LoggerObject. Every child is passed through,
                // with false for unflagged ones.
                retState |= ((LoggerObject)childNode.Extension).ManageWarningStatus(UniqueStatusId.WarningPlpTecmpBusSpecIdMustBeUniqe, Configuration.Properties.Resources.WarningPlpTecmpBusSpecIdMustBeUniqe, warning);
            }

            return retState;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // default state
            ConfigurationState retState = ConfigurationState.Ok;

            // All checks always run and their states are OR-combined, so one failing check does
            // not hide the others.
            retState |= base.CheckConfiguration();

            // check network settings
            retState |= CheckParentNetworkSettings();

            // if passive settings are selected in the parent channel, at least one child node must use a passive bus spec id
            retState |= CheckPassiveState();

            // check bus spec id
            retState |= CheckBusSpecId();

            return retState;
        }
    #endregion Check user input
    }
}
