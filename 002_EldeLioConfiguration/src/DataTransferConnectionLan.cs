/*
 * LAN connection. Validation warns when no Ethernet connector has lan_transfer enabled. Export
 * writes a "lan" block with rate limits and checksum retry settings, followed by each file server
 * and then each time server child.
 */
using EldeLio.Configuration.Properties;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DataTransferConnectionLan : DataTransferConnection
    {
        public override string Type => "lan";

        public ConfigurationState CheckLanTransfer()
        {
            // Ok is combined with the warning result, so this check can raise at most a warning,
            // never an error.
            const ConfigurationState warningState = ConfigurationState.Ok;

            // Only direct system children with a ConnectorEth extension are checked. When there
            // are no such connectors, Any is false and the warning is raised as well.
            bool noActiveLanTransfers = !MalNode.MalSystem.ChildMalNodeList
               .Where(x => x.Extension is ConnectorEth)
               .Any(t => (bool)t.GetParameter("lan_transfer"));

            return warningState | ManageWarningStatus(
                UniqueStatusId.WarningAtLeastOneLanTranferMustBeSetActive,
                Resources.WarningAtLeastOneLanTranferMustBeSetActive,
                noActiveLanTransfers);
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckLanTransfer();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingLan);
            
            iw.WriteOpenTag("lan");

            // The stored byte is exported as the enum member name; for example, 1 becomes
            // "once_a_day".
            iw.WriteParameter("max_occurrence", ((MaxOccurrenceTypes)(byte)MalNode.GetParameter("max_occurrence")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("max_occurrence_interval", MalNode, DatalogParameterType.Minutes);
            iw.WriteParameter("max_datatransfer", ((MaxDataTransferTypes)(byte)MalNode.GetParameter("max_datatransfer")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("max_datatransfer_interval", MalNode, DatalogParameterType.Minutes);

            iw.WriteParameter("md5sum_recheckiterations", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("md5sum_recheckdelay", MalNode, DatalogParameterType.Milliseconds);
            iw.WriteParameter("md5sum_maxfailedchecks", MalNode, DatalogParameterType.Integer);

            // Only the first direct FileServerNode child is used, and each of its children is
            // exported as a FileServer. File servers are written before time servers.
            var fileserverGroup = MalNode.GetFirstChildOfType("FileServerNode", false);
            if (fileserverGroup != null)
                foreach (var childMalNode in fileserverGroup.ChildMalNodeList)
                    ((FileServer)childMalNode.Extension).DoExport(iw);

            var timeserverGroup = MalNode.GetFirstChildOfType("TimeServerNode", false);
            if (timeserverGroup != null)
                foreach (var childMalNode in timeserverGroup.ChildMalNodeList)
                    ((TimeServer)childMalNode.Extension).DoExport(iw);

            iw.WriteCloseTag("lan");

            return string.Empty;
        }
    }
}
