namespace EldeLio
{
    /// <summary>
    /// Extends ITrigger; what the event export writes differs from device to device.
    /// </summary>
    public interface IEventTrigger : ITrigger
    {
        /// <summary>
        /// Exports this trigger as an event trigger.
        /// Depends on the device.
        /// </summary>
        void ExportTriggerAsEvent(DatalogConfigurationWriter iw);
    }
}
