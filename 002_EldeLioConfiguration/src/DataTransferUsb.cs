/*
 * Exports the USB data-transfer target as a "usb" block, writing nothing when CanExport is false.
 * The data and configuration directories are read from the node and passed through
 * DatasetProjectSettings.ReplaceParameterPlaceholders before being written. The other limits and
 * checksum settings come straight from the node's parameters, with the two limit types written by
 * enum name.
 */
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    /// <summary>
    /// Handle USB Data Transfer configuration inside the Device application.
    /// </summary>
    public class Usb : DataTransferConnection
    {
        public override string Type => "usb";

        /// <summary>
        /// Evaluated again on every access, so it always reflects the node's current datadir value
        /// after placeholder replacement.
        /// </summary>
        private string DataDir
        {
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter(@"datadir").ToString()); }
        }

        private string CfgDir
        {
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter(@"cfgdir").ToString()); }
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) 
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingUsb);

            iw.WriteOpenTag(@"usb");
            iw.WriteParameter(@"datadir", DataDir, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(@"cfgdir", CfgDir, DatalogParameterType.StringWithoutInvComma);
            // Written as stored, without the placeholder replacement used for datadir and cfgdir.
            iw.WriteParameter(@"cfgarchive_subdir", MalNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(@"max_occurrence", 
                ((MaxOccurrenceTypes)(byte)MalNode.GetParameter(@"max_occurrence")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(@"max_occurrence_interval", MalNode, DatalogParameterType.Minutes);
            iw.WriteParameter(@"max_datatransfer", 
                ((MaxDataTransferTypes)(byte)MalNode.GetParameter(@"max_datatransfer")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter(@"max_datatransfer_interval", MalNode, DatalogParameterType.Minutes);
            iw.WriteParameter(@"md5sum_recheckiterations", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter(@"md5sum_recheckdelay", MalNode, DatalogParameterType.Milliseconds);
            iw.WriteParameter(@"md5sum_maxfailedchecks", MalNode, DatalogParameterType.Integer);

            iw.WriteCloseTag(@"usb");

            // Always returns an empty string.
            return string.Empty;
        }
    }
}
