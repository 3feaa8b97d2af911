// Stand-in for the host's CALVETIX.Shared.Types StatusType: the value names the plug-in uses.
namespace CALVETIX.Shared.Types
{
    public enum StatusType
    {
        Error = 0,
        ERROR = Error,
        Warning = 1,
        Information = 2
    }
}
