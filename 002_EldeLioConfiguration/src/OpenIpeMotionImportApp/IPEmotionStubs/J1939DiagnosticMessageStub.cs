/*
 * Adds the J1939 diagnostic-message interfaces to J1939MessageStub without any behaviour of its
 * own.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;

    [ExcludeFromCodeCoverage]
    public class J1939DiagnosticMessageStub : J1939MessageStub, IJ1939DiagnosticMessageImporter, IJ1939DiagnosticMessage
    {
    }
}
