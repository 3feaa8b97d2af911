/*
 * Extends the calibration page stub with XCP memory segment attributes and adapts the XCP signal
 * add and remove calls to the inherited ones.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class XcpCalibrationPageStub : CalibrationPageStub, IXcpCalibrationPage
    {
        public byte SegmentNumber { get; set; }
        public MemorySegmentAttribute Attribute { get; set; }
        public MemorySegmentPrgType PrgType { get; set; }
        public MemorySegmentReadAccessType ReadAccess { get; set; }
        public MemorySegmentWriteAccessType WriteAccess { get; set; }

        public void AddSignal(IXcpSignal sig, bool signalAlreadyExists)
        {
            // The bool flag is ignored, and the cast throws InvalidCastException for any signal
            // that is not a SignalStub.
            AddSignal((SignalStub)sig);
        }

        public void RemoveSignal(IXcpSignal sig, bool signalWillBeReused)
        {
            RemoveSignal((SignalStub)sig);
        }
    }
}
