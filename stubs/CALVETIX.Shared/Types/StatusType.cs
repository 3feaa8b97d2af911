// Stand-in for the host's CALVETIX.Shared.Types StatusType and TimelogTriggerMode: the value names the plug-in uses
// (Warning and Information are used by the host stand-in's status messages).
namespace CALVETIX.Shared.Types
{
    public enum StatusType
    {
        Error = 0,
        ERROR = Error,
        Warning = 1,
        Information = 2
    }

    public enum TimelogTriggerMode
    {
        PRE = 0
    }
}
