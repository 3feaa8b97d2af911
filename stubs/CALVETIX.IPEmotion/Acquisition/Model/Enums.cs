// Stand-in for the IPEmotion host's importer object model (CALVETIX.Acquisition.Model): the enums the plug-in uses.

namespace CALVETIX.Acquisition.Model
{
    public enum EthernetAddressType
    {
    }

    public enum IndexMode
    {
    }

    public enum EthernetAddressSource
    {
    }

    public enum EthernetTransportLayerType
    {
    }

    public enum MemorySegmentAttribute
    {
    }

    public enum MemorySegmentPrgType
    {
    }

    public enum MemorySegmentReadAccessType
    {
    }

    public enum MemorySegmentWriteAccessType
    {
    }

    public enum DaqType
    {
        DT_Undefined
    }
}
