/*
 * Keeps the bus, addressing, timing and trace settings of a KWP-on-CAN diagnostic protocol
 * together with its signals, which are held as children of SignalListStub. Most settings are plain
 * fields behind properties; only Baudrate and SamplePoint filter their input. SignalList hands out
 * a newly built list on every read. IsPropertyEditable answers from a fixed set of property names
 * and throws for all others, so callers must only query those names.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;
    using CALVETIX.Import.Interfaces;
    using CALVETIX.Shared.Types;

    [ExcludeFromCodeCoverage]
    public class KwpOnCanProtocolStub : SignalListStub, IKwpOnCanProtocol, IDiagnosticUnitContainer, ISynchronizableImporterObject
    {
        /// <summary>
        /// These fields back the properties below one to one and start at their type defaults:
        /// numeric settings are 0, flags are false and DiagnosticUnit is null until set.
        /// </summary>
        private IDiagnostic diagnosticUnit;
        private uint ecuAddr;
        private uint testerRxCanID;
        private bool useStartDiagnosticSession;
        private bool useTesterPresent;
        private uint addressingMode;
        private byte diagnosticMode;
        private uint extResponseTimeoutMs;
        private uint noMissingResponseForReInit;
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
        /// These strings are the only names IsPropertyEditable recognises, and callers must pass
        /// them exactly, including case.
        /// </summary>
        private const string PROPERTY_ADDRESSING_MODE = "AddressingMode";
        private const string PROPERTY_BAUDRATE = "BaudRate";
        private const string PROPERTY_EXT_RESPONSE_TIMEOUT = "ExtResponseTimeoutMs";
        private const string PROPERTY_RESPONSE_TIMEOUT_MS = "ResponseTimeoutMs";
        private const string PROPERTY_TESTER_ADDRESS = "TesterAddr";
        private const string PROPERTY_TESTER_TX_CAN_ID = "TesterTxCanID";
        private const string PROPERTY_TRACE_FORMAT = "TraceFormat";
        private const string PROPERTY_TRACE_MODE = "TraceMode";
        private const string PROPERTY_USE_EPK = "UseEpk";
        private const string PROPERTY_USE_MEMORY_TYPE_IDENTIFIER = "UseMemoryTypeIdentifier";
        private const string PROPERTY_VERSION = "Version";
        private const string PROPERTY_ECU_ADDRESS = "EcuAddr";
        private const string PROPERTY_NO_MISSING_RESPONSE_FOR_REINIT = "NoMissingResponseForReInit";
        private const string PROPERTY_TESTER_RX_CAN_ID = "TesterRxCanID";

        public KwpOnCanProtocolStub()
        {
        }

        public bool UseSeedAndKey
        {
          get
          {
            return false;
          }

          set
          {
          }
        }

        public string SeedAndKeyFilename
        {
          get
          {
            return string.Empty;
          }

          set
          {
          }
        }

        /// <summary>
        /// Defaults to 500000 and, together with SamplePoint, is one of only two settings here that
        /// reject input.
        /// </summary>
        private uint baudrate = 500000;

        public uint Baudrate
        {
            get
            {
                return this.baudrate;
            }
            set
            {
                // A value of 0 is ignored and the previous rate is kept, so Baudrate is never 0;
                // setting 0 after 250000 leaves 250000.
                if (value > 0)
                {
                    this.baudrate = value;
                }
            }
        }

        /// <summary>
        /// Defaults to 80.
        /// </summary>
        private double samplepoint = 80;

        public double SamplePoint
        {
            get
            {
                return this.samplepoint;
            }

            set
            {
                // Zero, negative numbers and NaN all fail the greater-than-zero test, so the prior
                // value stays.
                if (value > 0)
                {
                    this.samplepoint = value;
                }
            }
        }

        /// <summary>
        /// BtlCycles and Sjw are plain auto-properties with no range check and are not among the
        /// names IsPropertyEditable accepts.
        /// </summary>
        public byte BtlCycles { get; set; }

        public byte Sjw { get; set; }

        /// <summary>
        /// Stores the given diagnostic unit as is, null included.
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

        /// <summary>
        /// UseStartDiagnosticSession, UseTesterPresent, DiagnosticMode and RequestDelay can be set
        /// here, yet IsPropertyEditable throws when asked about any of them.
        /// </summary>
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

        /// <summary>
        /// Adds the signal to the inherited child list through AddChild; RemoveSignal undoes it
        /// through RemoveChild.
        /// </summary>
        public void AddSignal(IKwpOnCanSignal signal)
        {
            this.AddChild(signal);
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

        public void RemoveSignal(IKwpOnCanSignal signal)
        {
            this.RemoveChild(signal);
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
        /// Builds a new SignalListStub on each read and adds every element of GetSignalList to it,
        /// so two reads give different instances. The foreach casts each element to SignalStub, so
        /// an element of another type throws InvalidCastException.
        /// </summary>
        public ISignalList SignalList
        {
            get
            {
                SignalListStub tempSignalList = new SignalListStub();
                foreach (SignalStub signal in this.GetSignalList())
                {
                    tempSignalList.Add(signal);
                }

                return tempSignalList;
            }
        }

        /// <summary>
        /// TesterAddr, TesterTxCanID and TesterRxCanID are stored without any check against EcuAddr
        /// or against each other.
        /// </summary>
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
        /// Unlike the other settings, this one has no backing field and no property-name constant,
        /// so IsPropertyEditable throws for it.
        /// </summary>
        public uint NegativeResponseBusyRepeatWaitTimeMs { get; set; }

        /// <summary>
        /// The fourteen listed names all return true and the method never returns false. Any other
        /// name, including SamplePoint, RequestDelay, an empty string or null, throws
        /// NotImplementedException.
        /// </summary>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                case PROPERTY_ADDRESSING_MODE:
                case PROPERTY_BAUDRATE:
                case PROPERTY_EXT_RESPONSE_TIMEOUT:
                case PROPERTY_RESPONSE_TIMEOUT_MS:
                case PROPERTY_TESTER_ADDRESS:
                case PROPERTY_TESTER_TX_CAN_ID:
                case PROPERTY_TRACE_FORMAT:
                case PROPERTY_TRACE_MODE:
                case PROPERTY_USE_EPK:
                case PROPERTY_USE_MEMORY_TYPE_IDENTIFIER:
                case PROPERTY_VERSION:
                case PROPERTY_ECU_ADDRESS:
                case PROPERTY_NO_MISSING_RESPONSE_FOR_REINIT:
                case PROPERTY_TESTER_RX_CAN_ID:
                    return true;
                default:
                    throw new System.NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
            }
        }
    }
}
