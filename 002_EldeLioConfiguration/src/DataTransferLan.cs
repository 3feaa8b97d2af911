/*
 * Checks and exports the LAN data-transfer target. CheckConfiguration raises a warning through
 * ManageWarningStatus when no Ethernet connector on the system node has lan_transfer set. DoExport
 * writes a "lan" block of transfer limits and checksum settings, then places the file server and
 * time server blocks inside it by calling each child's own DoExport before the closing tag.
 */
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Handle LAN Data Transfer configuration inside the Device application.
    /// </summary>
    public class Lan : DataTransferConnection
    {
        public override string Type => "lan";

        public ConfigurationState CheckLanTransfer()
        {
            // Note: This flag is defined as PhysicalConnector
            var warningflag = false;
            // Counts the system node's children whose extension is a ConnectorEth and whose
            // lan_transfer parameter is true; the cast to bool throws if that parameter holds
            // another type.
            var count = ((IMalNode)MalNode.MalSystem).ChildMalNodeList
                .Where(x => x.Extension is ConnectorEth)
                .Count(t => (bool)t.GetParameter(@"lan_transfer"));
            warningflag = count == 0;
            return ManageWarningStatus(LoggerObject.UniqueStatusId.WarningAtLeastOneLanTranferMustBeSetActive,
                Resources.WarningAtLeastOneLanTranferMustBeSetActive, warningflag);
        }

        public override ConfigurationState CheckConfiguration()
        {
            // Combines the Ok state with the warning result, so the returned flags carry the
            // warning when it is raised.
            return ConfigurationState.Ok | CheckLanTransfer();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) 
                return string.Empty;

            IMalNode currentNode = MalNode;

            currentNode.SetCurrentOperation(Resources.CurrentOperationExportingLan);

            iw.WriteOpenTag(@"lan");
            // The stored byte is cast to the enum and written by name; a byte with no matching
            // member is written as its number.
            iw.WriteParameter(@"max_occurrence", 
                ((MaxOccurrenceTypes)(byte)currentNode.GetParameter(@"max_occurrence")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(@"max_occurrence_interval", currentNode, DatalogParameterType.Minutes);
            iw.WriteParameter(@"max_datatransfer", 
                ((MaxDataTransferTypes)(byte)currentNode.GetParameter(@"max_datatransfer")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(@"max_datatransfer_interval", currentNode, DatalogParameterType.Minutes);
            iw.WriteParameter(@"md5sum_recheckiterations", currentNode, DatalogParameterType.Integer);
            iw.WriteParameter(@"md5sum_recheckdelay", currentNode, DatalogParameterType.Milliseconds);
            iw.WriteParameter(@"md5sum_maxfailedchecks", currentNode, DatalogParameterType.Integer);

            // Export file server
            foreach (IMalNode ch in currentNode.GetChildListOfType(@"FileServer", true))
                ((FileServer)ch.Extension).DoExport(iw);

            // Export time server
            foreach (IMalNode ch in currentNode.GetChildListOfType(@"TimeServer", true))
                ((TimeServer)ch.Extension).DoExport(iw);

            iw.WriteCloseTag(@"lan");
            // Every path returns an empty string.
            return string.Empty;
        }
    }
}
