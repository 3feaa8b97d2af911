/*
 * USB connection. The DataDir and CfgDir getters expand placeholders through
 * DatasetProjectSettings, while the setters store the raw text. Validation expands a path and
 * rejects it if it contains a space, and CheckConfiguration reports a separate error for each of
 * the two directories. Export writes a "usb" block with the expanded paths, archive and config
 * directories, rate limits and checksum settings.
 */
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class DataTransferConnectionUsb : DataTransferConnection
    {
        public override string Type => "usb";

        /// <summary>
        /// Reading returns the expanded path and writing stores raw text, so a value read back can
        /// differ from the value written.
        /// </summary>
        public string DataDir
        {
            get
            {
                return DatasetProjectSettings.
                    ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter("datadir").ToString());
            }
            set
            {
                MalNode.SetParameter("datadir", value);
            }
        }

        public string CfgDir
        {
            get
            {
                return DatasetProjectSettings.
                ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter("cfgdir").ToString());
            }
            set
            {
                MalNode.SetParameter("cfgdir", value);
            }
        }

        /// <summary>
        /// The expanded value is checked, so a placeholder that expands to text with a space fails
        /// even if the raw text has none. An empty string means valid.
        /// </summary>
        public string ValidationParameterDirectoryPath(string newValue)
        {
            if (DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, newValue).Contains(" "))
                return Resources.ErrorDirectoryPathMustNotContainSpaces;

            return string.Empty;
        }

        /// <summary>
        /// Both directory checks always run, and their results are OR'ed together so either error
        /// marks the state.
        /// </summary>
        private ConfigurationState CheckDirectoryPaths()
        {
            var ret = ConfigurationState.Ok;

            // check data dir
            bool invalidDataPath = !string.IsNullOrEmpty(ValidationParameterDirectoryPath(DataDir));

            ret |= ManageErrorStatus(
                UniqueStatusId.ErrorDatadirPathMustNotContainSpaces,
                Resources.ErrorDatadirPathMustNotContainSpaces,
                invalidDataPath);

            // check cfg dir
            bool invalidCfgPath = !string.IsNullOrEmpty(ValidationParameterDirectoryPath(CfgDir));

            ret |= ManageErrorStatus(
                UniqueStatusId.ErrorCfgdirPathMustNotContainSpaces,
                Resources.ErrorCfgdirPathMustNotContainSpaces,
                invalidCfgPath);

            return ret;
        }

        /// <summary>
        /// Unlike the other connection types, this one also includes the base class check.
        /// </summary>
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok
                 | base.CheckConfiguration()
                 | CheckDirectoryPaths();
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingUsb);

            iw.WriteOpenTag("usb");

            // The expanded paths are exported, not the raw parameter text.
            iw.WriteParameter("datadir", DataDir, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("cfgdir", CfgDir, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("cfgarchive_subdir", MalNode, DatalogParameterType.StringWithoutInvComma);

            // lcv runs from 1 to 4. This writes four entries, all with the key "config_dir",
            // taking their values from config_dir1 through config_dir4 in order.
            for (var lcv = 1; lcv < 5; lcv++)
                iw.WriteParameter($"config_dir", MalNode.GetParameter($"config_dir{lcv}"), DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("max_occurrence", ((MaxOccurrenceTypes)(byte)MalNode.GetParameter("max_occurrence")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("max_occurrence_interval", MalNode, DatalogParameterType.Minutes);
            iw.WriteParameter("max_datatransfer", ((MaxDataTransferTypes)(byte)MalNode.GetParameter("max_datatransfer")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("max_datatransfer_interval", MalNode, DatalogParameterType.Minutes);

            iw.WriteParameter("md5sum_recheckiterations", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("md5sum_recheckdelay", MalNode, DatalogParameterType.Milliseconds);
            iw.WriteParameter("md5sum_maxfailedchecks", MalNode, DatalogParameterType.Integer);

            iw.WriteCloseTag("usb");

            return string.Empty;
        }
    }
}
