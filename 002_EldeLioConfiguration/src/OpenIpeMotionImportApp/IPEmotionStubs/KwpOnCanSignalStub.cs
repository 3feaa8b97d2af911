/*
 * Describes a KWP-on-CAN signal read from an address, with bit-operation, shift and sign-extension
 * settings and up to three array dimensions, on top of ArraySignalStub. Every value is stored as
 * given with no checks. IsPropertyEditable marks the address fields and sampling rate editable
 * before deferring to the base class.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;
    using CALVETIX.Shared.Types;

    [ExcludeFromCodeCoverage]
    public class KwpOnCanSignalStub : ArraySignalStub, IKwpOnCanSignal, IMultidimensionalArraySignal
    {
        private const string PROPERTY_ADDRESS = "Address";
        private const string PROPERTY_ADDRESS_EXT = "AddressExt";
        private const string PROPERTY_SAMPLING_RATE = "SamplingRate";

        private uint address;
        private int addressExt;
        private CALVETIX.Shared.Types.BitOperationMode _bitOperationMode;
        private bool _signExtend;

        public KwpOnCanSignalStub()
        {
        }

        public uint Address
        {
            get
            {
                return this.address;
            }
            set
            {
                this.address = value;
            }
        }

        public int AddressExt
        {
            get
            {
                return this.addressExt;
            }
            set
            {
                this.addressExt = value;
            }
        }

        public CALVETIX.Shared.Types.BitOperationMode BitOperationMode
        {
            get
            {
                return this._bitOperationMode;
            }
            set
            {
                this._bitOperationMode = value;
            }
        }

        /// <summary>
        /// ShiftCount and the three ArrayDimensionSize values start at 0 and accept any value,
        /// including negative sizes for the int dimensions.
        /// </summary>
        public uint ShiftCount { get; set; }

        public bool SignExtend
        {
            get
            {
                return this._signExtend;
            }
            set
            {
                this._signExtend = value;
            }
        }

        public CALVETIX.Acquisition.Model.IndexMode ArrayLayoutMode { get; set; }

        public int ArrayDimensionSizeX { get; set; }

        public int ArrayDimensionSizeY { get; set; }

        public int ArrayDimensionSizeZ { get; set; }

        /// <summary>
        /// Address, AddressExt and SamplingRate report true; every other name, including
        /// BitOperationMode or the array sizes, gets the answer of ArraySignalStub.
        /// </summary>
        public override bool IsPropertyEditable(string propertyType)
        {
            if (propertyType == PROPERTY_ADDRESS ||
                propertyType == PROPERTY_ADDRESS_EXT ||
                propertyType == PROPERTY_SAMPLING_RATE)
            {
                return true;
            }

            return base.IsPropertyEditable(propertyType);
        }
    }
}
