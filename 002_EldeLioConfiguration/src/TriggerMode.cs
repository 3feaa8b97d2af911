namespace EldeLio
{
    /// <summary>
    /// Triggermode enumeration
    /// </summary>
    public enum TriggerMode
    {
        /// <summary>
        /// Continouesly acquisition
        /// </summary>
        ContinuousAcquisition,
        /// <summary>
        /// Start of measurement with a trigger and stop the acquisition with a trigger
        /// </summary>
        StartAndStopTrigger,
        /// <summary>
        /// Start of measurement with the inverted stop trigger
        /// </summary>
        StartIsInvertedStop,
        /// <summary>
        /// For the Master Acquisition SW. For Slave devices and real time lag compensation
        /// </summary>
        Master
    }
}
