using System.Diagnostics.CodeAnalysis;

using EldeLio.Configuration;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    [ExcludeFromCodeCoverage]
    public class EcuMessageJ1939 : LoggerObject
    {
        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }

        public uint CanID 
        { 
            get 
            {
                return ((IMalMessageJ1939)MalNode).CanID; 
            } 
        }

        public ushort Length 
        {             
            get 
            { 
                return ((IMalMessageJ1939)MalNode).Length; 
            } 
        }

        public string Sender 
        {             
            get 
            { 
                return ((IMalMessageJ1939)MalNode).Sender; 
            }  
        }

        // upper bits of CanID are used for priority, reserved bit and data page
        public byte Priority 
        {
            get
            {
                // Bits 26 to 28 (mask 0x1C000000), giving a value from 0 to 7. Example: CanID
                // 0x18FEF100 yields 6.
                return (byte)((ulong)(CanID & 469762048) >> 26);
            }
        }

        public bool Reserved
        {
            get
            {
                // Bit 25 (mask 0x02000000).
                return (CanID & 33554432) != 0;
            }
        }

        public bool DataPage
        {
            get
            {
                // Bit 24 (mask 0x01000000).
                return (CanID & 16777216) != 0;
            }
        }

        // bit 8 - 25 are used for the PGN 
        public int ParameterGroupNumber 
        {
            // The masks are 0x03FF0000 and 0x03FFFF00. Example: 0x18FEF100 has PDU format 0xFE, so
            // its PGN is 0xFEF1 (65265). 0x18EA00F9 has PDU format 0xEA, so its low byte is
            // dropped and its PGN is 0xEA00 (59904).
            get
            {
                // if PDU format is below 240 the last eight bits (destination address) are not part of the PGN
                return (int)(((long)CanID & (HasDestinationAddress ? 67043328 : 67108608)) >> 8);
            }
        }

        // first byte is the source address 
        public byte SourceAddress
        {
            get
            {
                return (byte)(CanID & 0xff);
            }
        }

        // third byte is the PDU format
        public byte PduFormat
        {
            get
            {
                return (byte)((ulong)(CanID & 16711680) >> 16);
            }
        }

        // second byte is the PDU specific
        // the PDU format decides wether the PDU specific is the destination address (http://translate.google.com/translate?sl=auto&tl=en&u=http://www.copperspice.com/docs/qcan_info_j1939.html)
        public bool HasDestinationAddress
        {
            get
            {
                // For any CanID exactly one of this and HasGroupExtension is true.
                return PduFormat < 240;
            }
        }
        
        public bool HasGroupExtension
        {
            get
            {
                return PduFormat >= 240;
            }
        }

        public byte DestinationAddress
        {
            get
            {
                // Reads the same byte as GroupExtension; PduFormat decides which of the two
                // meanings applies.
                return (byte)((ulong)(CanID & 65280) >> 8);
            }
        }

        public byte GroupExtension
        {
            get
            {
                return (byte)((ulong)(CanID & 65280) >> 8);
            }
        }
    }
}
