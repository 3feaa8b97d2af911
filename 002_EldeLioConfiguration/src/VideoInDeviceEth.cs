/*
 * An Ethernet-attached video input device that stores its IPv4 address as the uint parameter ip.
 * It exposes that address and its enclosing ConnectorEth through IEthernetDeviceMember, and it
 * adds the Ethernet member check to its configuration state.
 */
namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;

    public class VideoInDeviceEth : VideoInDevice, IEthernetDeviceMember
    {
        public uint Address
        {
            get
            {
                return this.IpAddress;
            }
        }

        public IEthernetNetworkProvider NetworkProvider
        {
            get
            {
                return this.Connector;
            }
        }

        /// <summary>
        /// Returns the same not-compatible message for every typeName.
        /// </summary>
        public string ValidateChangeComponent(string typeName)
        {
            return EldeLio.Configuration.Properties.Resources.ComponentNotCompatible;
        }

        protected ConnectorEth Connector
        {
            get
            {
                // Nearest ancestor node of type IMalConnectorEth; the result is null when that
                // ancestor's extension is not a ConnectorEth.
                return this.MalNode.GetAncestorOfType(typeof(IMalConnectorEth)).Extension as ConnectorEth;
            }
        }

        public uint IpAddress
        {
            get
            {
                // An unset address reads as 0.
                return (uint) this.MalNode.ReadParameterValue("ip", 0u);
            }
            set
            {
                this.MalNode.SetParameter("ip", value);
            }
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckEthernetDeviceMember(null);
        }
    }
}
