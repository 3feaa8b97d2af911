// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the enum values the plug-in uses.
using CALVETIX.Shared.Types;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>Operation mode of an analog/digital hardware input.</summary>
    public enum SensorMode
    {
        MAL_SENSOR_DIRECT,
        MAL_SENSOR_OPERATION_MODE_COUNTER,
        MAL_SENSOR_OPERATION_MODE_COUNTER_UP_DOWN,
        MAL_SENSOR_OPERATION_MODE_DIGITAL,
        MAL_SENSOR_OPERATION_MODE_PWM,
        MAL_SENSOR_THERMOCOUPLE_TYPE_K
    }

    /// <summary>Kind of a CCP/XCP DAQ list.</summary>
    public enum DaqListType
    {
        Polling,
        DISPLAY_ONLY,
        DTO,
        Xcp_Master
    }

    /// <summary>Name of an older API revision for DaqListType values (IMalDaqList.DaqType == DaqType.Polling).</summary>
    public static class DaqType
    {
        public const DaqListType Polling = DaqListType.Polling;
    }

    /// <summary>Name of an older API revision for DaqListType values of XCP DAQ lists.</summary>
    public static class MalDaqListTypeXcp
    {
        public const DaqListType DTO = DaqListType.DTO;
    }

    /// <summary>Address extension handling of a CCP protocol.</summary>
    public enum AddressExtensionType
    {
        FIXED_DAQ,
        FIXED_ODT
    }

    /// <summary>Name of an older API revision for IMalChannel.DataType values.</summary>
    public static class DmMalChannelDataType
    {
        public const DataType String = DataType.AsciiString;
        public const DataType ByteArray = DataType.ByteArray;
    }

    /// <summary>How a parameter value is post-processed after it was set (imported by the plug-in under an alias only).</summary>
    public enum ParameterPostProcessingType
    {
    }
}
