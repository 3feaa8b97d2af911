/*
 * Adds a one-byte FMI value to J1939SignalStub for the SPN-status FMI signal interface.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;

    [ExcludeFromCodeCoverage]
    public class J1939SpnStatusFMISignalStub : J1939SignalStub, IJ1939SpnStatusFMISignal
    {
        public byte FMI { get; set; }
    }
}
