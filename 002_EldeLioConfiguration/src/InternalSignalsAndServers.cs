/*
 * Defines the extensions for the internal signal groups, the Ups settings and the file and time
 * server nodes of the configuration. InternalSignals creates its standard child groups on user
 * creation and forces itself active on load. Ups maps its parameters to typed properties and
 * writes them into an ups section on export, with disabled settings written as neutral values.
 * Server keeps a priority for each server among its siblings, and it checks and exports the host
 * held in the ip parameter. FileServer and TimeServer wrap that export in their own section.
 * FileServer also keeps its name unique, maintains custom links and checks its directories.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.GpgWrapper;
using CALVETIX.Visual.Dialogs;
using CALVETIX.Visual.Dialogs.ControlElements;
using PPP = CALVETIX.IPEmotion.Acquisition.MalApi.ParameterPostProcessingType;

// ReSharper disable CheckNamespace

namespace EldeLio
// ReSharper restore CheckNamespace
{
    public class InternalSignals : LoggerObject, IPatchAfterLoad
    {
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            // The system-level option defaults to true when the system node has no such parameter,
            // so new groups normally get their run state, system info and time children.
            if (HiddenOption_AutoCreateStatisticNodes)
            {
                MalNode.AddComponent("InternalRunState");
                MalNode.AddComponent("InternalSysInfo");
                MalNode.AddComponent("InternalTime");
            }
        }
        public bool PatchingDone { get; private set; }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // Every loaded group is forced active, whatever was stored, and the load patch is then
            // marked as done.
            MalNode.Active = true;

            PatchingDone = true;
        }
    }

    /// <summary>
    /// These group classes add nothing of their own; ISupportSubConfig makes
    /// CreateSubConfigSupported true for them.
    /// </summary>
    public class InternalSysInfo : InternalSignalGroup, ISupportSubConfig
    {
    }

    public class InternalTime : InternalSignalGroup, ISupportSubConfig
    {
    }

    public class InternalRunState : InternalSignalGroup, ISupportSubConfig
    {
    }

    /// <summary>
    /// Settings of the Ups node: three switches decide whether each value is exported as stored or
    /// replaced by a neutral value.
    /// </summary>
    public class Ups : InternalSignalGroup
    {
        public bool EnableChargeThreshold
        {
            get => (bool)MalNode.ReadParameterValue("enableChargeThreshold", false);
            set => MalNode.SetParameter("enableChargeThreshold", value);
        }

        public bool EnableTimeThreshold
        {
            get => (bool)MalNode.ReadParameterValue("enableTimeThreshold", false);
            set => MalNode.SetParameter("enableTimeThreshold", value);
        }

        public bool EnableIgnoreDuration
        {
            get => (bool)MalNode.ReadParameterValue("enableIgnoreDuration", false);
            set => MalNode.SetParameter("enableIgnoreDuration", value);
        }

        public int ChargeThreshold
        {
            // The stored charge threshold is a double. The getter rounds it with Math.Round's
            // default to-even rule, so 79.5 reads as 80 and 80.5 also reads as 80.
            get => Convert.ToInt32(Math.Round((double)MalNode.ReadParameterValue("charge_threshold", 0.0)));
            set => MalNode.SetParameter("charge_threshold", value);
        }

        public double TimeThreshold
        {
            get => (double)MalNode.ReadParameterValue("time_threshold", 0.0);
            set => MalNode.SetParameter("time_threshold", value);
        }

        public double IgnoreDuration
        {
            // Defaults to -1.0 when the parameter is absent, the same value export writes when the
            // ignore duration is disabled.
            get => (double)MalNode.ReadParameterValue("shutdown_condition_disable_time", -1.0);
            set => MalNode.SetParameter("shutdown_condition_disable_time", value);
        }

        /// <summary>
        /// Writes nothing for an inactive node or one under an inactive ancestor. Otherwise all
        /// three values go out, and a disabled switch writes 0 for either threshold and -1 for the
        /// disable time, as integers. E.g. with only the time threshold enabled at 30.0, the
        /// section holds charge_threshold 0, time_threshold 30.0 in seconds and
        /// shutdown_condition_disable_time -1. The return value is empty either way.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            iw.WriteOpenTag("ups");
            if (EnableChargeThreshold)
                iw.WriteParameter("charge_threshold", ChargeThreshold, DatalogParameterType.Integer);
            else
                iw.WriteParameter("charge_threshold", 0, DatalogParameterType.Integer);
            
            if (EnableTimeThreshold)
                iw.WriteParameter("time_threshold", TimeThreshold, DatalogParameterType.Seconds);
            else
                iw.WriteParameter("time_threshold", 0, DatalogParameterType.Integer);
            
            if (EnableIgnoreDuration)
                iw.WriteParameter("shutdown_condition_disable_time", IgnoreDuration, DatalogParameterType.Seconds);
            else
                iw.WriteParameter("shutdown_condition_disable_time", -1, DatalogParameterType.Integer);
            
            iw.WriteCloseTag("ups");

            return string.Empty;
        }

        /// <summary>
        /// Exports the first node in the list whose type name is Ups, if there is one; its
        /// extension must be an Ups, or the cast throws.
        /// </summary>
        public static void DoExportSettings(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            var ups = nodes.Find(x => x.TypeName == nameof(Ups));
            if (ups == null) return;
            ((Ups)ups.Extension).DoExport(iw);
        }
    }

    public class UpsStatus : InternalSignalGroup, ISupportSubConfig
    {
    }

    public class GpsModule : InternalSignalGroup, ISupportSubConfig
    {
    }
 
    public class InternalPppStatus : InternalSignalGroup, ISupportSubConfig
    {
    }

    public class LoggerObjectWithDeleteProtection : LoggerObject
    {
        /// <summary>
        /// InitAfterUserCreate refresh the allow-deletion state
        /// </summary>
        public override void InitAfterUserCreate()
        {
            DeletionAllowed = false;
            // Both the create and the load hook subscribe, so whichever path brings the node into
            // the tree, MalNode_MalNodeDeletion cancels deletion requests while DeletionAllowed
            // stays false.
            MalNode.MalNodeDeletion += MalNode_MalNodeDeletion;
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// InitAfterLoad refresh the allow-deletion state
        /// </summary>
        public override void InitAfterLoad()
        {
            DeletionAllowed = false;
            MalNode.MalNodeDeletion += MalNode_MalNodeDeletion;
            base.InitAfterLoad();
        }

        public override void CleanupBeforeUserDelete()
        {
            // Unsubscribing before the base cleanup leaves no handler behind on a node that is
            // being deleted.
            MalNode.MalNodeDeletion -= MalNode_MalNodeDeletion;
            base.CleanupBeforeUserDelete();
        }
    }

    /// <summary>
    /// Carries one selectable node into the pool selection dialog. ShowSelectionDialog fills Name
    /// and Content with the node name and Description with its type name, and reads MalNode back
    /// from the chosen entry.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class PoolObject : IPoolObject
    {
        #region Implementation of IPoolObject

        public string Content { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public IMalNode MalNode { get; set; }

        #endregion
    }

    /// <summary>
    /// Base for server nodes whose host is the ip parameter; sibling servers carry a priority
    /// parameter that create and delete keep consistent.
    /// </summary>
    public class Server : LoggerObject
    {
        public override void InitAfterUserCreate()
        {
            // A node not yet in its parent's child list gets the priority after the current
            // children; e.g. with three servers already present it gets 4.
            if (MalNode.ParentMalNode.ChildMalNodeList.All(x => x != MalNode))
            {
                // node is added by Create() method which adds the child but doesn't increase its own priority
                MalNode.WriteParameterValue("priority", MalNode.ParentMalNode.ChildMalNodeList.Count + 1);
            }
        }

        public override void CleanupBeforeUserDelete()
        {
            // after the direct call of RemoveComponent from MalNodeList, GPNs other than prio must be adapted
            MalNode.ParentMalNode.MoveComponent(MalNode, MalNode.ParentMalNode.ChildMalNodeList.Count - 1);
            Helper.SetPriorityForChildren(MalNode.ParentMalNode);
        }

        public string IpAddr => MalNode.ReadParameterValue("ip", string.Empty).ToString();

        /// <summary>
        /// Counts siblings, this node included, whose ip text matches exactly and case-sensitively;
        /// more than one match sets the uniqueness warning, otherwise the warning is cleared. An
        /// empty host is not compared, and the warning status is then left as it was.
        /// </summary>
        public ConfigurationState CheckHostnameUnique()
        {
            var result = ConfigurationState.Ok;
            var siblings = MalNode.ParentMalNode.ChildMalNodeList;
            var hostname = MalNode.GetParameter("ip").ToString();

            if(!string.IsNullOrEmpty(hostname))
            {
                var bIsError = siblings.Count(x => x.GetParameter("ip").ToString().Equals(hostname)) > 1;

                result |= ManageWarningStatus(UniqueStatusId.WarningHostnameNotUnique, Resources.WarningHostnameNotUnique, bIsError);
            }
            
            return result;
        }

        /// <summary>
        /// Uri.CheckHostName returns Unknown for an empty string and for text that is neither a DNS
        /// name nor an IP address, such as a name containing a space, so an empty host also gets
        /// this warning.
        /// </summary>
        public ConfigurationState CheckHostnameFormat()
        {
            var result = ConfigurationState.Ok;
            var hostname = MalNode.GetParameter("ip").ToString();

            var bIsError = Uri.CheckHostName(hostname) == UriHostNameType.Unknown;
            result |= ManageWarningStatus(UniqueStatusId.WarningInvalidHostname, Resources.ValidationHostnameFormatFailure, bIsError);

            return result;
        }

        /// <summary>
        /// Ok is the neutral value of the bitwise or, so a warning from either check shows in the
        /// combined result.
        /// </summary>
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckHostnameFormat() | CheckHostnameUnique();
        }

        /// <summary>
        /// Writes only the ip parameter taken from the node; the subclasses call this between their
        /// own open and close tags.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            iw.WriteParameter("ip", MalNode, DatalogParameterType.StringWithoutInvComma);
            return string.Empty;
        }
    }

    public class FileServer : Server
    {
        public override void InitAfterUserCreate()
        {
            // all names of file server nodes used in config-parameters shall be unique over all file server nodes of requestor and device 
            ModifyName(NodeSearchMode.FileServers);

            // The base hook then sets the priority; links are added last, once the name has been
            // made unique.
            base.InitAfterUserCreate();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.FileServer);
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            // As on user creation, FileServer custom links are added for the node;
            // CleanupBeforeUserDelete removes them again.
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.FileServer);
        }

        public override void CleanupBeforeUserDelete()
        {
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.FileServer);
            base.CleanupBeforeUserDelete();
        }

        public string DataDir
        {
            // Placeholders in the stored datadir are resolved on every read, so readers and export
            // see the expanded path while the setter stores the text as given.
            get => DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter("datadir").ToString());
            set => MalNode.SetParameter("datadir", value);
        }

        public string CfgDir
        {
            get => DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter("cfgdir").ToString());
            set => MalNode.SetParameter("cfgdir", value);
        }

        /// <summary>
        /// The exported user name has its placeholders resolved the same way.
        /// </summary>
        private string ExportUsername => DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, MalNode.GetParameter("user").ToString());

        /// <summary>
        /// Returns an empty list when there is no system or no DataTransfer child directly under
        /// it. Only the first such requestor is searched; file servers under any further requestor
        /// are not returned.
        /// </summary>
        public static List<IMalNode> GetAllFileServerNodesOfSystem(IMalSystem malSystem)
        {
            if (malSystem == null)
            {
                return new List<IMalNode>();
            }

            // get requestors of systems
            var requestors = malSystem.ChildMalNodeList.Where(x => x.Extension is DataTransfer).ToList();
            if (requestors.Count == 0)
            {
                return new List<IMalNode>();
            }

            // get file servers of first requestor (only valid for requestor)
            return requestors[0].GetChildListOfType("FileServer", true).ToList();
        }

        #region On-The-Fly Validations
        /// <summary>
        /// Placeholders are resolved before the check, so a placeholder whose value contains a
        /// space also fails. An empty return means the path is accepted; otherwise the return is
        /// the message to show.
        /// </summary>
        public string ValidationParameterDirectoryPath(string newValue)
        {
            if (DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode,newValue).Contains(" "))
            {
                return Resources.ErrorDirectoryPathMustNotContainSpaces;
            } 
                
            return string.Empty;
        }

        /// <summary>
        /// The scope is the nearest DataTransferConnectionLan, then DataTransferConnectionPpp, then
        /// DataTransferConnectionWlan above the node. Another FileServer under it with the new name
        /// rejects the rename. Only an accepted name reaches the base, which records the name and
        /// reference before the rename.
        /// </summary>
        public override string ValidationPropertyName(string newName)
        {
            var requestorNode = MalNode.GetAncestorOfType("DataTransferConnectionLan") ??
                                MalNode.GetAncestorOfType("DataTransferConnectionPpp") ??
                                MalNode.GetAncestorOfType("DataTransferConnectionWlan");

            if (requestorNode != null &&
                requestorNode.GetChildListOfType("FileServer", true).Where(x => x != MalNode).ToList().Any(x =>
                    x.Name == newName))
            {
                return Resources.ErrorNotAllowedEqualNames;
            }

            return base.ValidationPropertyName(newName);
        }

        public void NotificationPropertyName(string newName)
        {
            // Called after the rename so the node's FileServer links follow the new name.
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.FileServer);
        }

        public override void ChangeNotificationActive(bool newValue)
        {
            // Activating or deactivating the node does the same to its FileServer links.
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.FileServer, newValue);
        }

        /// <summary>
        /// Each directory is checked after placeholder expansion, and each result sets or clears
        /// its own error id. A duplicate name among the FileServer nodes under the nearest Targets
        /// ancestor raises a warning; with no Targets ancestor the warning is cleared.
        /// </summary>
        private ConfigurationState CheckDirectoryPaths()
        {
            var result = ConfigurationState.Ok;

            var bError = !string.IsNullOrEmpty(ValidationParameterDirectoryPath(DataDir));
            result |= ManageErrorStatus(UniqueStatusId.ErrorDatadirPathMustNotContainSpaces, Resources.ErrorDatadirPathMustNotContainSpaces, bError);

            bError = !string.IsNullOrEmpty(ValidationParameterDirectoryPath(CfgDir));
            result |= ManageErrorStatus(UniqueStatusId.ErrorCfgdirPathMustNotContainSpaces, Resources.ErrorCfgdirPathMustNotContainSpaces, bError);

            // not allowed for identical names
            var ancestorTargets = MalNode.GetAncestorOfType("Targets");
            bError = ancestorTargets != null && ancestorTargets.GetChildListOfType("FileServer", true).Any(x => x != MalNode && x.Name == MalNode.Name);
            result |= ManageWarningStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, bError);
            
            return result;
        }
        #endregion

        public override ConfigurationState CheckConfiguration()
        {
            // The base contributes the hostname format and uniqueness checks; CheckDirectoryPaths
            // adds the path and name checks.
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckDirectoryPaths();
        }

        #region Export
        /// <summary>
        /// Members are numbered in declaration order, scp as 0 and sftp as 1, and their names are
        /// written verbatim as the protocol value, so stored bytes must follow this order.
        /// </summary>
        private enum ProtocolTypes
        {
            scp, sftp
        }

        /// <summary>
        /// Returns early with nothing written for an inactive node or one under an inactive
        /// ancestor. Inside the fileserver section the base writes ip first, then the remaining
        /// settings follow in a fixed order.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingFileServer);

            iw.WriteOpenTag("fileserver");

            base.DoExport(iw);

            iw.WriteParameter("port", MalNode, DatalogParameterType.Integer);
            iw.WriteParameter("user", ExportUsername, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("pw", MalNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("datadir", DataDir, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("cfgdir", CfgDir, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("cfgarchive_subdir", MalNode, DatalogParameterType.StringWithoutInvComma);

            // Four config_dir entries are written under the same key, taken from config_dir1 to
            // config_dir4 in that order.
            for (int i = 1; i < 5; i++)
            {
                iw.WriteParameter("config_dir", MalNode.GetParameter($"config_dir{i}"), DatalogParameterType.StringWithoutInvComma);
            }

            // The node name is written as the alias; unlike the other strings it uses the String
            // type.
            iw.WriteParameter("alias", MalNode.Name, DatalogParameterType.String);

            // protocol is stored as a byte; 0 exports as scp and 1 as sftp.
            var p = (ProtocolTypes)(byte)MalNode.GetParameter("protocol");
            iw.WriteParameter("protocol", p.ToString(), DatalogParameterType.StringWithoutInvComma);

            // The single-session flag is written only for sftp and omitted for scp.
            if (p == ProtocolTypes.sftp)
            {
                iw.WriteParameter("sftp_singlesession", MalNode, DatalogParameterType.Bool);
            }

            iw.WriteParameter("remember_connection", MalNode, DatalogParameterType.Bool);

            iw.WriteCloseTag("fileserver");

            return string.Empty;
        }
        #endregion
    }

    public class TimeServer : Server
    {
        public override void InitAfterUserCreate()
        {
            // The base assigns the priority first; the name is then made unique only among the
            // node's siblings.
            base.InitAfterUserCreate();
            ModifyName(NodeSearchMode.Local);
        }

        #region Export
        /// <summary>
        /// Exports a timeserver section containing only the ip written by Server, or nothing for an
        /// inactive node.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingTimeServer);

            iw.WriteOpenTag("timeserver");

            base.DoExport(iw);

            iw.WriteCloseTag("timeserver");

            return string.Empty;
        }
        #endregion
    }
}
