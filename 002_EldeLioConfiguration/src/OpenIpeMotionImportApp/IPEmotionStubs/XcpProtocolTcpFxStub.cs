/*
 * Extends the TCP protocol stub with a firmware file path, a converter version and an XCP module
 * version, each kept in a plain backing field. IsPropertyEditable returns true for six IPv4, host
 * and media names and for the three names of its own. Everything else, including the IPv6 and
 * address-type names, goes to the inherited Ethernet stub check, which also returns true for
 * those. As a result, all nine Ethernet names and the three FX names count as editable.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for protocols of the XCP FX Tcp Translayer (for example XCP FLEX).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class XcpProtocolTcpFxStub : XcpProtocolTcpStub, IXcpProtocolIxxatFlexRay
    {
        // Handle a new variable/property in memory.
        private string firmwareFilePath;
        /// <summary>
        /// Both versions start at 0 until set, and any uint value is accepted.
        /// </summary>
        private uint converterVersion;
        private uint xcpModuleVersion;

        // this is the editable properties for this object.
        private const string PROPERTY_DEST_IP_ADDRESS = "DestinationIpAddress";
        /// <summary>
        /// These constants repeat the Ethernet stub's names with identical values, so answering
        /// true for them here gives the same result the base would give.
        /// </summary>
        private const string PROPERTY_DEST_PORT = "DestinationPort";
        private const string PROPERTY_HOST_NAME = "HostName";
        private const string PROPERTY_MEDIA_TYPE = "MediaType";
        private const string PROPERTY_SRC_IP_ADDRESS = "SourceIpAddress";
        private const string PROPERTY_SUB_NET_MASK = "SubNetMask";

        /// <summary>
        /// These three names cover the properties this stub adds.
        /// </summary>
        private const string PROPERTY_CONVERTER_VERSION = "ConverterVersion";
        private const string PROPERTY_FIRMWARE_FILE_PATH = "FirmwareFilePath";
        private const string PROPERTY_XCP_MODULE_VERSION = "XcpModuleVersion";

        /// <inheritdoc />
        public XcpProtocolTcpFxStub(XcpProtocolUdpAndTcpTranslayerStub transportLayer)
            : base(transportLayer)
        {
        }

        /// <inheritdoc />
        public string FirmwareFilePath
        {
            // Unlike the Ethernet string properties, the firmware path starts as null, and null
            // can be stored.
            get => this.firmwareFilePath;
            set => this.firmwareFilePath = value;
        }

        /// <inheritdoc />
        public uint ConverterVersion
        {
            get => this.converterVersion;
            set => this.converterVersion = value;
        }

        /// <inheritdoc />
        public uint XcpModuleVersion
        {
            get => this.xcpModuleVersion;
            set => this.xcpModuleVersion = value;
        }

        /// <inheritdoc />
        public override bool IsPropertyEditable(string propertyType)
        {
            // The first group holds inherited addressing names and the second holds this stub's
            // own names, and both return true.
            switch (propertyType)
            {
                case PROPERTY_DEST_IP_ADDRESS:
                case PROPERTY_DEST_PORT:
                case PROPERTY_HOST_NAME:
                case PROPERTY_MEDIA_TYPE:
                case PROPERTY_SRC_IP_ADDRESS:
                case PROPERTY_SUB_NET_MASK:
                    return true;
                case PROPERTY_CONVERTER_VERSION:
                case PROPERTY_FIRMWARE_FILE_PATH:
                case PROPERTY_XCP_MODULE_VERSION:
                    return true;
                // This default branch covers, for example, "IPAddressType", which falls through to
                // XcpProtocolEthernetStub and returns true there.
                default:
                    return base.IsPropertyEditable(propertyType);
            }
        }
    }
}
