namespace EldeLio
{
    /// <summary>
    /// Dhcp is nullable, so it can be unset as well as true or false; addresses and netmasks are
    /// uint.
    /// </summary>
    public interface IEthernetDevice
    {
        /// <summary>
        /// via Dhcp?
        /// </summary>
        bool? Dhcp { get; }

        /// <summary>
        /// redundant network port?
        /// </summary>
        uint Network { get; }
        uint[] NetworkList { get; }
        /// <summary>
        /// ethernet stack IP-Address
        /// </summary>
        uint Address { get; }
        /// <summary>
        /// ethernet stack netmask
        /// </summary>
        uint Netmask { get; }
    }
}
