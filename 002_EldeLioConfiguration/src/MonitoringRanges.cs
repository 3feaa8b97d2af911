using CALVETIX;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.XmlSerialize;

namespace EldeLio
{
    /// <summary>
    /// Class for Monitoring Ranges
    /// </summary>
    public class MonitoringRanges : LoggerObject
    {
        /// <summary>
        /// Cleanup Before User Delete
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            // Delegates wholly to child cleanup, with no base call and no cleanup of its own.
            CleanupBeforeUserDeleteForChildren();
        }
    }
}
