/*
 * Calibration page variant for CCP signals. Each signal is cast to SignalStub and handed to the
 * inherited AddSignal or RemoveSignal, so passing an ICcpSignal of any other runtime type throws
 * InvalidCastException.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class CcpCalibrationPageStub : CalibrationPageStub, ICcpCalibrationPage
    {
        public void AddSignal(ICcpSignal sig, bool signalAlreadyExists)
        {
            this.AddSignal((SignalStub)sig);
        }

        public void RemoveSignal(ICcpSignal sig, bool signalWillBeReused)
        {
            this.RemoveSignal((SignalStub)sig);
        }
    }
}
