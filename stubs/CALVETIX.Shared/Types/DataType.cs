// Stand-in for the host's CALVETIX.Shared.Types.DataType and its extension methods: the names and calls the plug-in uses.
namespace CALVETIX.Shared.Types
{
    // Names of one data type from different revisions share its value.
    public enum DataType
    {
        Undefined = 0,
        DT_Undefined = Undefined,
        Boolean,
        UInt8,
        UnsignedInt8 = UInt8,
        Int8,
        SInt8 = Int8,
        UInt16,
        UnsignedInt16 = UInt16,
        Int16,
        SInt16 = Int16,
        UInt32,
        Int32,
        SInt32 = Int32,
        UInt64,
        Int64,
        SInt64 = Int64,
        Single,
        Float = Single,
        FloatingPoint32 = Single,
        Double,
        String,
        AsciiString = String,
        UnicodeString,
        ByteArray,
        ParameterFixPointSigned,
        ParameterFixPointUnsigned,
        SCounter,
        UCounter
    }

    public static class DataTypeExtension
    {
        /// <summary>Size of a value of the type in bytes (0 for strings, byte arrays and undefined).</summary>
        public static int GetDataSize(this DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Boolean:
                case DataType.UInt8:
                case DataType.Int8:
                    return 1;
                case DataType.UInt16:
                case DataType.Int16:
                    return 2;
                case DataType.UInt32:
                case DataType.Int32:
                case DataType.Single:
                case DataType.ParameterFixPointSigned:
                case DataType.ParameterFixPointUnsigned:
                case DataType.SCounter:
                case DataType.UCounter:
                    return 4;
                case DataType.UInt64:
                case DataType.Int64:
                case DataType.Double:
                    return 8;
                default:
                    return 0;
            }
        }

        public static bool IsFloat(this DataType dataType)
        {
            return dataType == DataType.Single || dataType == DataType.Double;
        }

        public static bool IsNumberSigned(this DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Int8:
                case DataType.Int16:
                case DataType.Int32:
                case DataType.Int64:
                case DataType.Single:
                case DataType.Double:
                case DataType.ParameterFixPointSigned:
                case DataType.SCounter:
                    return true;
                default:
                    return false;
            }
        }
    }
}
