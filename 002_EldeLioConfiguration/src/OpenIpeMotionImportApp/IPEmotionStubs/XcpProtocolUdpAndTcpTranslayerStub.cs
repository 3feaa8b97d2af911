/*
 * Acts as the translayer object that the UDP and TCP protocol stubs receive in their constructors,
 * so it can be shared by several protocols. It keeps its own addressing properties, and these stay
 * independent of the same-named properties on each protocol stub. It overrides the transport layer
 * name and version with local backing fields. IsPropertyEditable accepts the same nine addressing
 * names as the Ethernet stub and sends all others to XcpProtocolStub.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for protocols of the XCP UDP and TCP Translayer.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class XcpProtocolUdpAndTcpTranslayerStub : XcpProtocolStub, IXcpProtocol, IXcpProtocolUdp, IXcpProtocolTcp, ISynchronizableImporterObject
    {
        /// <summary>
        /// The switch compares these names exactly, so they must match the strings callers pass.
        /// </summary>
        private const string PROPERTY_DEST_IP_ADDRESS = "DestinationIpAddress";
        private const string PROPERTY_DEST_PORT = "DestinationPort";
        private const string PROPERTY_HOST_NAME = "HostName";
        private const string PROPERTY_MEDIA_TYPE = "MediaType";
        private const string PROPERTY_SRC_IP_ADDRESS = "SourceIpAddress";
        private const string PROPERTY_SUB_NET_MASK = "SubNetMask";

        /// <summary>
        /// These names make the IPv6 and address-type settings editable on the translayer as well.
        /// </summary>
        private const string PROPERTY_IP_ADDRESS_TYPE = "IPAddressType";
        private const string PROPERTY_DEST_IP_V6_ADDRESS = "DestinationIPv6Address";
        private const string PROPERTY_SOURCE_IP_V6_ADDRESS = "SourceIPv6Address";

        /// <summary>
        /// The version starts at 0 and the name starts at null until the importer assigns them.
        /// </summary>
        private ushort transportLayerVersion;
        private string transportLayerName;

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

        /// <inheritdoc />
        public XcpProtocolUdpAndTcpTranslayerStub()
        {
        }

        /// <inheritdoc />
        public override ushort TransportLayerVersion
        {
            // This override stores the version locally instead of deferring to XcpProtocolStub.
            get => this.transportLayerVersion;
            set => this.transportLayerVersion = value;
        }

        /// <inheritdoc />
        public override string TransportLayerName
        {
            // Null is stored as given, because no check is made.
            get => this.transportLayerName;
            set => this.transportLayerName = value;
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
            // Any of the nine names falls through to the single true result.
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

            // Every other name is left to XcpProtocolStub's rule.
            return base.IsPropertyEditable(propertyType);
        }
    }
}
