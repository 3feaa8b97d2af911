/*
 * A member of an Ethernet network that exposes its MAL node, its network provider and its IP
 * address as uint.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;


namespace EldeLio
{
    public interface IEthernetDeviceMember
    {
        IMalNode MalNode { get; }
        IEthernetNetworkProvider NetworkProvider { get; }
        /// <summary>
        /// ethernet stack IP-Address
        /// </summary>
        uint Address { get; }
    }
}
