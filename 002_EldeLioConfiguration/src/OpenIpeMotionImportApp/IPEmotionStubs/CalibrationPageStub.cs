using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// Base of the simulated calibration pages (CCP, XCP): a page holds the signals assigned to it.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public abstract class CalibrationPageStub : SignalListStub
    {
    }
}
