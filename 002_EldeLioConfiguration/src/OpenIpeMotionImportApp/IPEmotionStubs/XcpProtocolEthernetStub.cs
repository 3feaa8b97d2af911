/*
 * Serves as the abstract base of the UDP and TCP protocol stubs and stores their addressing
 * settings: IPv4 and IPv6 addresses, port, host name, media type and address type. The string
 * properties start as empty strings rather than null. The constructor ties each protocol to a
 * shared UDP/TCP translayer stub by storing it in the inherited transportLayer field.
 * IsPropertyEditable accepts nine addressing names and leaves every other name to XcpProtocolStub.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for protocols of the XCP Ethernet Translayer (for example XCP_on_Sxi).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class XcpProtocolEthernetStub : XcpProtocolStub, IXcpProtocolEthernet
    {
        /// <summary>
        /// These names must equal the caller's property names exactly, because the switch compares
        /// strings with case sensitivity.
        /// </summary>
        private const string PROPERTY_DEST_IP_ADDRESS = "DestinationIpAddress";
        private const string PROPERTY_DEST_PORT = "DestinationPort";
        private const string PROPERTY_HOST_NAME = "HostName";
        private const string PROPERTY_MEDIA_TYPE = "MediaType";
        private const string PROPERTY_SRC_IP_ADDRESS = "SourceIpAddress";
        private const string PROPERTY_SUB_NET_MASK = "SubNetMask";

        /// <summary>
        /// These three IPv6 and address-type names are editable here, but not in the TCP FX stub's
        /// own list.
        /// </summary>
        private const string PROPERTY_IP_ADDRESS_TYPE = "IPAddressType";
        private const string PROPERTY_DEST_IP_V6_ADDRESS = "DestinationIPv6Address";
        private const string PROPERTY_SOURCE_IP_V6_ADDRESS = "SourceIPv6Address";

        /// <inheritdoc />
        public string DestIpAddress { get; set; } = string.Empty;

        /// <inheritdoc />
        public string HostName { get; set; } = string.Empty;

        /// <inheritdoc />
        public string SrcIpAddress { get; set; } = string.Empty;

        /// <inheritdoc />
        public string SubNetMask { get; set; } = string.Empty;

        // For IPv6
        /// <inheritdoc />
        public string DestIPv6Address { get; set; } = string.Empty;

        /// <inheritdoc />
        public string SrcIPv6Address { get; set; } = string.Empty;

        // We need the instance of the translayer.
        public XcpProtocolEthernetStub(XcpProtocolUdpAndTcpTranslayerStub layer)
        {
            // The TCP and UDP constructors assign transportLayer again after this base call, using
            // the same layer, so the field ends up holding the passed translayer.
            transportLayer = layer;
        }

        /// <inheritdoc />
        public ushort DestPort { get; set; }

        /// <inheritdoc />
        public MediaType MediaType { get; set; }

        /// <inheritdoc />
        public IPAddressType IpAddressType { get; set; }

        /// <inheritdoc />
        public override bool IsPropertyEditable(string propertyType)
        {
            // Matching names fall through to a single true result.
            switch (propertyType)
            {
                case PROPERTY_DEST_IP_ADDRESS:
                case PROPERTY_DEST_PORT:
                case PROPERTY_HOST_NAME:
                case PROPERTY_MEDIA_TYPE:
                case PROPERTY_SRC_IP_ADDRESS:
                case PROPERTY_SUB_NET_MASK:
                case PROPERTY_IP_ADDRESS_TYPE:
                case PROPERTY_DEST_IP_V6_ADDRESS:
                case PROPERTY_SOURCE_IP_V6_ADDRESS:
                    return true;
            }

            // XcpProtocolStub decides every name outside the nine listed above.
            return base.IsPropertyEditable(propertyType);
        }
    }
}
