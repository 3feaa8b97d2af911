// Stand-in for the host's CALVETIX.Shared.Types bus and network enums: the value names the plug-in uses.
namespace CALVETIX.Shared.Types
{
    public enum FlexRayChannelRef
    {
        A = 1,
        B = 2,
        AB = A | B
    }

    public enum FlexRayFrameType
    {
    }

    public enum LpduChannelType
    {
    }

    public enum IPAddressType
    {
        IPv4 = 0,
        IPv6
    }

    public enum MediaType
    {
    }

    public enum PduHeaderType
    {
    }

    public enum DltMessageLogLevelType
    {
    }

    public enum CanIdFilterType
    {
        StandardFilter = 0,
        ExtendedFilter
    }
}
