/*
 * Presents an ECU transport-layer PDU node as an Ethernet device member. Its address is the IPv4
 * address of the MAL node, and its network provider is the ConnectorEth extension of the nearest
 * Ethernet connector ancestor. Validation is the Ethernet member check.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
	/// <summary>
	/// Implementation for EcuTransportLayerPduIp
	/// </summary>
	public class EcuTransportLayerPduIp : LoggerObject, IEthernetDeviceMember
	{
		public uint Address
		{
			get
			{
				return ((IMalTransportLayerPduIp)MalNode).Ip4Address;
			}
		}

		public IEthernetNetworkProvider NetworkProvider
		{
			get
			{
				IMalNode connectorNode = MalNode.GetAncestorOfType(typeof(IMalConnectorEth));

				return connectorNode.Extension as ConnectorEth;
			}
		}

		#region Error Handling

		public override ConfigurationState CheckConfiguration()
		{
			return ConfigurationState.Ok | CheckEthernetDeviceMember();
		}
		#endregion
	}
}
