/*
 * Holds UDS protocol settings for the import in memory: nearly every property reads and writes its
 * own backing field or auto-property with no validation, while signals are kept through the
 * inherited signal-list behaviour. Baudrate and SamplePoint are the exceptions, keeping their
 * defaults until a positive value arrives. AddSignal and RemoveSignal pass straight to the
 * inherited child handling, and SignalList copies the inherited list into a fresh instance on each
 * read. IsPropertyEditable answers only for a fixed set of property names and throws for the rest,
 * so callers must ask only about those names.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;
    using CALVETIX.Shared.Types;

    /// <summary>
    /// Stub implementation of the CALVETIX acquisition model interface IUdsProtocol.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class UdsProtocolStub
        : SignalListStub
        , IUdsProtocol
    {
        /// <summary>
        /// The backing fields below start at their type defaults (zero, false or null) and change
        /// only through their matching properties; nothing here validates them or links one to
        /// another.
        /// </summary>
        private IDiagnostic diagnosticUnit;
        private uint ecuAddr;
        private uint testerRxCanID;
        private bool useStartDiagnosticSession;
        private bool useTesterPresent;
        private uint addressingMode;
        private byte diagnosticMode;
        private uint extResponseTimeoutMs;
        private uint firstDynamicallyDefinableLocalId;
        private uint maxDynamicallyDefinableLocalIds;
        private uint maxSignalCountInLocalId;
        private uint noMissingResponseForReInit;
        private bool readMemoryByAddressSupported;
        private uint requestDelay;
        private uint responseTimeoutMs;
        private uint testerAddr;
        private uint testerTxCanID;
        private UDSTraceFormat traceFormat;
        private uint traceMode;
        private bool useEpk;
        private bool useMemoryTypeIdentifier;
        private int version;
        /// <summary>
        /// These defaults apply until a positive value is set: a new instance reports 500000 and
        /// 80.0.
        /// </summary>
        uint baudrate = 500000;
        double samplepoint = 80.0;
        /// <summary>
        /// These are the names accepted by IsPropertyEditable; the switch is an exact,
        /// case-sensitive string match, so "baudrate" would not match "BaudRate".
        /// </summary>
        private const string PROPERTY_ADDRESSING_MODE = "AddressingMode";
        private const string PROPERTY_BAUDRATE = "BaudRate";
        private const string PROPERTY_ECU_ADDRESS = "EcuAddr";
        private const string PROPERTY_EXT_RESPONSE_TIMEOUT = "ExtResponseTimeoutMs";
        private const string PROPERTY_RESPONSE_TIMEOUT_MS = "ResponseTimeoutMs";
        private const string PROPERTY_TESTER_ADDRESS = "TesterAddr";
        private const string PROPERTY_TESTER_RX_CAN_ID = "TesterRxCanID";
        private const string PROPERTY_TESTER_TX_CAN_ID = "TesterTxCanID";
        private const string PROPERTY_VERSION = "Version";
        /// <summary>
        /// These are protected so derived types can reuse the names when they override
        /// IsPropertyEditable.
        /// </summary>
        protected const string PROPERTY_MAX_DLC_REQUIRED = "MaxDlcRequired";
        protected const string PROPERTY_BLOCK_SIZE = "BlockSize";
        protected const string PROPERTY_BLOCK_SIZE_OVERRIDE = "BlockSizeOverride";

        public uint Baudrate
        {
            get
            {
                return this.baudrate;
            }

            set
            {
                // Zero is the only uint value rejected, and it is dropped silently: setting 0
                // after 250000 leaves 250000, and on a new instance it leaves 500000.
                if (value > 0)
                {
                    this.baudrate = value;
                }
            }
        }

        public double SamplePoint
        {
            get
            {
                return this.samplepoint;
            }

            set
            {
                // Values of zero or below are ignored without error, and NaN also fails the
                // comparison, so it is ignored too; for example, setting -5.0 on a new instance
                // leaves 80.0.
                if (value > 0)
                {
                    this.samplepoint = value;
                }
            }
        }
        public byte BtlCycles { get; set; }
        public byte Sjw { get; set; }

        /// <summary>
        /// The given reference is stored as is; null is accepted and returned unchanged.
        /// </summary>
        public IDiagnostic DiagnosticUnit
        {
            get
            {
                return this.diagnosticUnit;
            }

            set
            {
                this.diagnosticUnit = value;
            }
        }

        /// <summary>
        /// EcuAddr, TesterAddr, TesterRxCanID and TesterTxCanID are stored independently; nothing
        /// checks that they differ or fit a CAN identifier range.
        /// </summary>
        public uint EcuAddr
        {
            get
            {
                return this.ecuAddr;
            }

            set
            {
                this.ecuAddr = value;
            }
        }

        public uint TesterRxCanID
        {
            get
            {
                return this.testerRxCanID;
            }

            set
            {
                this.testerRxCanID = value;
            }
        }

        public bool UseStartDiagnosticSession
        {
            get
            {
                return this.useStartDiagnosticSession;
            }

            set
            {
                this.useStartDiagnosticSession = value;
            }
        }

        public bool UseTesterPresent
        {
            get
            {
                return this.useTesterPresent;
            }

            set
            {
                this.useTesterPresent = value;
            }
        }
        
        /// <summary>
        /// The mode is stored as a raw number with no range check; the meaning of each value is not
        /// defined here.
        /// </summary>
        public uint AddressingMode
        {
            get
            {
                return this.addressingMode;
            }

            set
            {
                this.addressingMode = value;
            }
        }

        public byte DiagnosticMode
        {
            get
            {
                return this.diagnosticMode;
            }

            set
            {
                this.diagnosticMode = value;
            }
        }

        public uint ExtResponseTimeoutMs
        {
            get
            {
                return this.extResponseTimeoutMs;
            }

            set
            {
                this.extResponseTimeoutMs = value;
            }
        }

        public uint FirstDynamicallyDefinableLocalId
        {
            get
            {
                return this.firstDynamicallyDefinableLocalId;
            }

            set
            {
                this.firstDynamicallyDefinableLocalId = value;
            }
        }

        public uint MaxDynamicallyDefinableLocalIds
        {
            get
            {
                return this.maxDynamicallyDefinableLocalIds;
            }

            set
            {
                this.maxDynamicallyDefinableLocalIds = value;
            }
        }

        public uint MaxSignalCountInLocalId
        {
            get
            {
                return this.maxSignalCountInLocalId;
            }

            set
            {
                this.maxSignalCountInLocalId = value;
            }
        }

        /// <summary>
        /// This auto-property's name is not in the IsPropertyEditable list, so asking whether it is
        /// editable throws.
        /// </summary>
        public uint NegativeResponseBusyRepeatWaitTimeMs { get; set; }

        public uint NoMissingResponseForReInit
        {
            get
            {
                return this.noMissingResponseForReInit;
            }

            set
            {
                this.noMissingResponseForReInit = value;
            }
        }

        public bool ReadMemoryByAddressSupported
        {
            get
            {
                return this.readMemoryByAddressSupported;
            }

            set
            {
                this.readMemoryByAddressSupported = value;
            }
        }

        public uint RequestDelay
        {
            get
            {
                return this.requestDelay;
            }

            set
            {
                this.requestDelay = value;
            }
        }

        public uint ResponseTimeoutMs
        {
            get
            {
                return this.responseTimeoutMs;
            }

            set
            {
                this.responseTimeoutMs = value;
            }
        }

        /// <summary>
        /// The property is read-only; the signals change through AddSignal and RemoveSignal, not
        /// through this property.
        /// </summary>
        public ISignalList SignalList
        {
            get
            {
                // A new UdsProtocolStub is built on every read, so two reads never return the same
                // object.
                var signalList = new UdsProtocolStub();

                // The foreach casts each element to SignalStub, so an element of any other type
                // stops the read with InvalidCastException.
                foreach (SignalStub signal in this.GetSignalList())
                {
                    signalList.Add(signal);
                }

                return signalList;
            }
        }

        public uint TesterAddr
        {
            get
            {
                return this.testerAddr;
            }

            set
            {
                this.testerAddr = value;
            }
        }

        public uint TesterTxCanID
        {
            get
            {
                return this.testerTxCanID;
            }

            set
            {
                this.testerTxCanID = value;
            }
        }

        public UDSTraceFormat TraceFormat
        {
            get
            {
                return this.traceFormat;
            }

            set
            {
                this.traceFormat = value;
            }
        }

        public uint TraceMode
        {
            get
            {
                return this.traceMode;
            }

            set
            {
                this.traceMode = value;
            }
        }

        public bool UseEpk
        {
            get
            {
                return this.useEpk;
            }

            set
            {
                this.useEpk = value;
            }
        }

        public bool UseMemoryTypeIdentifier
        {
            get
            {
                return this.useMemoryTypeIdentifier;
            }

            set
            {
                this.useMemoryTypeIdentifier = value;
            }
        }

        public int Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// These auto-properties are listed as editable through the protected constants above;
        /// unlike Baudrate, they accept any value, including zero.
        /// </summary>
        public bool MaxDlcRequired { get; set; }

        public byte BlockSize { get; set; }

        public ushort BlockSizeOverride { get; set; }
        
        /// <summary>
        /// The signal goes to the inherited AddChild with no check of its own, so null and
        /// duplicates are handled however that method handles them.
        /// </summary>
        public void AddSignal(IUdsSignal signal)
        {
            AddChild(signal);
        }
        
        /// <summary>
        /// The signal goes to the inherited RemoveChild without any check that it was added before.
        /// </summary>
        public void RemoveSignal(IUdsSignal signal)
        {
            RemoveChild(signal);
        }

        /// <summary>
        /// The method never returns false: the twelve listed names give true, and any other name,
        /// including null or an empty string, reaches the throw. Derived types can override it to
        /// accept more names before falling back here.
        /// </summary>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                case PROPERTY_ADDRESSING_MODE:
                case PROPERTY_BAUDRATE:
                case PROPERTY_ECU_ADDRESS:
                case PROPERTY_EXT_RESPONSE_TIMEOUT:
                case PROPERTY_RESPONSE_TIMEOUT_MS:
                case PROPERTY_TESTER_ADDRESS:
                case PROPERTY_TESTER_RX_CAN_ID:
                case PROPERTY_TESTER_TX_CAN_ID:
                case PROPERTY_VERSION:
                case PROPERTY_MAX_DLC_REQUIRED:
                case PROPERTY_BLOCK_SIZE:
                case PROPERTY_BLOCK_SIZE_OVERRIDE:
                    return true;
            }

            // The message includes the requested name, for example "Unsupported Property:
            // SamplePoint" for a name that is not in the list.
            throw new NotImplementedException($"Unsupported Property: {propertyType}");
        }
    }
}
