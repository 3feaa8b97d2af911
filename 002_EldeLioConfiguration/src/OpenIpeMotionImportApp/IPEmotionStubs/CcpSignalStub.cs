/*
 * CCP signal that adds memory address, address extension, transmission rate, bit handling and
 * array dimension settings on top of the inherited array signal.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Types;

namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    [ExcludeFromCodeCoverage]
    public class CcpSignalStub : ArraySignalStub, ICcpSignal
    {
        /// <summary>
        /// These backing fields start at the enum default and false until set through
        /// BitOperationMode and SignExtend.
        /// </summary>
        private BitOperationMode _bitOperationMode;
        private bool _signExtend;
        private const string PROPERTY_ADDRESS = "Address";
        private const string PROPERTY_ADDRESS_EXTENSION = "AddressExt";
        private const string PROPERTY_TRANSMISSION_RATE = "TransmissionRate";

        /// <summary>
        /// The signal type is fixed at construction and stored in the inherited SignalType
        /// property.
        /// </summary>
        public CcpSignalStub(ImportedSignalType signalType)
        {
            this.SignalType = signalType;
        }

        public uint Address { get; set; }

        public int AddressExt { get; set; }

        public double TransmissionRate { get; set; }

        public BitOperationMode BitOperationMode 
        { 
            get { return _bitOperationMode; }
            set { _bitOperationMode = value; }
        }

        public uint ShiftCount { get; set; }

        public bool SignExtend
        {
            get { return _signExtend; }
            set { _signExtend = value; }
        }

        public IndexMode ArrayLayoutMode { get; set; }

        public int ArrayDimensionSizeX { get; set; }

        public int ArrayDimensionSizeY { get; set; }

        public int ArrayDimensionSizeZ { get; set; }

        public override bool IsPropertyEditable(string propertyType)
        {
            // Address, address extension and transmission rate are editable. All other names are
            // decided by ArraySignalStub.
            if (propertyType == PROPERTY_ADDRESS ||
                propertyType == PROPERTY_ADDRESS_EXTENSION ||
                propertyType == PROPERTY_TRANSMISSION_RATE)
            {
                return true;
            }

            return base.IsPropertyEditable(propertyType);
        }
    }
}
