/*
 * Models a FlexRay bus connector for the IPEmotion import app: the base connector members return
 * fixed answers, and the interface properties simply store whatever the importer assigns. Polling
 * DAQ list counts depend only on which single protocol is asked about, and every protocol flag is
 * reported as supported. Baudrate is freely settable with a default of 500000, but reading
 * SupportedBaudrates and any access to Timeout or UseTimeout throw NotSupportedException, so
 * callers must not touch them. J1939 scanning is reported as unsupported. Members do not depend on
 * one another, so they can be used in any order.
 */
using CALVETIX.Shared.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    /// <summary>
    /// The class fills both the base connector contract and the FlexRay importer interface, and the
    /// attribute keeps it out of code coverage results.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BusConnectorFlexRayStub : BusConnectorBaseStub, CALVETIX.Acquisition.Model.IFlexRayConnectorImporter
    {
        /// <summary>
        /// All 21 protocol flags.
        /// </summary>
        private const ProtocolTypes AllProtocolTypes = (ProtocolTypes)0x1FFFFF;

        /// <summary>
        /// Maps one protocol value to a fixed count of polling DAQ lists by a table lookup. It
        /// ignores Baudrate and every FlexRay property, so the answer never changes with the
        /// imported configuration.
        /// </summary>
        public override int NumberOfPollingDaqLists(ProtocolTypes protos)
        {
            // The switch tests plain equality, so a value that ORs several flags together (for
            // example CAN with FLEXRAYELLA) matches none of the single cases unless it equals one
            // of the listed members, and falls through to default.
            switch (protos)
            {
                // CAN gets the largest count: passing exactly CAN returns 5.
                case ProtocolTypes.CAN:
                    return 5;
                // The AUTOSAR and ELLA FlexRay variants share one case and both return 3.
                case ProtocolTypes.FLEXRAYAUTOSAR:
                case ProtocolTypes.FLEXRAYELLA:
                    return 3;
                // All four SPI slave modes share one case, so any of them alone returns 1.
                case ProtocolTypes.SPI_SLAVE:
                case ProtocolTypes.SPI_SLAVE_PARALLEL:
                case ProtocolTypes.SPI_SLAVE_SERIAL:
                case ProtocolTypes.SPI_SLAVE_TIMEINDEXED:
                    return 1;
                // Covers every other protocol, a zero value with no flags set, and any combination
                // of flags. Callers get 0 lists rather than an exception.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Fixed for every instance; with no setter, imported data cannot turn it on.
        /// </summary>
        public override bool UseShortNameAsDisplayIdentifier => false;

        /// <summary>
        /// Reported as true regardless of the imported FlexRay settings.
        /// </summary>
        public override bool SupportsCombinedMultiCycleSignals => true;
        /// <summary>
        /// Reported as false, which matches ScanJ1939 always failing. Callers that check this flag
        /// first will never reach the scan.
        /// </summary>
        public override bool SupportsScanJ1939 => false;

        /// <summary>
        /// Never scans: baudRate is ignored and the method returns false at once. It still assigns
        /// both out parameters, as C# requires before returning, so callers get usable empty
        /// results instead of null.
        /// </summary>
        public override bool ScanJ1939(uint baudRate, out List<uint> pgnList, out string resultMessage)
        {
            // A new list is made on each call, so a caller that adds to it does not change the
            // result of later calls.
            pgnList = new List<uint>();
            // An empty message goes with the false result; callers cannot tell the reason for
            // failure from this text.
            resultMessage = string.Empty;
            // False on every call, whatever baudRate is passed.
            return false;
        }


        /// <summary>
        /// Initialisiert eine neue Instanz der Klasse <see cref="BusConnectorFlexRayStub"/>.
        /// </summary>
        public BusConnectorFlexRayStub()
        {
        }

        /// <inheritdoc />
        public override uint Baudrate { get; set; } = 500000;
        /// <inheritdoc />
        public override uint[] SupportedBaudrates => throw new NotSupportedException();
        /// <inheritdoc />
        public override uint Timeout
        {
            // Reading the timeout throws, so any code that copies connector settings generically
            // has to skip this property.
            get => throw new NotSupportedException();
            // Writing throws too, so imported timeout values cannot be stored here and must be
            // handled or dropped by the caller.
            set => throw new NotSupportedException();
        }
        /// <inheritdoc />
        public override bool UseTimeout
        {
            // Reading UseTimeout throws in the same way as Timeout; a caller cannot check whether
            // a timeout is in use.
            get => throw new NotSupportedException();
            // Setting the flag also throws, so enabling or disabling timeouts on this connector
            // always fails.
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the constant mask whose low 21 bits are all set (0x1FFFFF). A flag test against
        /// it, such as HasFlag(ProtocolTypes.CAN), succeeds for any protocol flag within those
        /// bits, so no protocol is filtered out.
        /// </summary>
        public override ProtocolTypes SupportedProtocols => AllProtocolTypes;


        /// <inheritdoc cref="IFlexRayConnectorImporter.AcceptedStartupRange" />
        public ushort AcceptedStartupRange { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.ActionPointOffset" />
        public byte ActionPointOffset { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.AllowHaltDueToClock" />
        public bool AllowHaltDueToClock { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.AllowPassiveToActive" />
        public byte AllowPassiveToActive { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.CasRxLowMax" />
        public byte CasRxLowMax { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.ChannelRef" />
        public FlexRayChannelRef ChannelRef { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.ClusterDriftDamping" />
        public byte ClusterDriftDamping { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.ColdStartAttempts" />
        public byte ColdStartAttempts { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.Cycle" />
        public ushort Cycle { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.DecodingCorrection" />
        public byte DecodingCorrection { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.DelayCompensationA" />
        public byte DelayCompensationA { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.DelayCompensationB" />
        public byte DelayCompensationB { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.DynamicSlotIdlePhase" />
        public byte DynamicSlotIdlePhase { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.ExternOffsetCorrection" />
        public byte ExternOffsetCorrection { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.ExternRateCorrection" />
        public byte ExternRateCorrection { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.FibexFile" />
        public string FibexFile { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.KeySlotId" />
        public ushort KeySlotId { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.KeySlotUsage" />
        public ushort KeySlotUsage { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.KeySlotUsedForStartup" />
        public bool KeySlotUsedForStartup { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.KeySlotUsedForSync" />
        public bool KeySlotUsedForSync { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.LatestTx" />
        public ushort LatestTx { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.ListenNoise" />
        public byte ListenNoise { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.ListenTimeout" />
        public uint ListenTimeout { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MacroInitialOffsetA" />
        public byte MacroInitialOffsetA { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MacroInitialOffsetB" />
        public byte MacroInitialOffsetB { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MacroPerCycle" />
        public ushort MacroPerCycle { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.Macrotick" />
        public double Macrotick { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MaxDrift" />
        public ushort MaxDrift { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MaxInitializationError" />
        public double MaxInitializationError { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MaxPayloadLengthDynamic" />
        public byte MaxPayloadLengthDynamic { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MaxWithoutClockCorrectionFatal" />
        public byte MaxWithoutClockCorrectionFatal { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MaxWithoutClockCorrectionPassive" />
        public byte MaxWithoutClockCorrectionPassive { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MicroInitialOffsetA" />
        public byte MicroInitialOffsetA { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MicroInitialOffsetB" />
        public byte MicroInitialOffsetB { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MicroPerCycle" />
        public uint MicroPerCycle { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MicroPerMacroNom" />
        public double MicroPerMacroNom { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.Microtick" />
        public double Microtick { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.Minislot" />
        public byte Minislot { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.MinislotActionPointOffset" />
        public byte MinislotActionPointOffset { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.NetworkManagementVectorLength" />
        public byte NetworkManagementVectorLength { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.Nit" />
        public ushort Nit { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.NumberOfMinislots" />
        public ushort NumberOfMinislots { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.NumberOfStaticSlots" />
        public ushort NumberOfStaticSlots { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.OffsetCorrectionOut" />
        public ushort OffsetCorrectionOut { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.OffsetCorrectionStart" />
        public ushort OffsetCorrectionStart { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.PayloadLengthStatic" />
        public byte PayloadLengthStatic { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.RateCorrectionOut" />
        public ushort RateCorrectionOut { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.SampleClockPeriod" />
        public double SampleClockPeriod { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.SamplesPerMicrotick" />
        public byte SamplesPerMicrotick { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.SingleSlotEnabled" />
        public bool SingleSlotEnabled { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.StaticSlot" />
        public ushort StaticSlot { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.SymbolWindow" />
        public byte SymbolWindow { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.SyncNodeMax" />
        public byte SyncNodeMax { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.TssTransmitter" />
        public byte TssTransmitter { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.WakeupChannel" />
        public FlexRayChannelRef WakeupChannel { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.WakeupPattern" />
        public byte WakeupPattern { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.WakeupSymbolRxIdle" />
        public byte WakeupSymbolRxIdle { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.WakeupSymbolRxLow" />
        public byte WakeupSymbolRxLow { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.WakeupSymbolRxWindow" />
        public ushort WakeupSymbolRxWindow { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.WakeupSymbolTxIdle" />
        public byte WakeupSymbolTxIdle { get; set; }

        /// <inheritdoc cref="IFlexRayConnectorImporter.WakeupSymbolTxLow" />
        public byte WakeupSymbolTxLow { get; set; }
    }
}
