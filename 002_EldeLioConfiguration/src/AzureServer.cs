/*
 * Represents an Azure blob storage target whose container URL and SAS token are kept as parameters
 * on its MalNode. CheckConfiguration combines warnings for empty Azure values with the directory
 * and name checks inherited from FileServerBase. DoExport writes an azure_blob block through the
 * DatalogConfigurationWriter, but writes nothing when CanExport refuses.
 */
using System;
using System.Windows.Forms;
using EldeLio.Configuration;
using EldeLio.Configuration.Properties;
using CALVETIX;
using CALVETIX.Acquisition.Interface;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    public class AzureServer : FileServerBase
    {
        public string ContainerUrl
        {
            // The value is read back with ToString, so callers always get text rather than the
            // stored parameter object.
            get { return MalNode.GetParameter("container_url").ToString(); }
            set { MalNode.SetParameter("container_url", value); }
        }

        public string SasToken
        {
            get { return MalNode.GetParameter("sas_token").ToString(); }
            set { MalNode.SetParameter("sas_token", value); }
        }

        /// <summary>
        /// Each empty value raises its own warning through ManageWarningStatus, and the results are
        /// OR-ed together, so both checks run even when the first one fails.
        /// </summary>
        public ConfigurationState CheckAzureParameters()
        {
            var state = ConfigurationState.Ok;

            bool errorContainerUrlEmpty = string.IsNullOrEmpty(ContainerUrl);
            state |= ManageWarningStatus(UniqueStatusId.WarningContainerUrlEmpty, Resources.WarningContainerUrlEmpty, errorContainerUrlEmpty);

            bool errorSasTokenEmpty = string.IsNullOrEmpty(SasToken);
            state |= ManageWarningStatus(UniqueStatusId.WarningSasTokenEmpty, Resources.WarningSasTokenEmpty, errorSasTokenEmpty);

            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // ConfigurationState is combined as flags starting from Ok, so the result carries
            // every warning or error raised by either check.
            return ConfigurationState.Ok | CheckAzureParameters() | CheckDirectoryPaths();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Without export permission no tags are opened, so the writer never receives a
            // half-written azure_blob block.
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingAzureServer);

            iw.WriteOpenTag("azure_blob");

            iw.WriteParameter("datadir", DataDir, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("cfgdir", CfgDir, DatalogParameterType.StringWithoutInvComma);
            // cfgarchive_subdir and remember_connection pass the node itself rather than a value,
            // using the writer overload that takes a MalNode.
            iw.WriteParameter("cfgarchive_subdir", MalNode, DatalogParameterType.StringWithoutInvComma);
            // Runs for i = 1 to 4, writing config_dir1 through config_dir4, each under the same
            // key "config_dir".
            for (int i = 1; i < 5; i++)
            {
                iw.WriteParameter("config_dir", MalNode.GetParameter($"config_dir{i}"), DatalogParameterType.StringWithoutInvComma);
            }
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("remember_connection", MalNode, DatalogParameterType.Bool);
            iw.WriteParameter("container_url", ContainerUrl, DatalogParameterType.String);
            iw.WriteParameter("sas_token", SasToken, DatalogParameterType.String);

            iw.WriteCloseTag("azure_blob");

            // The result is always empty; the export output goes only to the writer.
            return string.Empty;
        }
    }
}
