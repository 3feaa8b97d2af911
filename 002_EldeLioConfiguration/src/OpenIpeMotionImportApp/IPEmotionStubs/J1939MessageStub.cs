/*
 * Models one J1939 message that holds its J1939 signals as children of SignalListStub. Every
 * header field is read from the 29-bit CanID on each access, so setting CanID is the only way to
 * change priority, data page, PDU format or addresses.
 */
namespace OpenIpeMotionImportApp.IPEmotionStubs
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.Acquisition.Model;
    using CALVETIX.Import.Interfaces;
    using CALVETIX.Shared.Model;

    [ExcludeFromCodeCoverage]
    public class J1939MessageStub : SignalListStub, IJ1939MessageImporter, IJ1939Message, ISynchronizableImporterObject
    {
        private const string PROPERTY_CAN_ID = "CanIdentifier";
        private const string PROPERTY_COMMENT = "Comment";
        private const string PROPERTY_LENGTH = "Dlc";
        private const string PROPERTY_SAMPLING_RATE = "SamplingRate";
        private const string PROPERTY_CYCLIC = "Cyclic";
        private const string PROPERTY_ON_REQUEST_ONLY = "OnRequestOnly";

        public ushort Length { get; set; }

        public uint CanID { get; set; }

        public double SamplingRate { get; set; }

        public string Sender { get; set; }

        public bool OnRequestOnly { get; set; }

        public void AddSignal(IJ1939Signal signal)
        {
            this.AddChild(signal);
        }

        public void RemoveSignal(IJ1939Signal signal)
        {
            this.RemoveChild(signal);
        }

        public byte Priority
        {
            // Bits 26 to 28 give the priority: for CanID 0x18FEF100 the masked value 0x18000000
            // shifted right by 26 is 6.
            get { return (byte)((this.CanID & 0x1C000000) >> 26); }
        }

        public bool Reserved
        {
            get { return (this.CanID & 0x02000000) != 0; }
        }

        public bool DataPage
        {
            get { return (this.CanID & 0x01000000) != 0; }
        }

        public int ParameterGroupNumber
        {
            // Takes bits 8 to 23 only, leaving out the data-page and reserved bits; for 0x18FEF100
            // this yields 0xFEF1, or 65265.
            get { return (int)(((this.CanID & 0x00FFFF00) >> 8)); }
        }

        public byte SourceAddress
        {
            get { return (byte)(this.CanID & 0xFF); }
        }

        public byte PduFormat
        {
            get { return (byte)((this.CanID & 0x00FF0000) >> 16); }
        }

        /// <summary>
        /// A PduFormat below 240 means the next byte is a destination address, and 240 or more
        /// means it is a group extension. For 0x18FEF100 PduFormat is 0xFE, so HasGroupExtension is
        /// true and GroupExtension is 0xF1.
        /// </summary>
        public bool HasDestinationAddress
        {
            get { return this.PduFormat < 240; }
        }

        public bool HasGroupExtension
        {
            get { return this.PduFormat >= 240; }
        }

        /// <summary>
        /// Reads the same byte as GroupExtension; HasDestinationAddress decides which of the two
        /// readings applies.
        /// </summary>
        public byte DestinationAddress
        {
            get { return (byte)((this.CanID & 0x0000FF00) >> 8); }
        }

        public byte GroupExtension
        {
            get { return (byte)((this.CanID & 0x0000FF00) >> 8); }
        }

        public string Comment { get; set; }

        public double CycleTime { get; set; }

        public bool Cyclic { get; set; }

        /// <summary>
        /// Removes before adding, so the signal is never a child of both messages. A null
        /// destinationMessage throws after the removal and leaves the signal in neither message.
        /// </summary>
        public void MoveSignalToMessage(IJ1939Signal j1939Signal, IJ1939Message destinationMessage)
        {
            this.RemoveSignal(j1939Signal);
            destinationMessage.AddSignal(j1939Signal);
        }

        /// <summary>
        /// Each listed name returns true and any other name throws NotImplementedException, so the
        /// method never returns false.
        /// </summary>
        public virtual bool IsPropertyEditable(string propertyType)
        {
            if (propertyType == PROPERTY_CAN_ID ||
                propertyType == PROPERTY_COMMENT ||
                propertyType == PROPERTY_LENGTH ||
                propertyType == PROPERTY_SAMPLING_RATE ||
                propertyType == PROPERTY_CYCLIC ||
                propertyType == PROPERTY_ON_REQUEST_ONLY)
            {
                return true;
            }

            throw new NotImplementedException(string.Format("Unsupported Property: {0}", propertyType));
        }
    }
}
