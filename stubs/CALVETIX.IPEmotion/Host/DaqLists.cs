// Host stand-in: the DAQ list node kinds of CCP/XCP (typed properties backed by the node parameter of the same name).
using System.Collections.Generic;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Host
{
    public class MalDaqList : MalNode, IMalDaqList
    {
        public DaqListType DaqType => Get(nameof(DaqType), DaqListType.Polling);
    }

    public class MalDaqListCcp : MalDaqList, IMalDaqListCcp
    {
        public int ListNumber => Get(nameof(ListNumber), 0);
        public int ListLength => Get(nameof(ListLength), 0);
        public int EventNumber => Get(nameof(EventNumber), 0);
        public int FirstPid => Get(nameof(FirstPid), 0);
        public uint CanId => Get(nameof(CanId), 0u);
    }

    public class MalDaqListXcp : MalDaqList, IMalDaqListXcp
    {
        public int ListNo => Get(nameof(ListNo), 0);
        public int EventNo => Get(nameof(EventNo), 0);
        public bool IsFixedEventNumber => Get(nameof(IsFixedEventNumber), false);
        public int EventPriority => Get(nameof(EventPriority), 0);
        public int Prescaler => Get(nameof(Prescaler), 1);
        public double SampleInterval => Get(nameof(SampleInterval), 0.0);
        public int FirstPid => Get(nameof(FirstPid), 0);
        public int MaxOdt => Get(nameof(MaxOdt), 0);
        public int MaxOdtEntries => Get(nameof(MaxOdtEntries), 0);
        public bool IsPredefined => Get(nameof(IsPredefined), false);
        public bool DaqPackedModeSupported => Get(nameof(DaqPackedModeSupported), false);
        public bool DaqPackedModeMandatory => Get(nameof(DaqPackedModeMandatory), false);
        public DaqPackedModeGroupedBy DaqPackedModeGroupedBy => Get(nameof(DaqPackedModeGroupedBy), DaqPackedModeGroupedBy.Element);
        public DaqPackedModeTimeStampType DaqPackedModeTimeStampType => Get(nameof(DaqPackedModeTimeStampType), DaqPackedModeTimeStampType.STSo);
        public List<int> DaqPackedModeSampleCountValues { get; } = new List<int>();
    }

    public class MalDaqListXcpCan : MalDaqListXcp, IMalDaqListXcpCan
    {
        public uint CanID => Get(nameof(CanID), 0u);
    }

    public class MalDaqListXcpPredefined : MalDaqListXcp, IMalDaqListXcpPredefined
    {
        public List<IMalOdt> OdtList { get; } = new List<IMalOdt>();
    }
}
