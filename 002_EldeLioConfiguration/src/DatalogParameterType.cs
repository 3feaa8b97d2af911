namespace EldeLio
{
    /// <summary>
    /// Selects how DatalogConfigurationWriter.WriteParameter converts and formats a value. Members
    /// without their own case there use the plain "name=value" form.
    /// </summary>
    public enum DatalogParameterType
    {
        Integer,
        /// <summary>
        /// mainly for file indices
        /// </summary>
        IntegerHex,

        CanId,
        CanIdDec,
        CanIdHex,

        RoundToInteger,
        Double,
        MegabyteToByte,
        Minutes,
        Milliseconds,
        Microseconds,
        BaudToKbaud,
        PercentToDecimal,
        Bool,
        InvertedBool,
        YesNo,
        String,
        StringWithoutInvComma,
        Any,
        AnythingWithoutApostrophe,
        IpV4Addr,
        IpV4AddrNoNull,
        IpV4AddrNetMask,
        DataType,

        // from MEM
        Byte,
        Ushort,
        UshortHex,
        Uint,
        Ulong,
        UlongHex,
        /// <summary>
        /// read for seconds and write for nanoseconds
        /// </summary>
        Seconds
    }

}
