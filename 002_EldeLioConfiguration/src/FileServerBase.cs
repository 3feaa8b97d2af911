/*
 * Provides the base for file server targets, used by FileServer and AzureServer nodes. Data and
 * config directories are stored raw as node parameters and read back with parameter placeholders
 * replaced. Custom links of type FileServer are added, removed, renamed and activated along with
 * the node's own lifecycle. Names are checked for uniqueness among sibling file and Azure servers,
 * both when typed in and during configuration checks, and expanded directory paths must not
 * contain spaces.
 */
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX;
using CALVETIX.Acquisition.Interface;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    public class FileServerBase : Server
    {
        public string DataDir
        {
            // The setter stores raw text while the getter expands placeholders, so the value read
            // can differ from the value written.
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter("datadir").ToString()); }
            set { MalNode.SetParameter("datadir", value); }
        }

        public string CfgDir
        {
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter("cfgdir").ToString()); }
            set { MalNode.SetParameter("cfgdir", value); }
        }

        public override void InitAfterUserCreate()
        {
            ModifyName(NodeSearchMode.FileServers);
            base.InitAfterUserCreate();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.FileServer);
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.FileServer);
        }

        public override void CleanupBeforeUserDelete()
        {
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.FileServer);
            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// The check runs on the expanded value, so a placeholder that expands to text with a space
        /// is rejected even if the raw input has none.
        /// </summary>
        public string ValidationParameterDirectoryPath(string newValue)
        {
            return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, newValue).Contains(" ")
                ? Resources.ErrorDirectoryPathMustNotContainSpaces
                : string.Empty;
        }

        public override string ValidationPropertyName(string newName)
        {
            // Ancestors are tried in the order LAN, PPP, WLAN, and the first type found is used as
            // the scope for the name check.
            IMalNode transferObject = MalNode.GetAncestorOfType("DataTransferConnectionLan");

            if (transferObject == null)
            {
                transferObject = MalNode.GetAncestorOfType("DataTransferConnectionPpp");
            }

            if (transferObject == null)
            {
                transferObject = MalNode.GetAncestorOfType("DataTransferConnectionWlan");
            }

            if (transferObject != null)
            {
                // This node is left out of both lists, so keeping the current name is not reported
                // as a clash. Names are compared with ==, which is case-sensitive.
                var fileServer = transferObject.GetChildListOfType("FileServer", true).Where(x => x != MalNode)
                    .ToList();
                fileServer.AddRange(transferObject.GetChildListOfType("AzureServer", true).Where(x => x != MalNode)
                    .ToList());

                if (fileServer.Any(x => x.Name == newName))
                {
                    return Resources.ErrorNotAllowedEqualNames;
                }
            }

            // Without a connection ancestor, only the base name validation applies.
            return base.ValidationPropertyName(newName);
        }

        public void NotificationPropertyName(string newName)
        {
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.FileServer);
        }

        public override void ChangeNotificationActive(bool newValue)
        {
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.FileServer, newValue);
        }

        /// <summary>
        /// A space in either expanded directory raises an error status, while a duplicate name
        /// raises only a warning. The duplicate search uses the nearest Targets ancestor, not the
        /// connection used by ValidationPropertyName. Without such an ancestor serverList stays
        /// null and no duplicate is reported.
        /// </summary>
        protected ConfigurationState CheckDirectoryPaths()
        {
            var state = ConfigurationState.Ok;

            bool errorDatadir = !string.IsNullOrEmpty(ValidationParameterDirectoryPath(DataDir));
            state |= ManageErrorStatus(UniqueStatusId.ErrorDatadirPathMustNotContainSpaces, Resources.ErrorDatadirPathMustNotContainSpaces, errorDatadir);

            bool errorCfgdir = !string.IsNullOrEmpty(ValidationParameterDirectoryPath(CfgDir));
            state |= ManageErrorStatus(UniqueStatusId.ErrorCfgdirPathMustNotContainSpaces, Resources.ErrorCfgdirPathMustNotContainSpaces, errorCfgdir);

            var parentTargetsNode = MalNode.GetAncestorOfType("Targets");
            List<IMalNode> serverList = null;
            if (parentTargetsNode != null)
            {
                serverList = parentTargetsNode.GetChildListOfType("FileServer", true);
                serverList.AddRange(parentTargetsNode.GetChildListOfType("AzureServer", true));
            }

            bool errorNameAlreadyExists = serverList != null && serverList.Any(x => x != MalNode && x.Name == MalNode.Name);
            state |= ManageWarningStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, errorNameAlreadyExists);

            return state;
        }
    }
}
