// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System;
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>A hardware interface of the logger (bus or Ethernet port).</summary>
    public interface IMalConnector : IMalNode
    {
    }

    /// <summary>A bus connector; raises events around the import of a bus description.</summary>
    public interface IMalConnectorBus : IMalConnector
    {
        event EventHandler<ImportStartingEventArgs> ImportStarting;
        event EventHandler<ImportFinishingEventArgs> ImportFinishing;
    }

    public interface IMalConnectorCan : IMalConnectorBus
    {
        double BaudRate { get; }
        double SamplePoint { get; set; }
        bool UseAcknowledge { get; set; }
    }

    public interface IMalConnectorCanFd : IMalConnectorCan
    {
        bool UseFd { get; set; }
        int DataRate { get; set; }
        double SamplePointFast { get; set; }
    }

    public interface IMalConnectorLin : IMalConnectorBus
    {
    }

    /// <summary>A FlexRay connector with its cluster and node parameters.</summary>
    public interface IMalConnectorFlexRay : IMalConnectorBus
    {
        uint BaudRate { get; }
        FlexRayChannelRef ChannelRef { get; }
        FlexRayChannelRef WakeupChannel { get; }

        int AcceptedStartupRange { get; }
        int ActionPointOffset { get; }
        bool AllowHaltDueToClock { get; }
        int AllowPassiveToActive { get; }
        int CasRxLowMax { get; }
        int ClusterDriftDamping { get; }
        int ColdStartAttempts { get; }
        int DecodingCorrection { get; }
        int DelayCompensationA { get; }
        int DelayCompensationB { get; }
        int DynamicSlotIdlePhase { get; }
        int ExternOffsetCorrection { get; }
        int ExternRateCorrection { get; }
        bool KeySlotUsedForStartup { get; }
        bool KeySlotUsedForSync { get; }
        int LatestTx { get; }
        int ListenNoise { get; }
        int ListenTimeout { get; }
        int MacroInitialOffsetA { get; }
        int MacroInitialOffsetB { get; }
        int MacroPerCycle { get; }
        int MaxDrift { get; }
        int MaxWithoutClockCorrectionFatal { get; }
        int MaxWithoutClockCorrectionPassive { get; }
        int MicroInitialOffsetA { get; }
        int MicroInitialOffsetB { get; }
        int MicroPerCycle { get; }
        int Minislot { get; }
        int MinislotActionPointOffset { get; }
        int NetworkManagementVectorLength { get; }
        int Nit { get; }
        int NumberOfMinislots { get; }
        int NumberOfStaticSlots { get; }
        int OffsetCorrectionOut { get; }
        int OffsetCorrectionStart { get; }
        int PayloadLengthStatic { get; }
        int RateCorrectionOut { get; }
        bool SingleSlotEnabled { get; }
        int StaticSlot { get; }
        int SyncNodeMax { get; }
        int TssTransmitter { get; }
        int WakeupPattern { get; }
        int WakeupSymbolRxIdle { get; }
        int WakeupSymbolRxLow { get; }
        int WakeupSymbolRxWindow { get; }
        int WakeupSymbolTxIdle { get; }
        int WakeupSymbolTxLow { get; }
    }

    public interface IMalConnectorEth : IMalConnector
    {
    }

    /// <summary>An acceptance filter of a CAN connector (returned by the host's acceptance filter dialog).</summary>
    public interface ICanIdFilter
    {
        bool FilterUsed { get; }
        CanIdFilterType FilterType { get; }
        uint Value { get; }
        uint Mask { get; }
    }
}
