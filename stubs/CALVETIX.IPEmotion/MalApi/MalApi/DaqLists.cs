// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System.Collections.Generic;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>A DAQ list of a CCP/XCP protocol.</summary>
    public interface IMalDaqList : IMalNode
    {
        DaqListType DaqType { get; }

        /// <summary>Name of an older API revision for DaqListType values.</summary>
        public static class SpecialDaqListType
        {
            public const DaqListType Polling = DaqListType.Polling;
        }

        /// <summary>Name of an older API revision for DaqListType values.</summary>
        public static class DaqTypeEnum
        {
            public const DaqListType Xcp_Master = DaqListType.Xcp_Master;
        }
    }

    public interface IMalDaqListCcp : IMalDaqList
    {
        int ListNumber { get; }
        int ListLength { get; }
        int EventNumber { get; }
        int FirstPid { get; }
        uint CanId { get; }
    }

    public interface IMalDaqListXcp : IMalDaqList
    {
        int ListNo { get; }
        int EventNo { get; }
        bool IsFixedEventNumber { get; }
        int EventPriority { get; }
        int Prescaler { get; }
        double SampleInterval { get; }
        int FirstPid { get; }
        int MaxOdt { get; }
        int MaxOdtEntries { get; }
        bool IsPredefined { get; }
        bool DaqPackedModeSupported { get; }
        bool DaqPackedModeMandatory { get; }
        DaqPackedModeGroupedBy DaqPackedModeGroupedBy { get; }
        DaqPackedModeTimeStampType DaqPackedModeTimeStampType { get; }
        List<int> DaqPackedModeSampleCountValues { get; }
    }

    public interface IMalDaqListXcpCan : IMalDaqListXcp
    {
        uint CanID { get; }
    }

    /// <summary>An XCP DAQ list whose ODTs are predefined by the ECU.</summary>
    public interface IMalDaqListXcpPredefined : IMalDaqListXcp
    {
        List<IMalOdt> OdtList { get; }
    }

    public interface IMalOdt
    {
        int Number { get; }
        List<IMalOdtEntry> OdtEntryList { get; }
    }

    public interface IMalOdtEntry
    {
        uint Address { get; }
        byte AddressExt { get; }
        int Size { get; }
    }
}
