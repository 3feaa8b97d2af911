using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Stub for XCP FX signals.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class XcpFxSignalStub : XcpSignalStub, IXcpFxSignal
    {
        /// <inheritdoc />
        public XcpFxSignalStub()
        {
        }
    }
}
