using System;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Handler;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared.Model;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// GM/LAN protocol stub.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class GmLanProtocolStub : SignalListStub, IGmLanProtocol, ISynchronizableImporterObject
    {
        #region Constants

        /// <summary>
        /// Name of the property BaudRate.
        /// </summary>
        private const string PROPERTY_BAUDRATE = "BaudRate";

        /// <summary>
        /// Name of the property AddressingMode.
        /// </summary>
        private const string PROPERTY_ADDRESSING_MODE = "AddressingMode";

        /// <summary>
        /// Name of the property ExtResponseTimeoutMs.
        /// </summary>
        private const string PROPERTY_EXT_RESPONSE_TIMEOUT_MS = "ExtResponseTimeoutMs";

        /// <summary>
        /// Name of the property MaxDpidInRequest.
        /// </summary>
        private const string PROPERTY_MAX_DPID_IN_REQUEST = "MaxDpidInRequest";

        /// <summary>
        /// Name of the property MaxPidInRequest.
        /// </summary>
        private const string PROPERTY_MAX_PID_IN_REQUEST = "MaxPidInRequest";

        /// <summary>
        /// Name of the property MemoryAddressSizeInBytes.
        /// </summary>
        private const string PROPERTY_MEMORY_ADDRESS_SIZE_IN_BYTES = "MemoryAddressSizeInBytes";

        /// <summary>
        /// Name of the property Mode.
        /// </summary>
        private const string PROPERTY_MODE = "Mode";

        /// <summary>
        /// Name of the property NoMissingResponseForReInit.
        /// </summary>
        private const string PROPERTY_NO_MISSING_RESPONSE_FOR_RE_INIT = "NoMissingResponseForReInit";

        /// <summary>
        /// Name of the property PhysicalRequestCanId.
        /// </summary>
        private const string PROPERTY_PHYSICAL_REQUEST_CAN_ID = "PhysicalRequestCanId";

        /// <summary>
        /// Name of the property RequestDelayMs.
        /// </summary>
        private const string PROPERTY_REQUEST_DELAY_MS = "RequestDelayMs";

        /// <summary>
        /// Name of the property ResponseTimeoutMs.
        /// </summary>
        private const string PROPERTY_RESPONSE_TIMEOUT_MS = "ResponseTimeoutMs";

        /// <summary>
        /// Name of the property UsdtResponseCanId.
        /// </summary>
        private const string PROPERTY_USDT_RESPONSE_CAN_ID = "UsdtResponseCanId";

        /// <summary>
        /// Name of the property UudtResponseCanId.
        /// </summary>
        private const string PROPERTY_UUDT_RESPONSE_CAN_ID = "UudtResponseCanId";

        /// <summary>
        /// Name of the property Version.
        /// </summary>
        private const string PROPERTY_VERSION = "Version";

        /// <summary>
        /// Name of the property FreePidRangeMin.
        /// </summary>
        private const string PROPERTY_FREE_PID_RANGE_MIN = "FreePidRangeMin";

        /// <summary>
        /// Name of the property FreePidRangeMax.
        /// </summary>
        private const string PROPERTY_FREE_PID_RANGE_MAX = "FreePidRangeMax";

        /// <summary>
        /// Name of the property FreeDpidRangeMin.
        /// </summary>
        private const string PROPERTY_FREE_DPID_RANGE_MIN = "FreeDpidRangeMin";

        /// <summary>
        /// Name of the property FreeDpidRangeMax.
        /// </summary>
        private const string PROPERTY_FREE_DPID_RANGE_MAX = "FreeDpidRangeMax";

        #endregion // Constants

        /// <summary>
        /// Constructor.
        /// </summary>
        public GmLanProtocolStub()
        {
            // Only the transmission class list is created up front, so that AddTransmissionClass
            // can add to it without a null check. DPIDList and PIDList stay null until they are
            // assigned. Setting TransmissionClassList to null makes the next AddTransmissionClass
            // throw.
            this.TransmissionClassList = new ImportedTransmissionClassList();
        }

        #region Properties

        /// <summary>
        /// The baud rate defaults to 500000.
        /// </summary>
        private uint baudrate = 500000;
        /// <summary>
        /// Bus baud rate of the bus. Default value is 500000
        /// </summary>
        public uint Baudrate
        {
            get { return baudrate; }
            set
            {
                // Assigning 0 is silently ignored and the previous rate is kept. Because the type
                // is unsigned, 0 is the only value rejected.
                if (value > 0)
                    baudrate = value;
            }
        }

        private double samplepoint = 80;
        /// <summary>
        /// The sample point[%]. Default value is 80%
        /// </summary>
        public double SamplePoint
        {
            get { return samplepoint; }
            set
            {
                // Values of 0 or below, and NaN (NaN > 0 is false), are ignored and the old value
                // is kept. There is no upper bound, so 150 is accepted.
                if (value > 0)
                    samplepoint = value;
            }
        }

        /// <summary>
        /// The number of bit time cycles.
        /// Determines the bit timing segment in the controller. Set this
        /// property to 0 if you want the converter to calculate the BTL
        /// cycles automatically.
        /// </summary>
        public byte BtlCycles { get; set; }

        /// <summary>
        /// The synchronization jump width defaults to 1 and takes any byte.
        /// </summary>
        private byte sjw = 1;
        /// <summary>
        /// The synchronization jump width. Default value is 1.
        /// </summary>
        public byte Sjw
        {
            get { return sjw; }
            set { sjw = value; }
        }

        /// <summary>
        /// Gets / sets the addressing mode. 
        /// 
        /// 1: Advanced
        /// 2: Basic
        /// </summary>
        public UInt32 AddressingMode { get; set; }

        /// <summary>
        /// Gets / sets the extended response timeout.
        /// </summary>
        public UInt32 ExtResponseTimeoutMs { get; set; }

        /// <summary>
        /// Gets / sets the maximum number of DPIDs in one request. 
        /// </summary>
        public UInt32 MaxDpidInRequest { get; set; }

        /// <summary>
        /// Gets / sets the maximum PIDs within one request. 
        /// </summary>
        public UInt32 MaxPidInRequest { get; set; }

        /// <summary>
        /// Gets / sets the memory address size in bytes.
        /// </summary>
        public byte MemoryAddressSizeInBytes { get; set; }

        /// <summary>
        /// Gets / sets the mode. 
        /// 
        /// 1: Normal
        /// 255: User defined
        /// </summary>
        public Int32 Mode { get; set; }

        /// <summary>
        /// Gets / sets the CAN-ID. 
        /// </summary>
        public UInt32 NoMissingResponseForReInit { get; set; }

        /// <summary>
        /// Gets / sets the physical request CAN-ID. 
        /// </summary>
        public UInt32 PhysicalRequestCanId { get; set; }

        /// <summary>
        /// Gets / sets the request delay in ms.
        /// </summary>
        public UInt32 RequestDelayMs { get; set; }

        /// <summary>
        /// Gets / sets the response timeout in ms.
        /// </summary>
        public UInt32 ResponseTimeoutMs { get; set; }

        /// <summary>
        /// Gets / sets the USDT response CAN-ID.
        /// 
        /// Participant dependent, one for each participant needed
        /// </summary>
        public UInt32 UsdtResponseCanId { get; set; }

        /// <summary>
        /// Gets / sets the UUDT response CAN-ID.
        /// 
        /// Participant dependent, one for each participant needed
        ///  </summary>
        public UInt32 UudtResponseCanId { get; set; }

        /// <summary>
        /// Gets / sets the protocol version. 
        /// 
        ///  0: None
        ///  1: PIB 3.1.1
        ///  2: PIB 3.2
        ///  3: PIB 3.2 546-3.2.1.1
        /// 255: User
        /// </summary>
        public Int32 Version { get; set; }

        /// <summary>
        /// Gets / sets the PID range minimum.
        /// </summary>
        public UInt16 FreePidRangeMin { get; set; }

        /// <summary>
        /// Gets / sets the PID range maximum.
        /// </summary>
        public UInt16 FreePidRangeMax { get; set; }

        /// <summary>
        /// Gets / sets the DPID range minimum.
        /// </summary>
        public Byte FreeDpidRangeMin { get; set; }

        /// <summary>
        /// Gets / sets the DPID range maximum.
        /// </summary>
        public Byte FreeDpidRangeMax { get; set; }

        /// <summary>
        /// Gets / sets the list of defined DPIDS.
        /// </summary>
        public IDPIDList DPIDList { get; set; }

        /// <summary>
        /// Gets / sets the list of defined PIDS.
        /// </summary>
        public IPIDList PIDList { get; set; }

        /// <summary>
        /// Gets / sets the transmission class list.
        /// </summary>
        public ITransmissionClassList TransmissionClassList { get; set; }

        /// <summary>
        /// Adds a transmission class.
        /// </summary>
        /// <param name="transmissionClass"></param>
        public void AddTransmissionClass(ITransmissionClass transmissionClass)
        {
            // The parent is set before the class is added, so it already points at this protocol
            // once it is in the list. The argument must not be null.
            transmissionClass.Parent = this;
            this.TransmissionClassList.Add(transmissionClass);
        }

        #endregion // Properties


        #region IsPropertyEditable

        /// <summary>
        /// Returns whether the passed Propertyname can be edited by the user.
        /// </summary>
        /// <param name="propertyType"></param>
        /// <returns></returns>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            // The names are matched exactly and case-sensitively against the constants above.
            // Properties without a constant, such as SamplePoint, BtlCycles or Sjw, are not
            // listed.
            switch (propertyType)
            {
                case PROPERTY_BAUDRATE:
                case PROPERTY_ADDRESSING_MODE:
                case PROPERTY_EXT_RESPONSE_TIMEOUT_MS:
                case PROPERTY_MEMORY_ADDRESS_SIZE_IN_BYTES:
                case PROPERTY_MODE:
                case PROPERTY_NO_MISSING_RESPONSE_FOR_RE_INIT:
                case PROPERTY_PHYSICAL_REQUEST_CAN_ID:
                case PROPERTY_REQUEST_DELAY_MS:
                case PROPERTY_RESPONSE_TIMEOUT_MS:
                case PROPERTY_USDT_RESPONSE_CAN_ID:
                case PROPERTY_UUDT_RESPONSE_CAN_ID:
                case PROPERTY_VERSION:
                case PROPERTY_FREE_PID_RANGE_MIN:
                case PROPERTY_FREE_PID_RANGE_MAX:
                case PROPERTY_FREE_DPID_RANGE_MIN:
                case PROPERTY_FREE_DPID_RANGE_MAX:
                    return true;

                // These two request limits are the only known properties reported as not editable.
                case PROPERTY_MAX_DPID_IN_REQUEST:
                case PROPERTY_MAX_PID_IN_REQUEST:
                    return false;

                // Any other name, including names of existing properties that have no case here,
                // throws NotImplementedException.
                default:
                    throw new NotImplementedException(string.Format("Unsupported Property: {0}",
                        propertyType));
            }
        }

        #endregion // IsPropertyEditable
    }
}
