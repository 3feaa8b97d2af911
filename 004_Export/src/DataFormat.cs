using System.Xml.Serialization;

namespace CALVETIX.Export.CanDB
{
    /// <summary>
    /// Byteorder as used in CANdb
    /// </summary>
    public enum ByteOrder
    {
        /// <summary>
        /// XML holds these strings rather than the member names, so changing them stops earlier
        /// files from reading.
        /// </summary>
        [XmlEnum("Motorola")]
        MOTOROLA = 0,
        [XmlEnum("Intel")]
        INTEL = 1
    };

    /// <summary>
    /// Datatypes of DBC signals.
    /// </summary>
    public enum DataType
    {
		UInt8 = 0,
		UInt16 = 1,
		UInt32 = 2,
		UInt64 = 3,
		SInt8 = 4,
		SInt16 = 5,
		SInt32 = 6,
		SInt64 = 7,
		Float32 = 8,
		Float64 = 9
	}
}
