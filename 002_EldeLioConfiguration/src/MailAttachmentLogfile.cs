/*
 * Configures a logfile attached to a mail, either of type run or of type dataset naming a dataset.
 * Two static helpers walk every mail's "MailAttachmentLogfiles" children and keep dataset_name in
 * line when a dataset is renamed or deleted. CheckConfiguration warns about a dataset-type logfile
 * without a dataset name. DoExport writes a "logfile" element with the type, the dataset name for
 * dataset type only, and max_size converted from megabytes to bytes.
 */
using System;
using System.Linq;
using EldeLio;
using EldeLio.Configuration;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;

namespace EldeLio
{
    public class MailAttachmentLogfile : LoggerObject
    {
        /// <summary>
        /// Stored as a byte in the "type" parameter: 0 is run and 1 is dataset.
        /// </summary>
        public enum LogfileType { run, dataset }

        public override void InitAfterUserCreate()
        {
            ModifyName(NodeSearchMode.Local);
            base.InitAfterUserCreate();
        }

        public static void DatasetNameChanged(IMalSystem malSystem, string previousName, string newName)
        {
            // Path walked: top-level Mails nodes, then each mail, then its
            // "MailAttachmentLogfiles" children, then their MailAttachmentLogfile nodes. ToList
            // finishes the query before any parameter is written.
            foreach (var logfile in ((IMalNode)malSystem).ChildMalNodeList.Where(x => x.Extension is Mails).SelectMany(mails => mails.ChildMalNodeList).SelectMany(mail => mail.ChildMalNodeList).Where(x => x.TypeName == "MailAttachmentLogfiles").SelectMany(logfiles => logfiles.ChildMalNodeList).Where(x => x.Extension is MailAttachmentLogfile).ToList())
            {
                // Only logfiles pointing at exactly the old name are renamed; all others keep
                // their value.
                if (logfile.GetParameter("dataset_name").ToString() != previousName) continue;
                logfile.SetParameter("dataset_name", newName);
            }
        }


        public static void DatasetDeleted(IMalSystem malSystem, string datasetName)
        {
            if (malSystem == null) return;
            foreach (var logfile in ((IMalNode)malSystem).ChildMalNodeList.Where(x => x.Extension is Mails).SelectMany(mails => mails.ChildMalNodeList).SelectMany(mail => mail.ChildMalNodeList).Where(x => x.TypeName == "MailAttachmentLogfiles").SelectMany(logfiles => logfiles.ChildMalNodeList).Where(x => x.Extension is MailAttachmentLogfile).ToList())
            {
                if (logfile.GetParameter("dataset_name").ToString() != datasetName) continue;
                // Clearing the name makes CheckConfiguration raise WarningNoLinkedDataset for
                // logfiles of type dataset.
                logfile.SetParameter("dataset_name", string.Empty);
            }
        }

        [ExcludeFromCodeCoverage]
        public IMalNode ShowDatasetSelection(IMalNode[] nodes)
        {
            // Candidates are the children of Datasets nodes whose extension is Dataset or
            // DatasetRingbuffer.
            var possibleDatasets = ((IMalNode)MalNode.MalSystem).ChildMalNodeList.Where(x => x.Extension is Datasets).SelectMany(datasets => datasets.ChildMalNodeList).Where(x => x.Extension is Dataset || x.Extension is DatasetRingbuffer).ToList();

            // Passes "dataset_name" as the parameter the selection dialog works on for the given
            // nodes.
            return ShowSelectionDialog(nodes, "dataset_name", possibleDatasets, Resources.DialogTitle_Dataset);
        }

        public override ConfigurationState CheckConfiguration()
        {
            var state = ConfigurationState.Ok;

            // The warning applies only to dataset type with a null or empty name. A run logfile
            // never needs a dataset.
            bool datasetNameMissing = (LogfileType)(byte)MalNode.GetParameter("type") == LogfileType.dataset && string.IsNullOrEmpty(MalNode.GetParameter("dataset_name").ToString());

            // Called with false when the condition no longer holds, so the same status id is
            // handled on every check.
            state |= ManageWarningStatus(UniqueStatusId.WarningNoLinkedDataset, Resources.WarningNoLinkedDataset, datasetNameMissing);

            return state;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport() )
                return String.Empty;

            iw.WriteOpenTag("logfile");

            var value = (LogfileType)((byte)MalNode.GetParameter("type"));

            iw.WriteParameter("type", value.ToString(), DatalogParameterType.StringWithoutInvComma);
            // dataset_name is exported only for dataset type, even if a run logfile still holds a
            // name.
            if(value == LogfileType.dataset)
                iw.WriteParameter("dataset_name", MalNode, DatalogParameterType.String);
            iw.WriteParameter("max_size", MalNode, DatalogParameterType.MegabyteToByte);

            iw.WriteCloseTag("logfile");

            return String.Empty;
        }
    }
}
