// Host stand-in: the connector node kinds (typed properties backed by the node parameter of the same name).
using System;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Host
{
    public class MalConnector : MalNode, IMalConnector
    {
    }

    public class MalConnectorBus : MalConnector, IMalConnectorBus
    {
        public event EventHandler<ImportStartingEventArgs> ImportStarting;
        public event EventHandler<ImportFinishingEventArgs> ImportFinishing;
    }

    public class MalConnectorCan : MalConnectorBus, IMalConnectorCan
    {
        public double BaudRate => Get(nameof(BaudRate), 500000.0);
        public double SamplePoint { get => Get(nameof(SamplePoint), 75.0); set => Set(nameof(SamplePoint), value); }
        public bool UseAcknowledge { get => Get(nameof(UseAcknowledge), false); set => Set(nameof(UseAcknowledge), value); }
    }

    public class MalConnectorCanFd : MalConnectorCan, IMalConnectorCanFd
    {
        public bool UseFd { get => Get(nameof(UseFd), false); set => Set(nameof(UseFd), value); }
        public int DataRate { get => Get(nameof(DataRate), 2000000); set => Set(nameof(DataRate), value); }
        public double SamplePointFast { get => Get(nameof(SamplePointFast), 75.0); set => Set(nameof(SamplePointFast), value); }
    }

    public class MalConnectorLin : MalConnectorBus, IMalConnectorLin
    {
    }

    public class MalConnectorFlexRay : MalConnectorBus, IMalConnectorFlexRay
    {
        public uint BaudRate => Get(nameof(BaudRate), 10000000u);
        public FlexRayChannelRef ChannelRef => Get(nameof(ChannelRef), FlexRayChannelRef.A);
        public FlexRayChannelRef WakeupChannel => Get(nameof(WakeupChannel), FlexRayChannelRef.A);

        public int AcceptedStartupRange => Get(nameof(AcceptedStartupRange), 0);
        public int ActionPointOffset => Get(nameof(ActionPointOffset), 0);
        public bool AllowHaltDueToClock => Get(nameof(AllowHaltDueToClock), false);
        public int AllowPassiveToActive => Get(nameof(AllowPassiveToActive), 0);
        public int CasRxLowMax => Get(nameof(CasRxLowMax), 0);
        public int ClusterDriftDamping => Get(nameof(ClusterDriftDamping), 0);
        public int ColdStartAttempts => Get(nameof(ColdStartAttempts), 0);
        public int DecodingCorrection => Get(nameof(DecodingCorrection), 0);
        public int DelayCompensationA => Get(nameof(DelayCompensationA), 0);
        public int DelayCompensationB => Get(nameof(DelayCompensationB), 0);
        public int DynamicSlotIdlePhase => Get(nameof(DynamicSlotIdlePhase), 0);
        public int ExternOffsetCorrection => Get(nameof(ExternOffsetCorrection), 0);
        public int ExternRateCorrection => Get(nameof(ExternRateCorrection), 0);
        public bool KeySlotUsedForStartup => Get(nameof(KeySlotUsedForStartup), false);
        public bool KeySlotUsedForSync => Get(nameof(KeySlotUsedForSync), false);
        public int LatestTx => Get(nameof(LatestTx), 0);
        public int ListenNoise => Get(nameof(ListenNoise), 0);
        public int ListenTimeout => Get(nameof(ListenTimeout), 0);
        public int MacroInitialOffsetA => Get(nameof(MacroInitialOffsetA), 0);
        public int MacroInitialOffsetB => Get(nameof(MacroInitialOffsetB), 0);
        public int MacroPerCycle => Get(nameof(MacroPerCycle), 0);
        public int MaxDrift => Get(nameof(MaxDrift), 0);
        public int MaxWithoutClockCorrectionFatal => Get(nameof(MaxWithoutClockCorrectionFatal), 0);
        public int MaxWithoutClockCorrectionPassive => Get(nameof(MaxWithoutClockCorrectionPassive), 0);
        public int MicroInitialOffsetA => Get(nameof(MicroInitialOffsetA), 0);
        public int MicroInitialOffsetB => Get(nameof(MicroInitialOffsetB), 0);
        public int MicroPerCycle => Get(nameof(MicroPerCycle), 0);
        public int Minislot => Get(nameof(Minislot), 0);
        public int MinislotActionPointOffset => Get(nameof(MinislotActionPointOffset), 0);
        public int NetworkManagementVectorLength => Get(nameof(NetworkManagementVectorLength), 0);
        public int Nit => Get(nameof(Nit), 0);
        public int NumberOfMinislots => Get(nameof(NumberOfMinislots), 0);
        public int NumberOfStaticSlots => Get(nameof(NumberOfStaticSlots), 0);
        public int OffsetCorrectionOut => Get(nameof(OffsetCorrectionOut), 0);
        public int OffsetCorrectionStart => Get(nameof(OffsetCorrectionStart), 0);
        public int PayloadLengthStatic => Get(nameof(PayloadLengthStatic), 0);
        public int RateCorrectionOut => Get(nameof(RateCorrectionOut), 0);
        public bool SingleSlotEnabled => Get(nameof(SingleSlotEnabled), false);
        public int StaticSlot => Get(nameof(StaticSlot), 0);
        public int SyncNodeMax => Get(nameof(SyncNodeMax), 0);
        public int TssTransmitter => Get(nameof(TssTransmitter), 0);
        public int WakeupPattern => Get(nameof(WakeupPattern), 0);
        public int WakeupSymbolRxIdle => Get(nameof(WakeupSymbolRxIdle), 0);
        public int WakeupSymbolRxLow => Get(nameof(WakeupSymbolRxLow), 0);
        public int WakeupSymbolRxWindow => Get(nameof(WakeupSymbolRxWindow), 0);
        public int WakeupSymbolTxIdle => Get(nameof(WakeupSymbolTxIdle), 0);
        public int WakeupSymbolTxLow => Get(nameof(WakeupSymbolTxLow), 0);
    }

    public class MalConnectorEth : MalConnector, IMalConnectorEth
    {
    }
}
