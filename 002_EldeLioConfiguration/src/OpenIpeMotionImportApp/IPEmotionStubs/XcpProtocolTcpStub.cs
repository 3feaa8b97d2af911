using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for protocols of the XCP Tcp Translayer (for example XCP_on_TCP).
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class XcpProtocolTcpStub : XcpProtocolEthernetStub, IXcpProtocolTcp
    {
        /// <inheritdoc />
        public XcpProtocolTcpStub(XcpProtocolUdpAndTcpTranslayerStub layer)
            : base(layer)
        {
            // The base constructor has already assigned this same layer, so transportLayer ends up
            // referring to the instance that was passed in.
            transportLayer = layer;
        }
    }
}
