using System;
using System.Collections;
using System.Linq;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Stub for the FlexRayProtocol to be used by the OpenIpeMotionImportApp.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class FlexRayProtocolStub : SignalListStub, IFlexRayProtocol, ISynchronizableImporterObject
    {
        #region Constants

        /// <summary>
        /// Name of the property BaudRate.
        /// </summary>
        private const string PROPERTY_BAUDRATE = "BaudRate";

        /// <summary>
        /// Name of the property AcceptedStartupRange.
        /// </summary>
        private const string PROPERTY_ACCEPTED_STARTUP_RANGE = "AcceptedStartupRange";

        /// <summary>
        /// Name of the property ActionPointOffset.
        /// </summary>
        private const string PROPERTY_ACTION_POINT_OFFSET = "ActionPointOffset";

        /// <summary>
        /// Name of the property AllowHaltDueToClock.
        /// </summary>
        private const string PROPERTY_ALLOW_HALT_DUE_TO_CLOCK = "AllowHaltDueToClock";

        /// <summary>
        /// Name of the property AllowPassiveToActive.
        /// </summary>
        private const string PROPERTY_ALLOW_PASSIVE_TO_ACTIVE = "AllowPassiveToActive";

        /// <summary>
        /// Name of the property CasRxLowMax.
        /// </summary>
        private const string PROPERTY_CAS_RX_LOW_MAX = "CasRxLowMax";

        /// <summary>
        /// Name of the property ChannelRef.
        /// </summary>
        private const string PROPERTY_CHANNEL_REF = "ChannelRef";

        /// <summary>
        /// Name of the property ClusterDriftDamping.
        /// </summary>
        private const string PROPERTY_CLUSTER_DRIFT_DAMPING = "ClusterDriftDamping";

        /// <summary>
        /// Name of the property ColdStartAttempts.
        /// </summary>
        private const string PROPERTY_COLD_START_ATTEMPTS = "ColdStartAttempts";

        /// <summary>
        /// Name of the property Cycle.
        /// </summary>
        private const string PROPERTY_CYCLE = "Cycle";

        /// <summary>
        /// Name of the property DecodingCorrection.
        /// </summary>
        private const string PROPERTY_DECODING_CORRECTION = "DecodingCorrection";

        /// <summary>
        /// Name of the property DelayCompensationA.
        /// </summary>
        private const string PROPERTY_DELAY_COMPENSATION_A = "DelayCompensationA";

        /// <summary>
        /// Name of the property DelayCompensationB.
        /// </summary>
        private const string PROPERTY_DELAY_COMPENSATION_B = "DelayCompensationB";

        /// <summary>
        /// Name of the property DynamicSlotIdlePhase.
        /// </summary>
        private const string PROPERTY_DYNAMIC_SLOT_IDLE_PHASE = "DynamicSlotIdlePhase";

        /// <summary>
        /// Name of the property ExternOffsetCorrection.
        /// </summary>
        private const string PROPERTY_EXTERN_OFFSET_CORRECTION = "ExternOffsetCorrection";

        /// <summary>
        /// Name of the property ExternRateCorrection.
        /// </summary>
        private const string PROPERTY_EXTERN_RATE_CORRECTION = "ExternRateCorrection";

        /// <summary>
        /// Name of the property KeySlotId.
        /// </summary>
        private const string PROPERTY_KEY_SLOT_ID = "KeySlotId";

        /// <summary>
        /// Name of the property KeySlotUsage.
        /// </summary>
        private const string PROPERTY_KEY_SLOT_USAGE = "KeySlotUsage";

        /// <summary>
        /// Name of the property KeySlotUsedForStartup.
        /// </summary>
        private const string PROPERTY_KEY_SLOT_USED_FOR_STARTUP = "KeySlotUsedForStartup";

        /// <summary>
        /// Name of the property KeySlotUsedForSync.
        /// </summary>
        private const string PROPERTY_KEY_SLOT_USED_FOR_SYNC = "KeySlotUsedForSync";

        /// <summary>
        /// Name of the property LatestTx.
        /// </summary>
        private const string PROPERTY_LATEST_TX = "LatestTx";

        /// <summary>
        /// Name of the property ListenNoise.
        /// </summary>
        private const string PROPERTY_LISTEN_NOISE = "ListenNoise";

        /// <summary>
        /// Name of the property ListenTimeout.
        /// </summary>
        private const string PROPERTY_LISTEN_TIMEOUT = "ListenTimeout";

        /// <summary>
        /// Name of the property MacroInitialOffsetA.
        /// </summary>
        private const string PROPERTY_MACRO_INITIAL_OFFSET_A = "MacroInitialOffsetA";

        /// <summary>
        /// Name of the property MacroInitialOffsetB.
        /// </summary>
        private const string PROPERTY_MACRO_INITIAL_OFFSET_B = "MacroInitialOffsetB";

        /// <summary>
        /// Name of the property MacroPerCycle.
        /// </summary>
        private const string PROPERTY_MACRO_PER_CYCLE = "MacroPerCycle";

        /// <summary>
        /// Name of the property Macrotick.
        /// </summary>
        private const string PROPERTY_MACROTICK = "Macrotick";

        /// <summary>
        /// Name of the property MaxDrift.
        /// </summary>
        private const string PROPERTY_MAX_DRIFT = "MaxDrift";

        /// <summary>
        /// Name of the property MaxInitializationError.
        /// </summary>
        private const string PROPERTY_MAX_INITIALIZATION_ERROR = "MaxInitializationError";

        /// <summary>
        /// Name of the property MaxPayloadLengthDynamic.
        /// </summary>
        private const string PROPERTY_MAX_PAYLOAD_LENGTH_DYNAMIC = "MaxPayloadLengthDynamic";

        /// <summary>
        /// Name of the property MaxWithoutClockCorrectionFatal.
        /// </summary>
        private const string PROPERTY_MAX_WITHOUT_CLOCK_CORRECTION_FATAL = "MaxWithoutClockCorrectionFatal";

        /// <summary>
        /// Name of the property MaxWithoutClockCorrectionPassive.
        /// </summary>
        private const string PROPERTY_MAX_WITHOUT_CLOCK_CORRECTION_PASSIVE = "MaxWithoutClockCorrectionPassive";

        /// <summary>
        /// Name of the property MicroInitialOffsetA.
        /// </summary>
        private const string PROPERTY_MICRO_INITIAL_OFFSET_A = "MicroInitialOffsetA";

        /// <summary>
        /// Name of the property MicroInitialOffsetB.
        /// </summary>
        private const string PROPERTY_MICRO_INITIAL_OFFSET_B = "MicroInitialOffsetB";

        /// <summary>
        /// Name of the property MicroPerCycle.
        /// </summary>
        private const string PROPERTY_MICRO_PER_CYCLE = "MicroPerCycle";

        /// <summary>
        /// Name of the property MicroPerMacroNom.
        /// </summary>
        private const string PROPERTY_MICRO_PER_MACRO_NOM = "MicroPerMacroNom";

        /// <summary>
        /// Name of the property Microtick.
        /// </summary>
        private const string PROPERTY_MICROTICK = "Microtick";

        /// <summary>
        /// Name of the property Minislot.
        /// </summary>
        private const string PROPERTY_MINISLOT = "Minislot";

        /// <summary>
        /// Name of the property MinislotActionPointOffset.
        /// </summary>
        private const string PROPERTY_MINISLOT_ACTION_POINT_OFFSET = "MinislotActionPointOffset";

        /// <summary>
        /// Name of the property NetworkManagementVectorLength.
        /// </summary>
        private const string PROPERTY_NETWORK_MANAGEMENT_VECTOR_LENGTH = "NetworkManagementVectorLength";

        /// <summary>
        /// Name of the property Nit.
        /// </summary>
        private const string PROPERTY_NIT = "Nit";

        /// <summary>
        /// Name of the property NumberOfMinislots.
        /// </summary>
        private const string PROPERTY_NUMBER_OF_MINISLOTS = "NumberOfMinislots";

        /// <summary>
        /// Name of the property NumberOfStaticSlots.
        /// </summary>
        private const string PROPERTY_NUMBER_OF_STATIC_SLOTS = "NumberOfStaticSlots";

        /// <summary>
        /// Name of the property OffsetCorrectionOut.
        /// </summary>
        private const string PROPERTY_OFFSET_CORRECTION_OUT = "OffsetCorrectionOut";

        /// <summary>
        /// Name of the property OffsetCorrectionStart.
        /// </summary>
        private const string PROPERTY_OFFSET_CORRECTION_START = "OffsetCorrectionStart";

        /// <summary>
        /// Name of the property PayloadLengthStatic.
        /// </summary>
        private const string PROPERTY_PAYLOAD_LENGTH_STATIC = "PayloadLengthStatic";

        /// <summary>
        /// Name of the property RateCorrectionOut.
        /// </summary>
        private const string PROPERTY_RATE_CORRECTION_OUT = "RateCorrectionOut";

        /// <summary>
        /// Name of the property SampleClockPeriod.
        /// </summary>
        private const string PROPERTY_SAMPLE_CLOCK_PERIOD = "SampleClockPeriod";

        /// <summary>
        /// Name of the property SamplesPerMicrotick.
        /// </summary>
        private const string PROPERTY_SAMPLES_PER_MICROTICK = "SamplesPerMicrotick";

        /// <summary>
        /// Name of the property SingleSlotEnabled.
        /// </summary>
        private const string PROPERTY_SINGLE_SLOT_ENABLED = "SingleSlotEnabled";

        /// <summary>
        /// Name of the property StaticSlot.
        /// </summary>
        private const string PROPERTY_STATIC_SLOT = "StaticSlot";

        /// <summary>
        /// Name of the property SymbolWindow.
        /// </summary>
        private const string PROPERTY_SYMBOL_WINDOW = "SymbolWindow";

        /// <summary>
        /// Name of the property SyncNodeMax.
        /// </summary>
        private const string PROPERTY_SYNC_NODE_MAX = "SyncNodeMax";

        /// <summary>
        /// Name of the property TssTransmitter.
        /// </summary>
        private const string PROPERTY_TSS_TRANSMITTER = "TssTransmitter";

        /// <summary>
        /// Name of the property WakeUpChannel.
        /// </summary>
        private const string PROPERTY_WAKEUP_CHANNEL = "WakeUpChannel";

        /// <summary>
        /// Name of the property WakeUpPattern.
        /// </summary>
        private const string PROPERTY_WAKEUP_PATTERN = "WakeupPattern";

        /// <summary>
        /// Name of the property WakeUpSymbolRxIdle.
        /// </summary>
        private const string PROPERTY_WAKEUP_SYMBOL_RX_IDLE = "WakeupSymbolRxIdle";

        /// <summary>
        /// Name of the property WakeUpSymbolRxLow.
        /// </summary>
        private const string PROPERTY_WAKEUP_SYMBOL_RX_LOW = "WakeupSymbolRxLow";

        /// <summary>
        /// Name of the property WakeUpSymbolRxWindow.
        /// </summary>
        private const string PROPERTY_WAKEUP_SYMBOL_RX_WINDOW = "WakeupSymbolRxWindow";

        /// <summary>
        /// Name of the property WakeUpSymbolTxIdle.
        /// </summary>
        private const string PROPERTY_WAKEUP_SYMBOL_TX_IDLE = "WakeupSymbolTxIdle";

        /// <summary>
        /// Name of the property WakeUpSymbolTxLow.
        /// </summary>
        private const string PROPERTY_WAKEUP_SYMBOL_TX_LOW = "WakeupSymbolTxLow";
        #endregion // Constants

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public FlexRayProtocolStub()
        {

        }

        #endregion // Constructors

        /// <summary>
        /// Frames are stored in the shared child list, which FrameList returns directly. Anything
        /// else added as a child also shows up in FrameList, and changes made through FrameList
        /// skip AddChild and RemoveChild.
        /// </summary>
        public void AddFrame(IFlexRayFrame frame)
        {
            this.AddChild(frame);
        }

        /// <summary>
        /// Removal goes through RemoveChild, so FrameList reflects it straight away because it is
        /// the same list.
        /// </summary>
        public void RemoveFrame(IFlexRayFrame frame)
        {
            this.RemoveChild(frame);
        }


        /// <summary>
        /// Returns the list of FlexRay Frames.
        /// </summary>
        public ArrayList FrameList { get { return this.childList; } }

        /// <summary>
        /// Gets / sets the baudrate.
        /// </summary>
        public uint Baudrate { get; set; }

        /// <summary>
        /// Value defining the consistency range used during startup
        /// </summary>
        public ushort AcceptedStartupRange { get; set; }

        /// <summary>
        /// Number of the macroticks in the static slots.
        /// </summary>
        public byte ActionPointOffset { get; set; }


        /// <summary>
        /// Flag activating (ENABLED) or deactivating (DISABLED) the halt of the
        /// FlexRay intialization when the communication controller is out of sync
        /// </summary>
        public bool AllowHaltDueToClock { get; set; }


        /// <summary>
        /// Value defining the AllowPassive value during start-up and operation (integration)
        /// </summary>
        public byte AllowPassiveToActive { get; set; }


        /// <summary>
        /// Maximum value of the wakeup symbol (FES)
        /// </summary>
        public byte CasRxLowMax { get; set; }


        /// <summary>
        /// Reference to the current FlexRay channel
        /// </summary>
        public FlexRayChannelRef ChannelRef { get; set; }


        /// <summary>
        /// Determines the single slot cycle count S
        /// </summary>
        public byte ClusterDriftDamping { get; set; }


        /// <summary>
        /// Max. Attempts to start up the system in startup.
        /// </summary>
        public byte ColdStartAttempts { get; set; }


        /// <summary>
        /// Length of the FlexRay cycle value in µs.
        /// </summary>
        public double Cycle { get; set; }


        /// <summary>
        /// Additional offset used by the primary receiver in the decoding process.
        /// </summary>
        public byte DecodingCorrection { get; set; }


        /// <summary>
        /// Used in combination with the parameter DylMicroPerMacroNom to calculate the
        /// propagated delay from reception pin to transmission pin. (Channel A)
        /// </summary>
        public byte DelayCompensationA { get; set; }


        /// <summary>
        /// Used in combination with the parameter DylMicroPerMacroNom to calculate the
        /// propagated delay from reception pin to transmission pin. (Channel B)
        /// </summary>
        public byte DelayCompensationB { get; set; }


        /// <summary>
        /// Contains the number of macrotick minus values between 80 and 150.
        /// (number of macroticks equal DynamicSlotIdlePhase + 2)
        /// </summary>
        public byte DynamicSlotIdlePhase { get; set; }


        /// <summary>
        /// Correction value, which could strongly depend on the physical node and
        /// its environment (temperature, supply voltage…).
        /// Offset correction value in the static phase
        /// </summary>
        public byte ExternOffsetCorrection { get; set; }


        /// <summary>
        /// Correction value, which could strongly depend on the physical node and its
        /// environment (temperature, supply voltage…).
        /// Rate correction value in the static phase
        /// </summary>
        public byte ExternRateCorrection { get; set; }


        /// <summary>
        /// Sync or startup frame transmitting slot ID.
        /// </summary>
        public ushort KeySlotId { get; set; }


        /// <summary>
        /// Defines the transmission mode that is entered when controlling the KeySlot.
        /// </summary>
        public ushort KeySlotUsage { get; set; }


        /// <summary>
        /// Defines the use of the startup frame that is defined in the KeySlot.
        /// </summary>
        public bool KeySlotUsedForStartup { get; set; }


        /// <summary>
        /// Defines the use of the sync frame that is defined in the KeySlot.
        /// </summary>
        public bool KeySlotUsedForSync { get; set; }


        /// <summary>
        /// Defines the last macrotick in the static segment in which
        /// frame transmission can be started (dynamic segment)
        /// </summary>
        public ushort LatestTx { get; set; }


        /// <summary>
        /// Defines the multiple of the Listen Timeout that can be seen without any
        /// detected pulses before the system assumes there are no other FlexRay nodes
        /// in the cluster.
        /// </summary>
        public byte ListenNoise { get; set; }


        /// <summary>
        /// Defines the timeout (in µs) that a WUS (wakeup symbol) is listened
        /// before the node transmits own data.
        /// </summary>
        public uint ListenTimeout { get; set; }


        /// <summary>
        /// Calculates the initial value of the measurement counter used to measure
        /// deviations between the rates of the local clock and the received clock for
        /// channel A, assigned here to CH1.
        /// </summary>
        public byte MacroInitialOffsetA { get; set; }


        /// <summary>
        /// Calculates the initial value of the measurement counter used to measure
        /// deviations between the rates of the local clock and the received clock for
        /// channel B, assigned here to CH2.
        /// </summary>
        public byte MacroInitialOffsetB { get; set; }


        /// <summary>
        /// Specifies how many macroticks are within a FlexRay cycle.
        /// This value is calculated from cycle time and macrotick.
        /// </summary>
        public ushort MacroPerCycle { get; set; }


        /// <summary>
        /// Defines the nominal time (in µs) of a standard macrotick.
        /// </summary>
        public double Macrotick { get; set; }


        /// <summary>
        /// Value limiting the distance between the static slots.
        /// </summary>
        public ushort MaxDrift { get; set; }


        /// <summary>
        /// Maximum deviation value between CH1 and CH2.
        /// </summary>
        public double MaxInitializationError { get; set; }


        /// <summary>
        /// Maximum length of the dynamic payload to be transmitted.
        /// </summary>
        public byte MaxPayloadLengthDynamic { get; set; }


        /// <summary>
        /// Defines the number of consecutive cycles without clock synchronization to
        /// another node in normal active state for switching the state to normal
        /// passive state.
        /// </summary>
        public byte MaxWithoutClockCorrectionFatal { get; set; }


        /// <summary>
        /// Defines the number of consecutive cycles without clock synchronization to
        /// another node in normal passive state for switching to halt state.
        /// </summary>
        public byte MaxWithoutClockCorrectionPassive { get; set; }


        /// <summary>
        /// Calculates the initial value of the measurement counter used to measure
        /// deviations between the rates of the local clock and the received clock for
        /// channel A, assigned here to CH1
        /// </summary>
        public byte MicroInitialOffsetA { get; set; }


        /// <summary>
        /// Calculates the initial value of the measurement counter used to measure
        /// deviations between the rates of the local clock and the received clock for
        /// channel B, assigned here to CH2.
        /// </summary>
        public byte MicroInitialOffsetB { get; set; }


        /// <summary>
        /// Defines the duration of an FlexRay cycle in microticks.
        /// This value is calculated from cycle time and microtick.
        /// </summary>
        public uint MicroPerCycle { get; set; }


        /// <summary>
        /// Defines the number of microticks in a FlexRay macrotick. This value is
        /// calculated from the macrotick and the samples per macrotick.
        /// </summary>
        public double MicroPerMacroNom { get; set; }


        /// <summary>
        /// Nominal Time (in microSeconds) of a standard FlexRay Microtick.
        /// </summary>
        public double Microtick { get; set; }


        /// <summary>
        /// Number of the macroticks within a minislot.
        /// </summary>
        public byte Minislot { get; set; }


        /// <summary>
        /// Number of the macroticks from the offset of the minislot used for the
        /// beginning of the minislot action point.
        /// </summary>
        public byte MinislotActionPointOffset { get; set; }


        /// <summary>
        /// Length of the network management vector inside the payload segment.
        /// </summary>
        public byte NetworkManagementVectorLength { get; set; }

        /// <summary>
        /// Length of the network idle Time. In this time period the Network is currently
        /// not in use.
        /// </summary>
        public ushort Nit { get; set; }


        /// <summary>
        /// Number of usable minislots in the dynamic segment.
        /// </summary>
        public ushort NumberOfMinislots { get; set; }


        /// <summary>
        /// Number of usable static slots.
        /// </summary>
        public ushort NumberOfStaticSlots { get; set; }


        /// <summary>
        /// Offset correction value to the correction counter.
        /// </summary>
        public ushort OffsetCorrectionOut { get; set; }


        /// <summary>
        /// Correction counter used to measure deviations between the rates of the local
        /// clock and the received clock.
        /// </summary>
        public ushort OffsetCorrectionStart { get; set; }

        /// <summary>
        /// Length of the payload segment in terms of two-byte words.
        /// </summary>
        public byte PayloadLengthStatic { get; set; }


        /// <summary>
        /// Rate correction value to the correction counter.
        /// </summary>
        public ushort RateCorrectionOut { get; set; }


        /// <summary>
        /// Duration of the sample clock period used for oscillator drift calculation
        /// and its subsequent correction.
        /// </summary>
        public double SampleClockPeriod { get; set; }


        /// <summary>
        /// Defines the number of samples per microtick.
        /// </summary>
        public byte SamplesPerMicrotick { get; set; }


        /// <summary>
        /// Determines whether the host enters the Single Slot mode after the startup Phase.
        /// </summary>
        public bool SingleSlotEnabled { get; set; }


        /// <summary>
        /// Duration of the static slot in terms of macroticks.
        /// </summary>
        public ushort StaticSlot { get; set; }


        /// <summary>
        /// Defines the number of samples used for symbol window.
        /// </summary>
        public byte SymbolWindow { get; set; }


        /// <summary>
        /// Defines the maximum allowed value of sync nodes at start up.
        /// </summary>
        public byte SyncNodeMax { get; set; }


        /// <summary>
        /// Size of the Transmission Start Sequence of a frame in gd Bits.
        /// </summary>
        public byte TssTransmitter { get; set; }


        /// <summary>
        /// Flexray channel from which to support the wakeup.
        /// </summary>
        public FlexRayChannelRef WakeUpChannel { get; set; }


        /// <summary>
        /// Defines the number of wakeup symbols to be transmitted during wakeup,
        /// applicable when Wakeup Support is activated.
        /// </summary>
        public byte WakeupPattern { get; set; }


        /// <summary>
        /// Bit rate of the wakeup symbol for reception during wakeup idle.
        /// </summary>
        public byte WakeupSymbolRxIdle { get; set; }


        /// <summary>
        /// Bit rate of the wakeup symbol for reception during wakeup low.
        /// </summary>
        public byte WakeupSymbolRxLow { get; set; }


        /// <summary>
        /// Number of samples taken on the rx line to determine valid wakeup pattern.
        /// </summary>
        public ushort WakeupSymbolRxWindow { get; set; }


        /// <summary>
        /// determines the length of the wakeup symbol transmission in the idle phase.
        /// </summary>
        public byte WakeupSymbolTxIdle { get; set; }


        /// <summary>
        /// Determines the length of the wakeup symbol transmission in the low phase.
        /// </summary>
        public byte WakeupSymbolTxLow { get; set; }


        #region IsPropertyEditable

        /// <summary>
        /// Returns whether the passed Propertyname can be edited by the user.
        /// </summary>
        /// <param name="propertyType"></param>
        /// <returns></returns>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            // The case labels are compared as exact, case-sensitive strings. The constants must
            // match the property names character for character: "WakeupPattern" uses a lower-case
            // u, while "WakeUpChannel" uses an upper-case U. A caller passing "WakeUpPattern"
            // falls through to the default and throws.
            switch (propertyType)
            {
                // Baudrate has its own case, but it gives the same answer as the group below.
                // Splitting it out does not change the result for any name.
                case PROPERTY_BAUDRATE:
                    return true;

                // Every other FlexRay timing, slot and wakeup property is editable. A new property
                // added to this class needs a constant and a case here, or asking about it throws.
                case PROPERTY_ACCEPTED_STARTUP_RANGE:
                case PROPERTY_ACTION_POINT_OFFSET:
                case PROPERTY_ALLOW_HALT_DUE_TO_CLOCK:
                case PROPERTY_ALLOW_PASSIVE_TO_ACTIVE:
                case PROPERTY_CAS_RX_LOW_MAX:
                case PROPERTY_CHANNEL_REF:
                case PROPERTY_CLUSTER_DRIFT_DAMPING:
                case PROPERTY_COLD_START_ATTEMPTS:
                case PROPERTY_CYCLE:
                case PROPERTY_DECODING_CORRECTION:
                case PROPERTY_DELAY_COMPENSATION_A:
                case PROPERTY_DELAY_COMPENSATION_B:
                case PROPERTY_DYNAMIC_SLOT_IDLE_PHASE:
                case PROPERTY_EXTERN_OFFSET_CORRECTION:
                case PROPERTY_EXTERN_RATE_CORRECTION:
                case PROPERTY_KEY_SLOT_ID:
                case PROPERTY_KEY_SLOT_USAGE:
                case PROPERTY_KEY_SLOT_USED_FOR_STARTUP:
                case PROPERTY_KEY_SLOT_USED_FOR_SYNC:
                case PROPERTY_LATEST_TX:
                case PROPERTY_LISTEN_NOISE:
                case PROPERTY_LISTEN_TIMEOUT:
                case PROPERTY_MACRO_INITIAL_OFFSET_A:
                case PROPERTY_MACRO_INITIAL_OFFSET_B:
                case PROPERTY_MACRO_PER_CYCLE:
                case PROPERTY_MACROTICK:
                case PROPERTY_MAX_DRIFT:
                case PROPERTY_MAX_INITIALIZATION_ERROR:
                case PROPERTY_MAX_PAYLOAD_LENGTH_DYNAMIC:
                case PROPERTY_MAX_WITHOUT_CLOCK_CORRECTION_FATAL:
                case PROPERTY_MAX_WITHOUT_CLOCK_CORRECTION_PASSIVE:
                case PROPERTY_MICRO_INITIAL_OFFSET_A:
                case PROPERTY_MICRO_INITIAL_OFFSET_B:
                case PROPERTY_MICRO_PER_CYCLE:
                case PROPERTY_MICRO_PER_MACRO_NOM:
                case PROPERTY_MICROTICK:
                case PROPERTY_MINISLOT:
                case PROPERTY_MINISLOT_ACTION_POINT_OFFSET:
                case PROPERTY_NETWORK_MANAGEMENT_VECTOR_LENGTH:
                case PROPERTY_NIT:
                case PROPERTY_NUMBER_OF_MINISLOTS:
                case PROPERTY_NUMBER_OF_STATIC_SLOTS:
                case PROPERTY_OFFSET_CORRECTION_OUT:
                case PROPERTY_OFFSET_CORRECTION_START:
                case PROPERTY_PAYLOAD_LENGTH_STATIC:
                case PROPERTY_RATE_CORRECTION_OUT:
                case PROPERTY_SAMPLE_CLOCK_PERIOD:
                case PROPERTY_SAMPLES_PER_MICROTICK:
                case PROPERTY_SINGLE_SLOT_ENABLED:
                case PROPERTY_STATIC_SLOT:
                case PROPERTY_SYMBOL_WINDOW:
                case PROPERTY_SYNC_NODE_MAX:
                case PROPERTY_TSS_TRANSMITTER:
                case PROPERTY_WAKEUP_CHANNEL:
                case PROPERTY_WAKEUP_PATTERN:
                case PROPERTY_WAKEUP_SYMBOL_RX_IDLE:
                case PROPERTY_WAKEUP_SYMBOL_RX_LOW:
                case PROPERTY_WAKEUP_SYMBOL_RX_WINDOW:
                case PROPERTY_WAKEUP_SYMBOL_TX_IDLE:
                case PROPERTY_WAKEUP_SYMBOL_TX_LOW:
                    return true;

                // An unknown name throws NotImplementedException rather than returning false.
                // Callers may only pass names listed above. An empty or null string also ends up
                // here.
                default:
                    throw new NotImplementedException(string.Format("Unsupported Property: {0}",
                        propertyType));
            }
        }
        #endregion // IsPropertyEditable
    }
}
