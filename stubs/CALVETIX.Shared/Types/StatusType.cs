// Stand-in for the host's CALVETIX.Shared.Types StatusType and TimelogTriggerMode: the value names the plug-in uses.
namespace CALVETIX.Shared.Types
{
    public enum StatusType
    {
        Error = 0,
        ERROR = Error
    }

    public enum TimelogTriggerMode
    {
        PRE = 0
    }
}
