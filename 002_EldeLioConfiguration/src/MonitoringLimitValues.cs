using CALVETIX;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;
using CALVETIX.Shared.XmlSerialize;

namespace EldeLio
{
    /// <summary>
    /// Class for Monitoring Limit Values
    /// </summary>
    public class MonitoringLimitValues : LoggerObject
    {
        /// <summary>
        /// Cleanup Before User Delete
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            // Only the children are cleaned up here; the base CleanupBeforeUserDelete is never
            // called.
            CleanupBeforeUserDeleteForChildren();
        }
    }
}
