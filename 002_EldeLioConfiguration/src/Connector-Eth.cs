/*
 * Defines the Ethernet connector variants of a logger configuration, each bound to a MalNode and
 * specializing ConnectorEth. Several variants derive a fixed IPv4 address, held as a uint, from
 * the owning system's type name and the deprecated-range option. Others assign channel numbers and
 * names on creation, gate export on their parent's state, or limit which child components may be
 * added. The VLAN variant keeps its ID as a node parameter and keeps it unique among its VLAN
 * siblings. It exports its own ethernetchvlan block that points to the physical parent connector
 * by alias or by channel number.
 */
using CALVETIX.Acquisition.Model.Configuration;
using CALVETIX.IPEformulaCtc.Wrapper;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    // id:20
    // name:Connector_Eth_1
    public class ConnectorEthInternal : ConnectorEth
    {
        /// <summary>
        /// The address comes from ip, which reads MalNode.MalSystem.TypeName on every access, so it
        /// follows the system the node currently sits in.
        /// </summary>
        public override uint IpAddress
        {
            get { return ip; }
        }

        public uint ip
        {
            get
            {
                string typeName = MalNode.MalSystem.TypeName;

                // These three system types take precedence over Option_UseDeprecatedIpRange; every
                // other system falls through to that option.
                if (typeName == "SystemLoggerArcos15" ||
                    typeName == "SystemLoggerBarros" ||
                    typeName == "SystemLoggerBarros20")
                    return 0xc6336401;

                if (Option_UseDeprecatedIpRange)
                    return 0xc0a80158;

                return 0xcb007101;
            }
        }

        public bool ValidateAddSatellites(string typeName)
        {
            // Only the two UcrosXl system types can accept more satellites, and only while fewer
            // than four children carry a SatelliteInterfaceBase extension: three such children
            // give true, four give false.
            if (MalNode.MalSystem.TypeName == "SystemLoggerUcrosXl" ||
                MalNode.MalSystem.TypeName == "SystemLoggerUcrosXlLin")
            {
                return MalNode.ChildMalNodeList.Count(x => ((x.Extension) as SatelliteInterfaceBase) != null) < 4;
            }

            return false;
        }
    }

    // id:350
    // name:Connector_Eth_FrontBarros
    public class ConnectorEthFront : ConnectorEth
    {
        public override void InitAfterUserCreate()
        {
            // neccessary for arcos because it must not have continuous channel numbers
            if (MalNode.TypeName == "ConnectorEthFrontBarros")
            {
                AutoAssignChannelNumber(false);
                ModifyName(LoggerObject.NodeSearchMode.Local);
            }

            base.InitAfterUserCreate();
        }
    }

    // id:352
    // name:Connector_Eth_FrontBarros_Sfp
    public class ConnectorEthSfp : ConnectorEthFront
    {
    }

    // id:351
    // name:Connector_Eth_FrontBarros_Openabk
    public class ConnectorEthOpenAbk : ConnectorEth
    {
        public override uint IpAddress
        {
            get { return ip; }
        }

        public uint ip
        {
            get
            {
                if (Option_UseDeprecatedIpRange)
                    return 0xc0a80158;

                return 0xcb007101;
            }
        }
    }

    // id:341
    // name:Connector_Eth_Manual
    public class ConnectorEthManual : ConnectorEth
    {
        public override void InitAfterUserCreate()
        {
            // Channel number and name are assigned before base initialization runs.
            AutoAssignChannelNumberAndName();
            base.InitAfterUserCreate();
        }
    }

    // id:800070
    // name:ConnectorEthPlp

    public class ConnectorEthPlp : ConnectorEth, ILicensedFeature
    {
        public string LicenceIdentifier => "BI_PLP";

        public override void InitAfterUserCreate()
        {
            AutoAssignChannelNumberAndName();
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// Export is refused when this node is inactive or when the parent node's LoggerObject
        /// refuses export; only after both pass do the base rules decide.
        /// </summary>
        public override bool CanExport()
        {
            if (IsInactive())
                return false;

            if (!((LoggerObject)MalNode.ParentMalNode.Extension).CanExport())
                return false;

            return base.CanExport();
        }

        /// <summary>
        /// Writes a minimal ethernetch block holding only num and alias, and returns an empty
        /// string on every path.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingEthernet);
            iw.WriteOpenTag("ethernetch");

            iw.WriteParameter("num", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);
            iw.WriteCloseTag("ethernetch");
            return string.Empty;
        }
    }

    // id:1067878
    // name:Connector_Eth_Feature
    public class ConnectorEthFeature : ConnectorEth
    {
        public override uint IpAddress
        {
            get { return ip; }
        }

        public uint ip
        {
            get
            {
                // Arcos15 and the two Barros systems get their own fixed addresses before the
                // deprecated-range option is consulted.
                switch (MalNode.MalSystem.TypeName)
                {
                    case "SystemLoggerArcos15":
                        return 3325256705;
                    case "SystemLoggerBarros":
                    case "SystemLoggerBarros20":
                        return 3221225985;
                }

                if (Option_UseDeprecatedIpRange)
                    return 0xc0a80158;

                return 0xcb007101;
            }
        }

        public static string[] SortedChildNodeTypeNames =
        {
            "SatelliteCanFd",
            "SatelliteFlexRay"
        };

        public override void InitAfterUserCreate()
        {
            // needed for arcos because it must not have continuous channel numbers
            AutoAssignChannelNumber(true);
            ModifyName(LoggerObject.NodeSearchMode.Local);

            base.InitAfterUserCreate();
        }

        /// <summary>
        /// CAN FD, FlexRay and LIN satellites are allowed on any system while fewer than four
        /// satellite children exist. Any other component is allowed only on Barros or Barros20
        /// systems. For example, a LIN satellite with four satellites already present gives false,
        /// even on Barros.
        /// </summary>
        public override bool ValidateAddComponent(string typeName)
        {
            if (typeName == "SatelliteCanFd" || typeName == "SatelliteFlexRay" || typeName == "SatelliteLin")
            {
                return MalNode.ChildMalNodeList.Count(x => ((x.Extension) as SatelliteInterfaceBase) != null) < 4;
            }

            var systemTypeName = MalNode.MalSystem.TypeName;
            if (systemTypeName == "SystemLoggerBarros" || systemTypeName == "SystemLoggerBarros20")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cameras are possible only for VideoModuleEth on a Barros system, and even then only when
        /// the hidden option is set.
        /// </summary>
        public bool ConnectorSupportsCameras(string typeName)
        {
            var systemTypeName = MalNode.MalSystem.TypeName;
            if (systemTypeName == "SystemLoggerBarros" || systemTypeName == "SystemLoggerBarros20")
            {
                if (typeName == "VideoModuleEth")
                {
                    return HiddenOption_EthosFeatureInterfacesSupportsCameras;
                }
            }

            return false;
        }

        /// <summary>
        /// Only Barros systems export through the base writer; on other systems nothing is written
        /// and an empty string is returned.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            var systemTypeName = MalNode.MalSystem.TypeName;
            if (systemTypeName == "SystemLoggerBarros" || systemTypeName == "SystemLoggerBarros20")
            {
                return base.DoExport(iw);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    // id:1518286
    // name: Connector_Eth_Vlan
    public class ConnectorEthVlan : ConnectorEth
    {
        /// <summary>
        /// The getter unboxes the "vlan_id" parameter straight to short, so the stored value has to
        /// be a short.
        /// </summary>
        public short VlanId
        {
            get { return (short)MalNode.GetParameter("vlan_id"); }
            set { MalNode.SetParameter("vlan_id", value); }
        }

        public override void InitAfterUserCreate()
        {
            AutoAssignChannelNumberAndName();
            base.InitAfterUserCreate();
            // The VLAN ID is corrected last, after base initialization. It changes only when
            // another VLAN sibling already holds the same ID.
            AutoAssignVlanId();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("ethernetchvlan");

            iw.WriteParameter("num", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);

            WriteParentConnectorParameters(iw);
            iw.WriteParameter("vlan_id", MalNode, DatalogParameterType.Integer);

            // With DHCP off, the block gets the static primary address, any active alternate
            // addresses, the gateway and the DNS server. With DHCP on, only the flags below
            // follow.
            if (!((bool)MalNode.GetParameter("dhcpc")))
            {
                WriteIpParameter(iw, IpAddress, Netmask);

                // Slots 1 to 5 are checked in order, and each active slot adds one more ip entry.
                // For example, slots 2 and 4 active give three ip entries including the primary.
                for (int i = 1; i <= 5; i++)
                {
                    if ((bool)MalNode.GetParameter("altIpActive" + i))
                    {
                        var altIpAddr = (uint)MalNode.GetParameter("altIpAddr" + i);
                        var altIpMask = (uint)MalNode.GetParameter("altIpMask" + i);
                        WriteIpParameter(iw, altIpAddr, altIpMask);
                    }
                }

                iw.WriteParameter("gw", MalNode, DatalogParameterType.IpV4AddrNoNull);
                iw.WriteParameter("dns", MalNode, DatalogParameterType.IpV4AddrNoNull);
            }

            iw.WriteParameter("dhcpc", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("lan_transfer", MalNode, DatalogParameterType.Bool);

            iw.WriteCloseTag("ethernetchvlan");

            return string.Empty;
        }

        /// <summary>
        /// Looks up the nearest ancestor implementing IMalConnectorEth. It writes that ancestor's
        /// name as parent_alias when the system references via alias, and otherwise writes its num
        /// as parent_chnum.
        /// </summary>
        private void WriteParentConnectorParameters(DatalogConfigurationWriter iw)
        {
            Type parentType = typeof(IMalConnectorEth);
            IMalNode parentNode = MalNode.GetAncestorOfType(parentType);
            object parentChNum = parentNode.GetParameter("num");
            string parentAlias = parentNode.Name;
            if (this.GetSystem().ReferenceViaAlias)
                iw.WriteParameter("parent_alias", parentAlias, DatalogParameterType.String);
            else
                iw.WriteParameter("parent_chnum", parentChNum, DatalogParameterType.Integer);
        }

        public override ConfigurationState CheckConfiguration()
        {
            // The states are OR-combined, so any flag raised by the base checks or by the VLAN
            // check survives in the result.
            return
                ConfigurationState.Ok |
                base.CheckConfiguration() |
                CheckVlanId();
        }

        public ConfigurationState CheckVlanId()
        {
            var condition = VlanIdUnique() == false;

            return ManageWarningStatus(UniqueStatusId.WarningVlanIdMustBeUnique,
                                       Configuration.Properties.Resources.WarningVlanIdMustBeUnique, condition);
        }

        private IEnumerable<IMalNode> GetAllVlanNodesOfPhysicalEthConnector()
        {
            // The sibling list includes this node itself, because it holds every child of the
            // parent that has a ConnectorEthVlan extension.
            return MalNode.ParentMalNode.ChildMalNodeList.Where(x => x.Extension is ConnectorEthVlan);
        }

        /// <summary>
        /// The search starts at the current ID and counts upward, and this node counts as a holder,
        /// so the current ID is never chosen. For example, siblings holding 5 and 6 and this node
        /// holding 5 yield 7.
        /// </summary>
        private void AutoAssignVlanId()
        {
            var vlans = GetAllVlanNodesOfPhysicalEthConnector().ToList();
            if (VlanIdUnique(vlans))
            {
                // There is no VLAN with same ID
                return;
            }

            // Find new unique ID 
            short nextAvailableVlanId = VlanId;
            for (; nextAvailableVlanId < 4096; nextAvailableVlanId++)
            {
                if (!vlans.Any(x => ((ConnectorEthVlan)x.Extension).VlanId == nextAvailableVlanId))
                {
                    break;
                }
            }

            // If the loop reaches 4096 without a free ID, the duplicate is left in place, and
            // CheckVlanId will report it.
            if (nextAvailableVlanId == 4096)
            {
                return;
            }

            VlanId = nextAvailableVlanId;
        }

        bool VlanIdUnique()
        {
            var vlans = GetAllVlanNodesOfPhysicalEthConnector();
            return VlanIdUnique(vlans);
        }

        /// <summary>
        /// The ID counts as unique when every VLAN holding it is this node; two siblings both
        /// holding 10 make this false for each of them.
        /// </summary>
        bool VlanIdUnique(IEnumerable<IMalNode> vlans)
        {
            return vlans.Where(x => ((ConnectorEthVlan)x.Extension).VlanId == VlanId).All(x => x.Extension == this);
        }
    }
}
