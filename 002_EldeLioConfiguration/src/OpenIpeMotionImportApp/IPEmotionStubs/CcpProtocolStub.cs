/*
 * Holds CCP protocol settings in memory together with two owned collections, one of DAQ lists and
 * one of calibration pages. Adding an item to either collection also sets the item's Parent to
 * this protocol, and removing it clears Parent to null, so list contents and each item's
 * back-reference change together. The remaining members are plain settings such as baud rate, CRO
 * and DTO identifiers and seed-and-key options. IsPropertyEditable states which of them may be
 * edited.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class CcpProtocolStub : SignalListStub, ICcpProtocol, ISeedNKeyedProtocol
    {
        private const string PROPERTY_BAUDRATE = "BaudRate";
        private const string PROPERTY_BYTE_ORDER = "ByteOrder";
        private const string PROPERTY_BYTES_ONLY = "BytesOnly";
        private const string PROPERTY_CRO = "CRO";
        private const string PROPERTY_DTO = "DTO";
        private const string PROPERTY_OPTIONAL_CMD_LIST = "OptionalCommandList";
        private const string PROPERTY_SEED_AND_KEY_FILENAME = "SeedAndKey";
        private const string PROPERTY_STATION_ID = "StationID";
        private const string PROPERTY_VERSION = "Version";
        private const string PROPERTY_ADDRESS_EXTENSION_TYPE = "AddrExtensionType";
        private const string PROPERTY_MAX_BUS_LOAD = "MaxBusLoad";
        /// <summary>
        /// Starts as an empty array rather than null. The OptionalCmdList setter stores whatever
        /// reference it is given, including null, without copying.
        /// </summary>
        private byte[] optionalCmdList = new byte[0];
        /// <summary>
        /// This field is readonly, so DaqLists always returns this same collection. Callers change
        /// it only through AddDaqList and RemoveDaqList.
        /// </summary>
        private readonly IParamObjectList ccpDaqList = new ParamObjectListStub();
        private readonly IParamObjectList calibrationPages = new ParamObjectListStub();

        public CcpProtocolStub()
        {
        }

        #region ICCPProtocol Members

        public bool UseSeedAndKey { get; set; }

        public string SeedAndKeyFilename { get; set; }

        public uint Baudrate { get; set; }

        public double SamplePoint { get; set; }

        public void AddDaqList(ICcpDaqList daqList)
        {
            ((IList) this.ccpDaqList).Add(daqList);
            // Parent is set after the list insert, so the DAQ list points back at the protocol
            // that now contains it.
            daqList.Parent = this;
        }

        public ByteOrder ByteOrder { get; set; }

        public bool BytesOnly { get; set; }

        public uint CRO { get; set; }

        public IParamObjectList DaqLists => this.ccpDaqList;

        public uint DTO { get; set; }

        public byte[] OptionalCmdList
        {
            get { return this.optionalCmdList; }
            set { this.optionalCmdList = value; }
        }

        public void RemoveDaqList(ICcpDaqList daqList)
        {
            ((IList) this.ccpDaqList).Remove(daqList);
            // Clearing Parent after the removal leaves the DAQ list without an owner, ready to be
            // added elsewhere.
            daqList.Parent = null;
        }

        public bool ResumeOn { get; set; }

        public bool UseEpk { get; set; }

        public uint StationID { get; set; }

        public bool UseOptionalCmds { get; set; }

        public ushort Version { get; set; }

        public byte AddrExtensionType { get; set; }

        public byte BtlCycles { get; set; }

        public byte Sjw { get; set; }

        #endregion

        #region ICanProtocol Members

        public double MaxBusLoad { get; set; }

        #endregion

        #region ICcpProtocol Members

        public IParamObjectList CalibrationPages => this.calibrationPages;

        public void AddCalibrationPage(ICcpCalibrationPage page)
        {
            ((IList) this.calibrationPages).Add(page);
            page.Parent = this;
        }

        public void RemoveCalibrationPage(ICcpCalibrationPage page)
        {
            ((IList) this.calibrationPages).Remove(page);
            page.Parent = null;
        }

        public virtual bool IsPropertyEditable(string propertyType)
        {
            // Ten names are editable and MaxBusLoad is fixed as read-only. The seed-and-key
            // constant is "SeedAndKey", not the property name SeedAndKeyFilename. Any unknown name
            // throws NotImplementedException.
            switch (propertyType)
            {
                case PROPERTY_BAUDRATE:
                case PROPERTY_BYTE_ORDER:
                case PROPERTY_BYTES_ONLY:
                case PROPERTY_CRO:
                case PROPERTY_DTO:
                case PROPERTY_OPTIONAL_CMD_LIST:
                case PROPERTY_SEED_AND_KEY_FILENAME:
                case PROPERTY_STATION_ID:
                case PROPERTY_VERSION:
                case PROPERTY_ADDRESS_EXTENSION_TYPE:
                    return true;
                case PROPERTY_MAX_BUS_LOAD:
                    return false;
                default:
                    throw new NotImplementedException($"Unsupported Property: {propertyType}");
            }
        }

        #endregion
    }
}
