/*
 * Acts as a container for monitoring channels and decides which channel type may be added beneath
 * it. Each of the three container type names accepts exactly one channel type name, and any other
 * container accepts none.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class MonitoringChannels : LoggerObject, ISupportSubConfig    
    {
        public override void CleanupBeforeUserDelete()
        {	
            CleanupBeforeUserDeleteForChildren();
        }
        
        public bool IsMonitoringChannelAddable(string typeName)
        {
            // The match uses the container's own type name, so a MonitoringRanges node accepts
            // only "MonitoringRangeChannel".
            switch (MalNode.TypeName)
            {
                case "MonitoringBooleans":
                    return typeName.Equals("MonitoringBooleanChannel");
                case "MonitoringLimitValues":
                    return typeName.Equals("MonitoringLimitChannel");
                case "MonitoringRanges":
                    return typeName.Equals("MonitoringRangeChannel");
                default:
                    return false;
            }
        }
    }
}
