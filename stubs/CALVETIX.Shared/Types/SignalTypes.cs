// Stand-in for the host's CALVETIX.Shared.Types signal enums: the value names the plug-in uses.
namespace CALVETIX.Shared.Types
{
    public enum MultiplexerType
    {
        None = 0,
        MT_None = None,
        SignalBased,
        StandaloneMultiplexer,
        On_Off
    }

    public enum StringLengthInfoType
    {
        None = 0,
        NONE = None,
        MINMAX,
        PL
    }

    public enum StringTerminationType
    {
        None = 0,
        NONE = None,
        NUL,
        CR,
        EOM
    }

    public enum StringEncodingType
    {
        None = 0,
        Ascii
    }

    public enum BitOperationMode
    {
        DEACTIVATED = 0,
        LEFT_SHIFT,
        RIGHT_SHIFT
    }

    public enum ImportedSignalType
    {
    }

    public enum DataDirection
    {
        AsRead = 0
    }

    public enum DataCategory
    {
        DC_UDS_Byte = 0
    }

    public enum CompuVTabType
    {
        CONTINUE = 0
    }
}
