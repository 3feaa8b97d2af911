/*
 * Implements a DLT station over UDP by reading its addresses and settings from the node as
 * IMalProtocolDltUdp. The getters and export writers tolerate a node of another kind: they return
 * false or 0, or write nothing. The setters cast the node directly. The transport layer export
 * writes a passive UDP/IP element holding the station address and port. It also writes the
 * Ethernet channel number of the enclosing connector and, when enabled, a gateway.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.HelperClasses;

namespace EldeLio
{
    public class EcuProtocolDltUdp : EcuProtocolDlt
    {
        public override bool Ipv6ActiveFunc()
        {
            var protocol = MalNode as IMalProtocolDltUdp;
            return (protocol != null) && (protocol.IpAddressType == IPAddressType.IPv6);
        }

        public override void SetIpv6Active(bool active)
        {
            ((IMalProtocolDltUdp)MalNode).IpAddressType = active ? IPAddressType.IPv6 : IPAddressType.IPv4;
        }

        /// <summary>
        /// Falls back to -1, written as all, when the node isn't the UDP protocol. A number outside
        /// the enum is written as digits, because Enum.ToString returns the number when no name
        /// matches.
        /// </summary>
        public string LogLevel
        {
            get
            {
                var protocol = MalNode as IMalProtocolDltUdp;
                return ((EcuProtocolDlt.LogLevelType)(protocol != null ? (int)protocol.LogLevel : -1)).ToString();
            }
        }

        protected override uint IpAddress()
        {
            var protocol = MalNode as IMalProtocolDltUdp;
            if (protocol == null)
                return 0;

            return protocol.IpAddress;
        }

        /// <summary>
        /// The text goes through ExpandIpv6AddressIfNeeded before it is converted to the byte array
        /// that the protocol stores.
        /// </summary>
        protected override void SetIpAddressV6(string value)
        {
            ((IMalProtocolDltUdp)MalNode).IPv6Address = IpProtocol.ConvertIpv6AddressToByteArray(IpProtocol.ExpandIpv6AddressIfNeeded(value));
        }

        protected override string IpAddressV6()
        {
            return IpProtocol.ConvertIpv6AddressToString(((IMalProtocolDltUdp)MalNode).IPv6Address);
        }

        protected override string DoExportProtocolParameters(DatalogConfigurationWriter iw)
        {
            var protocol = MalNode as IMalProtocolDltUdp;
            if (protocol == null)
                return string.Empty;

            iw.WriteParameter("loglevel", LogLevel, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("tracestatus", protocol.TraceStatus, DatalogParameterType.Bool);
            iw.WriteParameter("ecuid", protocol.EcuId, DatalogParameterType.String);

            return string.Empty;
        }

        protected override string DoExportTransportLayer(DatalogConfigurationWriter iw)
        {
            var protocol = MalNode as IMalProtocolDltUdp;
            if (protocol == null)
                return string.Empty;

            // The Ethernet channel number comes from the nearest IMalConnectorEth ancestor. If
            // that ancestor's extension is not a ConnectorEth, the whole transportlayer element is
            // left out.
            var connector = MalNode.GetAncestorOfType(typeof(IMalConnectorEth)).Extension as ConnectorEth;
            if (connector == null)
                return string.Empty;

            iw.WriteOpenTag("transportlayer");
            iw.WriteParameter("type", "udp_ip_passive", DatalogParameterType.StringWithoutInvComma);

            // The ip line uses the IPv6 text when the protocol's address type is IPv6, and the
            // IPv4 number otherwise.
            if (Ipv6Active)
                iw.WriteParameter("ip", Ipv6Address, DatalogParameterType.StringWithoutInvComma);
            else
                iw.WriteParameter("ip", IpAddress(), DatalogParameterType.IpV4Addr);

            iw.WriteParameter("port", protocol.PortNumber, DatalogParameterType.Ushort);
            iw.WriteParameter("ethernetch", connector.ChannelNumber, DatalogParameterType.Ushort);

            // The gateway follows its own IPv4/IPv6 mode, which is independent of the station's
            // address type.
            if (GatewayActive)
            {
                if (GatewayIpv6Active)
                    iw.WriteParameter("gateway", GatewayIpv6Address, DatalogParameterType.StringWithoutInvComma);
                else
                    iw.WriteParameter("gateway", GatewayIpv4Address, DatalogParameterType.IpV4Addr);
            }

            iw.WriteCloseTag("transportlayer");

            return string.Empty;
        }
    }
}
