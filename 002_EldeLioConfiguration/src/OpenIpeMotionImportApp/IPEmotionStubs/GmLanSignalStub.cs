/*
 * Holds the address, slot and request settings of one GMLAN signal on top of the array-signal
 * behaviour of ArraySignalStub. It also tells an editor which of these settings may change:
 * IsPropertyEditable decides by property-name string and hands every name it does not list to the
 * base class.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;

    [ExcludeFromCodeCoverage]
    public class GmLanSignalStub : ArraySignalStub, IGmLanExSignal, IGmLanSignal
    {
        private const string PROPERTY_ADDRESS = "Address";
        private const string PROPERTY_ADDRESS_EXT = "AddressExt";
        private const string PROPERTY_SIZE = "Size";
        private const string PROPERTY_IS_EMPTY_SLOT = "IsEmptySlot";
        private const string PROPERTY_JOB_MODE = "JobMode";
        private const string PROPERTY_DPID = "DPID";
        private const string PROPERTY_DPID_START_BYTE = "DPIDStartByte";
        private const string PROPERTY_PID = "PID";

        public GmLanSignalStub()
        { 
        }

        public uint Address { get; set; }

        public int AddressExt { get; set; }

        public byte Size { get; private set; }

        public bool IsEmptySlot { get; private set; }

        public byte JobMode { get; set; }

        public byte DPID { get; set; }

        public byte DPIDStartByte { get; set; }

        public ushort PID { get; set; }

        /// <summary>
        /// Address, AddressExt, JobMode, DPID, DPIDStartByte and PID report true, and Size and
        /// IsEmptySlot report false. Matching is exact and case-sensitive, so "address" falls
        /// through to the base answer.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            switch (propertyType)
            {
                case PROPERTY_ADDRESS:
                case PROPERTY_ADDRESS_EXT:
                    return true;

                case PROPERTY_SIZE:
                case PROPERTY_IS_EMPTY_SLOT:
                    return false;

                case PROPERTY_JOB_MODE:
                case PROPERTY_DPID:
                case PROPERTY_DPID_START_BYTE:
                case PROPERTY_PID:
                    return true;
            }

            return base.IsPropertyEditable(propertyType);
        }
    }
}
