using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    /// <summary>
    /// Container for all targets
    /// </summary>
    public class Targets : LoggerObject
    {
        /// <summary>
        /// init function after system creation
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // if there are any PPP connections, do not create one
            if (MalNode.ChildMalNodeList.Any(x => x.TypeName == "DataTransferConnectionPpp"))
            {
                // Any existing PPP connection stops all automatic creation, even if there are more
                // PPP connectors than connections.
                return;
            }

            // create one connection per PPP connector
            foreach (IMalNode connector in MalNode.MalSystem.ChildMalNodeList.Where(x => x.TypeName == "ConnectorPpp").ToList())
            {
                // Each connection is named after its connector.
                AddComponent("DataTransferConnectionPpp", connector.Name);
            }
        }

        /// <summary>
        /// check if a connection of certain type can be added
        /// </summary>
        /// <param name="typeName">type of connection</param>
        /// <returns>true, if connection can be added</returns>
        public bool IsAddableLan(string typeName)
        {
            // Returns true when the system has at least one manual, front or OpenAbk Ethernet
            // connector.
            List<IMalNode> connectors = Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem);
            if (connectors.Count(x => x.Extension is ConnectorEthManual) > 0)
            {
                return true;
            }
            if (connectors.Count(x => x.Extension is ConnectorEthFront) > 0)
            {
                return true;
            }
            if (connectors.Count(x => x.Extension is ConnectorEthOpenAbk) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// export function
        /// </summary>
        /// <param name="iw">configuration writer</param>
        /// <returns>contents of export created</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            // Connections are written grouped by type in the order WLAN, LAN, PPP, USB, not in
            // child order. Each cast requires the extension to match the type name; otherwise an
            // InvalidCastException is thrown.
            foreach (IMalNode node in MalNode.GetChildListOfType("DataTransferConnectionWlan", false))
            {
                ((DataTransferConnectionWlan)node.Extension).DoExport(iw);
            }
            foreach (IMalNode node in MalNode.GetChildListOfType("DataTransferConnectionLan", false))
            {
                ((DataTransferConnectionLan)node.Extension).DoExport(iw);
            }
            foreach (IMalNode node in MalNode.GetChildListOfType("DataTransferConnectionPpp", false))
            {
                ((DataTransferConnectionPpp)node.Extension).DoExport(iw);
            }
            foreach (IMalNode node in MalNode.GetChildListOfType("DataTransferConnectionUsb", false))
            {
                ((DataTransferConnectionUsb)node.Extension).DoExport(iw);
            }
            // The output goes to iw; the returned string is always empty.
            return string.Empty;
        }
    }
}
