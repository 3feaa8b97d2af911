/*
 * Adds a one-byte OccuranceCount value to J1939SignalStub for the SPN-status occurrence-count
 * interface.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;

    [ExcludeFromCodeCoverage]
    public class J1939SpnStatusOccuranceCountSignalStub : J1939SignalStub, IJ1939SpnStatusOccuranceCountSignal
    {
        public byte OccuranceCount { get; set; }
    }
}
