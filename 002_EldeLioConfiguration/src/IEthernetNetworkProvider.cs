namespace EldeLio
{
    /// <summary>
    /// Addresses and netmasks are uint. With netmask 0xFFFFFF00 the host bits are the low 8, so
    /// host parts 0 and 255 count as invalid addresses.
    /// </summary>
    public interface IEthernetNetworkProvider : IEthernetDevice
    {
        // checks

        bool CheckDhcp();

        /// <summary>
        /// Netmask is invalid, if the upper 30 bits are not all 1 or if the lower 2 bits are not all 0.
        /// (31-bit netmasks are factually always valid)
        /// (no check is done on valid "host masks", as Datalog only supports addresses totally "within" any netmask)
        /// </summary>
        bool CheckNetmask();

        /// <summary>
        /// Address is invalid, if all non-Subnet-bits are 0 or 1, or if the Address is zero
        /// zero can only be used for the "Internal" network with "DHCP".
        /// </summary>
        bool CheckInvalidIpAddresses(uint ip);

        /// <summary>
        /// Kept separate from address validity, and takes the same uint form as the other checks.
        /// </summary>
        bool CheckInvalidSubnet(uint ip);

        /// <summary>
        /// Checks whether <paramref name="ip"/> is in range of this providing hosts network on network with index 0.
        /// </summary>
        /// <param name="ip">the checked IP-Address</param>
        /// <returns>true, if this ip is assigned</returns>
        bool CheckIpAssignedToProvider(uint ip);

        /// <summary>
        /// Checks whether IP address <paramref name="ip"/> is assigned for any network of any child member of this provider.
        /// </summary>
        /// <param name="ip">the checked IP-Address</param>
        /// <returns>true, if this ip is assigned for any network of that provider</returns>
        bool CheckIpAssignedToOtherMember(uint ip);
    }
}
