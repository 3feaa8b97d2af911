/*
 * Holds the common XCP protocol settings as protected fields behind pass-through properties,
 * together with the protocol's DAQ lists and calibration pages; the CAN and FlexRay stubs derive
 * from it. Adding or removing a child also sets or clears that child's Parent, so membership and
 * ownership stay in step. The transport-layer name, version and the StoreDaqSupported flag are
 * passed on to the transportLayer object, which derived constructors assign; the public
 * TransportLayer setter refuses any assignment. IsPropertyEditable sorts every known property name
 * into editable or not and throws for unknown names.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Import.Interfaces;
using CALVETIX.Shared;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
	[ExcludeFromCodeCoverage]
	public class XcpProtocolStub : SignalListStub, IXcpProtocol, IXcpProtocolTransLayer, ISynchronizableImporterObject
	{
		protected bool useSeedAndKey = false;

		/// <summary>
		/// Backing store for DaqListList. AddDaqList and RemoveDaqList keep each list's Parent
		/// matching its membership, and the CAN stub drains this collection when transferring
		/// children.
		/// </summary>
		protected readonly IGenericParamObjectCollection<IXcpDaqList> xcpDaqList = new GenericParamObjectCollection<IXcpDaqList>();
		/// <summary>
		/// Backing store for CalibrationPages. It is maintained with the same Parent rules as the
		/// DAQ lists.
		/// </summary>
		protected readonly IParamObjectList calibrationPages = new ParamObjectListStub();

		protected string seedAndKeyFilename = String.Empty;

		protected uint baudrate = 500000;

		protected ByteOrder byteOrder = ByteOrder.LITTLE_ENDIAN;
		protected byte addressGranularity;

		protected byte addrExtensionType;
		protected uint cmdTimeout = 0;
		protected byte daqConfigType;
		protected byte granularityOdtEntrySizeDaq;
		protected byte identificationFieldType;
		protected byte maxCto;
		protected ushort maxDto;
		protected byte minDaq;
		protected ushort maxDaq;
		protected ushort maxEventChannel;
		protected byte maxOdtEntrySizeDaq;
		protected byte optimizationType;
		/// <summary>
		/// Starts as an empty array rather than null, so readers get a zero-length list before
		/// anything is set.
		/// </summary>
		protected byte[] optionalCmdList = new byte[0];
		protected byte overloadIndicationType;
		protected bool pidOffSupported;
		protected bool prescalerSupported;
		protected bool useEpk;
        protected bool resumeOn;
        protected bool resumeOnSupported;
		/// <summary>
		/// Assigned by derived constructors through this protected field. TransportLayerVersion,
		/// TransportLayerName and StoreDaqSupported forward to it, and the public setter cannot
		/// replace it.
		/// </summary>
		protected IXcpProtocolTransLayer transportLayer;
		protected ushort version;
		protected ushort waitTimeAfterError;

		protected bool initSlave;
		protected byte[] slaveInitData = new byte[0];
		protected uint slaveInitDataAddress;
		protected byte slaveInitDataAdrExtension;

		protected bool useNoValueTimeout;
		protected byte timeStampSize;

		protected int timeStampTicks = 0;

		protected bool timeStampFixed;

		/// <summary>
		/// Default resolution, matching the value the FlexRay layer stub sets again in its own
		/// constructor.
		/// </summary>
		protected DaqTimestampUnit timeStampResolution = DaqTimestampUnit.UNIT_100US;

		protected bool storeDaqSupported;



		/// <summary>
		/// Names checked by IsPropertyEditable. The C# string switch compares them ordinally, so
		/// the case must match exactly; "maxcto" is not "MaxCto".
		/// </summary>
		private const string PROPERTY_ADDRESS_GRANULARITY = "AddressGranularity";
		private const string PROPERTY_ADDRESS_EXTENSION_TYPE = "AddrExtensionType";
		private const string PROPERTY_BYTE_ORDER = "ByteOrder";
		private const string PROPERTY_COMMAND_TIMEOUT = "CommandTimeout";
		private const string PROPERTY_DAQ_CONFIG_TYPE = "DaqConfigType";
		private const string PROPERTY_GRANULARITY_ODT_ENTRY_SIZE_DAQ = "GranularityOdtEntrySizeDaq";
		private const string PROPERTY_IDENTIFICATION_FIELD_TYPE = "IdentificationFieldType";
		private const string PROPERTY_INIT_SLAVE = "InitSlave";
		private const string PROPERTY_MAX_CTO = "MaxCto";
		private const string PROPERTY_MAX_DAQ = "MaxDaq";
		private const string PROPERTY_MAX_DTO = "MaxDto";
		private const string PROPERTY_MAX_EVENT_CHANNEL = "MaxEventChannel";
		private const string PROPERTY_MAX_ODT_ENTRY_SIZE = "MaxOdtEntrySizeDaq";
		private const string PROPERTY_MIN_DAQ = "MinDaq";
		private const string PROPERTY_OPTIMIZATION_TYPE = "OptimizationType";
		private const string PROPERTY_OPTIONAL_COMMAND_LIST = "OptionalCommandList";
		private const string PROPERTY_OVERLOAD_INDICATION_TYPE = "OverloadIndicationType";
		private const string PROPERTY_PID_OFF_SUPPORTED = "PidOffSupported";
		private const string PROPERTY_PRESCALER_SUPPORTED = "PrescalerSupported";
        private const string PROPERTY_STORE_DAQ_SUPPORTED = "StoreDaqSupported";
        private const string PROPERTY_RESUME_ON = "ResumeOn";
        private const string PROPERTY_RESUME_ON_SUPPORTED = "ResumeOnSupported";
		private const string PROPERTY_SEED_AND_KEY_FILENAME = "SeedAndKey";
		private const string PROPERTY_SLAVE_INIT_DATA = "SlaveInitData";
		private const string PROPERTY_SLAVE_INIT_DATA_ADDRESS = "SlaveInitDataAddress";
		private const string PROPERTY_SLAVE_INIT_DATA_ADDRESS_EXT = "SlaveInitDataAddressExtension";
		private const string PROPERTY_TIME_STAMP_FIXED = "TimeStampFixed";
		private const string PROPERTY_TIME_STAMP_RESOLUTION = "TimeStampResolution";
		private const string PROPERTY_TIME_STAMP_SIZE = "TimeStampSize";
		private const string PROPERTY_TIME_STAMP_TICKS = "TimeStampTicks";
		private const string PROPERTY_USE_EPK = "UseEpk";
		private const string PROPERTY_USE_NO_VALUE_TIMEOUT = "UseNoValueTimeout";
		private const string PROPERTY_USE_SEED_AND_KEY = "UseSeedAndKey";
		private const string PROPERTY_VERSION = "Version";
		private const string PROPERTY_WAIT_TIME_AFTER_ERROR = "WaitTimeAfterError";
		/// <summary>
		/// Protected, unlike the other names, so derived classes can refer to it.
		/// </summary>
		protected const string PROPERTY_TRANSPORT_LAYER_VERSION = "TransportLayerVersion";
		/// <summary>
		/// The only name that the switch reports as not editable.
		/// </summary>
		private const string PROPERTY_MAX_BUS_LOAD = "MaxBusLoad";

		public XcpProtocolStub()
		{
		}


		#region IXcpProtocol Members

		public bool UseSeedAndKey
		{
			get { return useSeedAndKey; }
			set { useSeedAndKey = value; }
		}

		public string SeedAndKeyFilename
		{
			get { return seedAndKeyFilename; }
			set { seedAndKeyFilename = value; }
		}

		public uint Baudrate
		{
			get { return baudrate; }
			set { baudrate = value; }
		}

		public void AddDaqList(IXcpDaqList daqList)
		{
			// Parent is set after the add, so a list in the collection reports this protocol as
			// its owner.
			xcpDaqList.Add(daqList);
			daqList.Parent = this;
		}

		public IGenericParamObjectCollection<IXcpDaqList> DaqListList
		{
			get { return xcpDaqList; }
		}

		public void RemoveDaqList(IXcpDaqList daqList)
		{
			// Parent is cleared after removal, so a detached list points at no protocol until
			// someone adds it elsewhere.
			xcpDaqList.Remove(daqList);
			daqList.Parent = null;
		}


		public byte AddressGranularity
		{
			get { return addressGranularity; }
			set { addressGranularity = value; }
		}

		public byte AddrExtensionType
		{
			get { return addrExtensionType; }
			set { addrExtensionType = value; }
		}

		public ByteOrder ByteOrder
		{
			get { return byteOrder; }
			set { byteOrder = value; }
		}

		public uint CmdTimeout
		{
			get { return cmdTimeout; }
			set { cmdTimeout = value; }
		}

		public byte DaqConfigType
		{
			get { return daqConfigType; }
			set { daqConfigType = value; }
		}

		public byte GranularityOdtEntrySizeDaq
		{
			get { return granularityOdtEntrySizeDaq; }
			set { granularityOdtEntrySizeDaq = value; }
		}

		public byte IdentificationFieldType
		{
			get { return identificationFieldType; }
			set { identificationFieldType = value; }
		}

		public byte MaxCto
		{
			get { return maxCto; }
			set { maxCto = value; }
		}

        /// <summary>
        /// Auto-property with no backing field. It starts null, unlike OptionalCmdList, and has no
        /// entry among the editable property names.
        /// </summary>
        public byte[] OptionalLevel1CmdList { get; set; }

		public ushort MaxDto
		{
			get { return maxDto; }
			set { maxDto = value; }
		}

		public byte MinDaq
		{
			get { return minDaq; }
			set { minDaq = value; }
		}

		public ushort MaxDaq
		{
			get { return maxDaq; }
			set { maxDaq = value; }
		}

		public UInt16 MaxEventChannel
		{
			get { return maxEventChannel; }
			set { maxEventChannel = value; }
		}

		public byte MaxOdtEntrySizeDaq
		{
			get { return maxOdtEntrySizeDaq; }
			set { maxOdtEntrySizeDaq = value; }
		}

		public byte OptimizationType
		{
			get { return optimizationType; }
			set { optimizationType = value; }
		}

		public byte[] OptionalCmdList
		{
			get { return optionalCmdList; }
			set { optionalCmdList = value; }
		}

		public byte OverloadIndicationType
		{
			get { return overloadIndicationType; }
			set { overloadIndicationType = value; }
		}

		public bool PidOffSupported
		{
			get { return pidOffSupported; }
			set { pidOffSupported = value; }
		}

		public bool PrescalerSupported
		{
			get { return prescalerSupported; }
			set { prescalerSupported = value; }
		}

		public bool UseEpk
		{
			get { return useEpk; }
			set { useEpk = value; }
		}

        public bool ResumeOn
        {
            get { return resumeOn; }
            set { resumeOn = value; }
        }

        public bool ResumeOnSupported
        {
            get { return resumeOnSupported; }
            set { resumeOnSupported = value; }
        }

		public IXcpProtocolTransLayer TransportLayer
		{
			get
			{
				return transportLayer;
			}
			set
			{
				// Any assignment throws ApplicationException. The layer is fixed through the
				// protected field instead, as the CAN and FlexRay constructors do.
				throw new ApplicationException("TransportLayer");
			}
		}

		public ushort Version
		{
			get { return version; }
			set { version = value; }
		}

		public ushort WaitTimeAfterError
		{
			get { return waitTimeAfterError; }
			set { waitTimeAfterError = value; }
		}

		public bool InitSlave
		{
			get { return initSlave; }
			set { initSlave = value; }
		}

		public byte[] SlaveInitData
		{
			get { return slaveInitData; }
			set { slaveInitData = value; }
		}

		public uint SlaveInitDataAddress
		{
			get { return slaveInitDataAddress; }
			set { slaveInitDataAddress = value; }
		}

		public byte SlaveInitDataAdrExtension
		{
			get { return slaveInitDataAdrExtension; }
			set { slaveInitDataAdrExtension = value; }
		}

		public bool UseNoValueTimeout
		{
			get { return useNoValueTimeout; }
			set { useNoValueTimeout = value; }
		}

		public byte TimeStampSize
		{
			get { return timeStampSize; }
			set { timeStampSize = value; }
		}

		public DaqTimestampUnit TimeStampResolution
		{
			get { return timeStampResolution; }
			set { timeStampResolution = value; }
		}

		public int TimeStampTicks
		{
			get { return timeStampTicks; }
			set { timeStampTicks = value; }
		}

		public bool TimeStampFixed
		{
			get { return timeStampFixed; }
			set { timeStampFixed = value; }
		}

		public bool StoreDaqSupported
		{
			get { return storeDaqSupported; }
			set
			{
				storeDaqSupported = value;
				// Mirrors the flag onto the layer when one exists, so the protocol and its layer
				// report the same value. The cast requires the layer object to also implement
				// IXcpProtocol. With no layer, only this object's field changes.
				if (transportLayer != null)
				{
					((CALVETIX.Acquisition.Model.IXcpProtocol)transportLayer).StoreDaqSupported = value;
				}
			}
		}

		#endregion



		#region IXcpProtocol Members

		public IParamObjectList CalibrationPages
		{
			get
			{
				return calibrationPages;
			}
		}

		public void AddCalibrationPage(IXcpCalibrationPage page)
		{
			calibrationPages.Add(page);
			// Ownership follows the same rule as AddDaqList: the page's Parent becomes this
			// protocol once it is in the list.
			page.Parent = this;
		}

		public void RemoveCalibrationPage(IXcpCalibrationPage page)
		{
			calibrationPages.Remove(page);
			// Clears Parent after removal, as RemoveDaqList does.
			page.Parent = null;
		}

		#endregion

		#region IXcpProtocolTransLayer Members

		public virtual ushort TransportLayerVersion
		{
			get
			{
				// Delegates to the layer, so this requires a non-null transportLayer. The FlexRay
				// layer stub, whose own layer is null, overrides this with an auto-property to end
				// the chain.
				return transportLayer.TransportLayerVersion;
			}
			set
			{
				transportLayer.TransportLayerVersion = value;
			}
		}

		public virtual string TransportLayerName
		{
			get
			{
				// Same delegation as TransportLayerVersion, with the same need for a layer or an
				// override.
				return transportLayer.TransportLayerName;
			}
			set
			{
				transportLayer.TransportLayerName = value;
			}
		}
		#endregion

		public virtual bool IsPropertyEditable(string propertyType)
		{
			// Example: "MaxCto" returns true, "MaxBusLoad" returns false, and "Foo" throws
			// NotImplementedException with the message "Unsupported Property: Foo".
			switch (propertyType)
			{
				case PROPERTY_ADDRESS_GRANULARITY:
				case PROPERTY_ADDRESS_EXTENSION_TYPE:
				case PROPERTY_BYTE_ORDER:
				case PROPERTY_COMMAND_TIMEOUT:
				case PROPERTY_DAQ_CONFIG_TYPE:
				case PROPERTY_GRANULARITY_ODT_ENTRY_SIZE_DAQ:
				case PROPERTY_IDENTIFICATION_FIELD_TYPE:
				case PROPERTY_INIT_SLAVE:
				case PROPERTY_MAX_CTO:
				case PROPERTY_MAX_DAQ:
				case PROPERTY_MAX_DTO:
				case PROPERTY_MAX_EVENT_CHANNEL:
				case PROPERTY_MAX_ODT_ENTRY_SIZE:
				case PROPERTY_MIN_DAQ:
				case PROPERTY_OPTIMIZATION_TYPE:
				case PROPERTY_OPTIONAL_COMMAND_LIST:
				case PROPERTY_OVERLOAD_INDICATION_TYPE:
				case PROPERTY_PID_OFF_SUPPORTED:
				case PROPERTY_PRESCALER_SUPPORTED:
                case PROPERTY_STORE_DAQ_SUPPORTED:
                case PROPERTY_RESUME_ON:
                case PROPERTY_RESUME_ON_SUPPORTED:
				case PROPERTY_SEED_AND_KEY_FILENAME:
				case PROPERTY_SLAVE_INIT_DATA:
				case PROPERTY_SLAVE_INIT_DATA_ADDRESS:
				case PROPERTY_SLAVE_INIT_DATA_ADDRESS_EXT:
				case PROPERTY_TIME_STAMP_FIXED:
				case PROPERTY_TIME_STAMP_RESOLUTION:
				case PROPERTY_TIME_STAMP_SIZE:
				case PROPERTY_TIME_STAMP_TICKS:
				case PROPERTY_USE_EPK:
				case PROPERTY_USE_NO_VALUE_TIMEOUT:
				case PROPERTY_USE_SEED_AND_KEY:
				case PROPERTY_VERSION:
				case PROPERTY_WAIT_TIME_AFTER_ERROR:
				case PROPERTY_TRANSPORT_LAYER_VERSION:
					return true;

				case PROPERTY_MAX_BUS_LOAD:
					return false;

				default:
					// Unknown names throw instead of returning false. Subclasses with extra
					// properties must therefore answer for their own names before calling this
					// method, as the CAN and FlexRay overrides do.
					throw new NotImplementedException(String.Format("Unsupported Property: {0}", propertyType));
			}
		}
	}
}
