/*
 * Adds a boolean Status flag to J1939SignalStub for the SPN-status signal interface.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;

    [ExcludeFromCodeCoverage]
    public class J1939SpnStatusSignalStub : J1939SignalStub, IJ1939SpnStatusSignal
    {
        public bool Status { get; set; }
    }
}
