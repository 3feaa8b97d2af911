using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Requires all relevant (e.g. literal-visualizing, formula-using) channels 
    /// to implement correct update of their references on the reference changed event.
    /// Automation of cyclic updates can not be possible, since some constructors of views are independent of formula signals.
    /// </summary>
    public interface IMonitoringChannel
    {
        /// <summary>
        /// Implementers must update their stored references here, because no cyclic update will do
        /// it for them.
        /// </summary>
        void SignalOnReferenceChanged(ReferenceChangedEventArgs e);
    }
}
