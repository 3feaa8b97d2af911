/*
 * Writes the transfer "settings" block. It writes the header-packet and state-info flags, and
 * writes their dependent entries only when the flag is on. Then it writes the transfer journal
 * mode name and a nested timeouts block.
 */
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class DataTransferSettings : LoggerObject
    {
        /// <summary>
        /// Stored as a byte: 0 is disabled, 1 is between and 2 is continuous. The member name is
        /// what gets exported.
        /// </summary>
        private enum SendtransferjournalTypes
        {
            disabled,
            between,
            continuous
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingDataTransferSettings);

            iw.WriteOpenTag("settings");

            iw.WriteParameter("sendheaderpackets", MalNode, DatalogParameterType.Bool);

            // keepheaderpackets is written only when sendheaderpackets is true.
            if ((bool)MalNode.GetParameter("sendheaderpackets"))
                iw.WriteParameter("keepheaderpackets", MalNode, DatalogParameterType.Bool);

            iw.WriteParameter("sendstateinfo", MalNode, DatalogParameterType.Bool);

            // The state info children are exported only when sendstateinfo is true.
            if ((bool)MalNode.GetParameter("sendstateinfo"))
                foreach (var childMalNode in MalNode.GetChildListOfType("DataTransferSettingsStateInfo", false))
                    ((DataTransferSettingsStateInfo)childMalNode.Extension).DoExport(iw);

            // ReSharper disable once StringLiteralTypo
            iw.WriteParameter("sendtransferjournal",
                ((SendtransferjournalTypes)(byte)MalNode.GetParameter("sendtransferjournal")).ToString(),
                DatalogParameterType.StringWithoutInvComma);

            iw.WriteOpenTag("timeouts");
            // The md5sum timeout is written with RoundToInteger, inside its own timeouts block.
            iw.WriteParameter("md5sum", MalNode, DatalogParameterType.RoundToInteger);
            iw.WriteCloseTag("timeouts");

            iw.WriteCloseTag("settings");

            return string.Empty;
        }
    }
}
