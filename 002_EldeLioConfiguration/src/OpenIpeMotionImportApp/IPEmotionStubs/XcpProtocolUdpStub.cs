using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for protocols of the XCP Udp Translayer (for example XCP_on_UDP).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class XcpProtocolUdpStub : XcpProtocolEthernetStub, IXcpProtocolUdp
    {
        /// <inheritdoc />
        public XcpProtocolUdpStub(XcpProtocolUdpAndTcpTranslayerStub layer)
            : base(layer)
        {
            // The base constructor has already stored this layer, so the assignment leaves the
            // same instance in transportLayer.
            transportLayer = layer;
        }
    }
}
