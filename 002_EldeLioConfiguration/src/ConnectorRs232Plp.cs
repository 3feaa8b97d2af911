/*
 * Describes an RS232 connector channel and writes it into the datalog configuration. DoExportRs232
 * picks the ConnectorRs232Plp nodes out of a node list and wraps their channel exports in one
 * rs232 element. DoExport writes each channel's settings, but only after CanExport allows it. The
 * passive bus spec id flag is kept as a node parameter and decides whether one extra export line
 * is written.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    public class ConnectorRs232Plp : TriggerConfigForConnectorBus, IBusCheckConfiguration, ITriggerConfiguration
    {
        /// <summary>
        /// Stored as the node parameter passiveBusSpecIdActivated; a node without that parameter
        /// reads as false.
        /// </summary>
        public bool PassiveBusSpecIdActivated
        {
            get { return (bool)MalNode.ReadParameterValue("passiveBusSpecIdActivated", false); }
            set { MalNode.WriteParameterValue("passiveBusSpecIdActivated", value); }
        }

        public ConnectorRs232Plp() : base(TriggerSelectionOptions.Selectable)
        {
        }

        public override void InitAfterUserCreate()
        {
            AutoAssignChannelNumberAndName();
        }

        public override void InitAfterLoad()
        {
        }

        public override void CleanupBeforeUserDelete()
        {
        }

        public override string GetBusType()
        {
            return "RS232";
        }

        public static void DoExportRs232(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            // Nodes are selected by type name, and each match's Extension is then cast to this
            // class. When nothing matches, nothing is written, so no empty rs232 element appears.
            List<IMalNode> connectorNodes = nodes.Where(x => x.TypeName == "ConnectorRs232Plp").ToList();

            if (connectorNodes.Count <= 0)
                return;

            iw.WriteOpenTag("rs232");
            foreach (IMalNode node in connectorNodes)
            {
                ConnectorRs232Plp connectorRs232 = (ConnectorRs232Plp)node.Extension;
                connectorRs232.DoExport(iw);
            }

            iw.WriteCloseTag("rs232");
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            iw.WriteOpenTag("rs232ch");

            iw.WriteParameter("num", MalNode, DatalogParameterType.Integer); // rs232,num
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String); // rs232,alias

            // The bus spec id is written only when the flag is set; otherwise the channel element
            // goes straight from alias to timeout.
            if (PassiveBusSpecIdActivated)
            {
                iw.WriteParameter("passive_tecmp_plp_busspecid", MalNode, DatalogParameterType.Uint); //rs232,passive_tecmp_plp_busspecid
            }

            iw.WriteParameter("timeout", MalNode, DatalogParameterType.Milliseconds); // rs232,timeout

            DoExportBusCheckSettings(iw);

            iw.WriteCloseTag("rs232ch");
            return string.Empty;
        }
    }
}
