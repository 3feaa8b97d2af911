using CALVETIX.Acquisition.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Stub for the FlexRaySignalMultiCycle to be used by the OpenIpeMotionImportApp.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FlexRaySignalMultiCycleStub :
        IFlexRaySignalMultiCycle
    {
        #region Properties

        /// <summary>
        /// Data transmission period for time-triggered signals in a bus channel.
        /// </summary>
        public byte BaseCycle { get; set; }

        /// <summary>
        /// Transmission frequency of time-triggered signals in a bus channel.
        /// </summary>
        public byte CycleRepetition { get; set; }

        /// <summary>
        /// Name of the  FlexRay frame in which the signal is to be sent.
        /// </summary>
        public string SourceFrameName { get; set; }

        #endregion
    }
}
