/*
 * Base class for the node extensions of the configuration. It holds the MAL node it was given and
 * supplies the create, load, delete, check, export and rename hooks, which subclasses override.
 * Status messages are set and cleared by UniqueStatusId, and CheckConfiguration overrides combine
 * the returned ConfigurationState values. Helpers walk the node tree to find descendants,
 * ancestors, triggers, channel links and the nodes of a naming scope. A static GuidManager follows
 * every node's guid through create, load and delete. Further members open selection and formula
 * dialogs, maintain custom links, resolve sub-configuration paths and read options stored on the
 * system node or in the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using CALVETIX.Visual.Dialogs;

namespace EldeLio
{
    /// <summary>
    /// Base of every node extension: the object the host attaches to a MAL node of this plug-in.
    /// The host creates it for the node's TypeName, hands it the node (SetMalNode) and calls its hooks.
    /// </summary>
    public class LoggerObject : IMalNodeExtension
    {
        /// <summary>
        /// Each member's numeric value, cast to ushort in ManageStatus, is the key under which a
        /// status is added to and removed from a node. Two conditions on one node stay apart only
        /// if their ids differ, and adding a member in the middle shifts the values of all members
        /// after it.
        /// </summary>
        public enum UniqueStatusId
        {
            ErrorCertificateFileNotFound,
            ErrorCfgdirPathMustNotContainSpaces,
            ErrorChannelNumberAlreadyAssigned,
            ErrorDatadirPathMustNotContainSpaces,
            ErrorFormulaBottomInvalid,
            ErrorFormulaInvalid,
            ErrorFormulaTopInvalid,
            ErrorGeneralExternalReferenceNotFound,
            ErrorIdFilterRangeInvalid,
            ErrorInvalidCountryCode,
            ErrorKeyFileNotFound,
            ErrorMissingMailRecipient,
            ErrorMissingOrEmptySkbFile,
            ErrorNameEqualToXetkScriptName,
            ErrorNamespaceNotUnique,
            ErrorNotAllowedEqualNames,
            ErrorNotAllowedEqualStationNames,
            ErrorParameterKeyNotUnique,
            ErrorPlpIpMustBeActivatedAndSelected,
            ErrorPlpTecmpIpMustBeActivatedAndSelected,
            ErrorPppConnectorInactive,
            ErrorScalingModeNotSupported,
            ErrorSignalNameMustNotBeEmpty,
            ErrorSourceChannelNotActive,
            ErrorStationAddressingModeMustBeSame,
            ErrorXetkScriptDoesNotContainByteCode,
            WarningAppExportNotPossible,
            WarningAtLeastOneAccessPointMustBeActive,
            WarningAtLeastOneChannelMustBeSetActive,
            WarningAtLeastOneDataTransferConnectionMustBeUsed,
            WarningAtLeastOneJobMustBeSetActive,
            WarningAtLeastOneLanTranferMustBeSetActive,
            WarningAttachedDatafileInactive,
            WarningAttachedDatasetInactive,
            WarningBusCheckStartTriggerEmpty,
            WarningBusCheckStartTriggerInactive,
            WarningBusCheckStartTriggerInvalid,
            WarningBusCheckStartTriggerMissing,
            WarningBusCheckStopTriggerEmpty,
            WarningBusCheckStopTriggerInactive,
            WarningBusCheckStopTriggerInvalid,
            WarningBusCheckStopTriggerMissing,
            WarningCanIdInvalid,
            WarningCertificateFileNotUnique,
            WarningChannelNumberBlockedByEventWithDirection,
            WarningChannelNumberNeededForEventWithDirection,
            WarningCompletionTriggerEmpty,
            WarningCompletionTriggerInactive,
            WarningCompletionTriggerInvalid,
            WarningCompletionTriggerMissing,
            WarningContainerUrlEmpty,
            WarningDatasetAliasUnique,
            WarningDatasetReferenceIsEmpty,
            WarningDatasetReferenceNotFound,
            WarningDuplicateStorageTarget,
            WarningEdrTemplateNotAllowedHere,
            WarningEmbuSysLayoutEcaFileDoesNotExist,
            WarningEthDhcpAddrInRange,
            WarningEthDhcpMaxRangeNotValid,
            WarningEthDhcpMinRangeNotValid,
            WarningFegerTemplateNotAllowedHere,
            WarningGlobalBusCheckDisabled,
            WarningGlobalSignalCheckDisabled,
            WarningHostnameNotUnique,
            WarningIncludeFilePathNotValid,
            WarningInvalidEmailAddress,
            WarningInvalidHostname,
            WarningInvalidNetmask,
            WarningInvalidParentCommentReference,
            WarningInvalidSender,
            WarningIpAddressAndSubnetMustBeProperlySet,
            WarningKeyMustBeAtLeast8CharactersLong,
            WarningLinkedConnectorEmpty,
            WarningLinkedConnectorInactive,
            WarningLoggedStationInactive,
            WarningMarkTriggerEmpty,
            WarningMarkTriggerInactive,
            WarningMarkTriggerInvalid,
            WarningMarkTriggerMissing,
            WarningMasterInactive,
            WarningMasterMethodEmpty,
            WarningMasterMethodMissing,
            WarningMissingCustomStorageLabel,
            WarningMissingDynamicValueReference,
            WarningMissingSignalReference,
            WarningMonitoringOutputNoDisplay,
            WarningNetworkNameMustBeProperlySet,
            WarningNoAssignedTrigger,
            WarningNoLinkedAudioChannel,
            WarningNoLinkedChannel,
            WarningNoLinkedDataset,
            WarningNoLinkedEventChannel,
            WarningNoLinkedVideoChannel,
            WarningNoSelectedSpecialParameter,
            WarningNoSpecialGpsChannel,
            WarningNoSpecialTaskAllowedForCcpXcp,
            WarningNoStationExportable,
            WarningNotificationTextEmpty,
            WarningNotificationTextInvalid,
            WarningNotificationTitleEmpty,
            WarningNotificationTitleInvalid,
            WarningParameterKeyEmpty,
            WarningParameterNameEmpty,
            WarningPartitionMustNotBeEmpty,
            WarningPartitionNotExisting,
            WarningPartitionReferenceInActive,
            WarningPartitionSelectionDuplicate,
            WarningPersistenceDatasetEmpty,
            WarningPersistenceDatasetInactive,
            WarningPersistenceDatasetMissing,
            WarningPlpTecmpBusSpecIdMustBeUniqe,
            WarningPlpTecmpPassiveMustBeSetForChildNodes,
            WarningPppWakeOnCallNumberEmpty,
            WarningPppWakeOnCallNumberInvalid,
            WarningPppWakeOnTextPassphraseEmpty,
            WarningSasTokenEmpty,
            WarningScriptMustNotBeEmpty,
            WarningScriptSignalNameNotUnique,
            WarningScriptSignalNotExisting,
            WarningScriptSyntaxError,
            WarningScriptTriggerGroupNameNotUnique,
            WarningScriptTriggerNameNotUnique,
            WarningScriptTriggerNotExisting,
            WarningScriptsMustBeInTheRightOrder,
            WarningSignalCheckStartTriggerEmpty,
            WarningSignalCheckStartTriggerInactive,
            WarningSignalCheckStartTriggerInvalid,
            WarningSignalCheckStartTriggerMissing,
            WarningSignalCheckStopTriggerEmpty,
            WarningSignalCheckStopTriggerInactive,
            WarningSignalCheckStopTriggerInvalid,
            WarningSignalCheckStopTriggerMissing,
            WarningSignalNotRecorded,
            WarningSnapshotNumFilesTooLarge,
            WarningSpecialTaskMustBeUnique,
            WarningStartTriggerEmpty,
            WarningStartTriggerInactive,
            WarningStartTriggerInvalid,
            WarningStartTriggerMissing,
            WarningStationWontBeExported,
            WarningStopTriggerEmpty,
            WarningStopTriggerInactive,
            WarningStopTriggerInvalid,
            WarningStopTriggerMissing,
            WarningStringEncodingNotSupported,
            WarningThreadReferenceInvalid,
            WarningThresholdOnOffInvalid,
            WarningTracedChannelInactive,
            WarningTracedJobInactive,
            WarningTracedTriggerInactive,
            WarningTransferTargetInactive,
            WarningTransmittedDatasetInactive,
            WarningTriggerEmpty,
            WarningTriggerGroupMissing,
            WarningTriggerInactive,
            WarningTriggerInvalid,
            WarningTriggerLevelHasNoLevel,
            WarningTriggerMissing,
            WarningUdsReadServiceXNotSupported,
            WarningUniqueTemplateEdr,
            WarningUrlMustBeUnique,
            WarningUrlMustNotBeEmpty,
            WarningValidRange1LowerGreaterThanUpper,
            WarningValidRange2LowerGreaterThanUpper,
            WarningValidRange3LowerGreaterThanUpper,
            WarningVlanIdMustBeUnique,
            WarningXcpSlaveCanNotOperatedWithDhcpEnabled,
            WarningXcpSlaveChannelInactive,
            WarningXcpSlaveTransportLayerInstancesOneOrAll,
            WarningXetkCpuDescriptionFileMissing,
            WarningXetkCpuTypeFileMissing,
            WarningXetkDeviceTypeNumNotUnique1,
            WarningXetkDeviceTypeNumNotUnique2,
            WarningXetkFileMultipleUsed,
            WarningXetkFileNameDeviceTypeDuplicates,
            WarningXetkRestartMasterAfterXetkImport,
            WarningXetkScriptDoesNotExist,
            WarningXetkThreeFileTypesMustBeEqualCount,
            WarningXetkXetkCfgFileMissing,
        }

        /// <summary>
        /// Scope in which <see cref="ModifyName"/> makes a node's name unique.
        /// </summary>
        public enum NodeSearchMode
        {
            /// <summary>
            /// Local compares only with siblings; the other modes reach further, most of them over
            /// the whole system.
            /// </summary>
            Local,
            Methods,
            FileServers,
            Station,
            Triggers,
            SatelliteInterfaces,
            EthernetCameras,
            ProjectSettings,
            /// <summary>
            /// Signals has no case of its own in GetNodesOfScope and falls to the default there,
            /// which collects channel nodes.
            /// </summary>
            Signals
        }

        /// <summary>
        /// Which copy of an additional file (database, display, user file) goes into an exported container.
        /// </summary>
        public enum PreferredAdditionalFiles
        {
            /// <summary>
            /// Container, value 0, is the fallback of the Option_Preferred properties when the
            /// system stores nothing.
            /// </summary>
            Container,
            Reference
        }

        public enum WorkspaceFileType
        {
            /// <summary>
            /// The member name is used as a file extension in GetCurrentWorkspaceFileName, compared
            /// without regard to case.
            /// </summary>
            CCMC
        }

        private const string RegistryKeyOptions = @"Software\CALVETIX\IPEmotion\DatalogConfiguration";
        private const string ParameterGuid = "guid";
        /// <summary>
        /// One manager is shared by every extension instance, so guids are tracked across all nodes
        /// rather than per instance.
        /// </summary>
        private static readonly GuidManager GuidManager = new GuidManager();

        /// <summary>
        /// Set through SetMalNode; the other members dereference it without checking for null.
        /// </summary>
        public IMalNode MalNode { get; private set; }

        /// <summary>Name of the node before the current rename (set when the host validates the new name).</summary>
        public string PreviousName { get; private set; }

        /// <summary>Reference of the node before the current rename.</summary>
        public string PreviousReference { get; private set; }

        /// <summary>
        /// Set by CleanupBeforeUserDelete; GetTriggerList leaves out triggers whose flag is set, so
        /// a trigger being deleted no longer appears in lists, checks or selections.
        /// </summary>
        public bool DeletionRequested { get; set; }

        /// <summary>
        /// Only MalNode_MalNodeDeletion reads it, cancelling deletion while it is false.
        /// </summary>
        protected bool DeletionAllowed { get; set; } = true;

        /// <summary>The trigger groups the node is assigned to, kept in the node as a list separated by ';'.</summary>
        public string AssignedTriggerGroupsList
        {
            get { return MalNode.ReadParameterValue("assignedTriggerGroups", string.Empty).ToString(); }
            set { MalNode.SetParameter("assignedTriggerGroups", value); }
        }

        /// <summary>
        /// Empty entries are dropped when splitting, so a stored a;;b reads as a and b, and an
        /// empty parameter reads as an empty list; the setter joins the list back with ';'.
        /// </summary>
        public List<string> AssignedTriggerGroups
        {
            get { return AssignedTriggerGroupsList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList(); }
            set { AssignedTriggerGroupsList = string.Join(";", value); }
        }

        #region host hooks

        /// <summary>
        /// Besides the node, the current name and reference become the first values of PreviousName
        /// and PreviousReference, so both are set before any rename happens.
        /// </summary>
        protected virtual void SetMalNode(IMalNode node)
        {
            MalNode = node;
            PreviousName = node.Name;
            PreviousReference = node.Reference;
        }

        /// <summary>
        /// A node created by the user always gets a new guid written, replacing any value already
        /// in the parameter.
        /// </summary>
        public virtual void InitAfterUserCreate()
        {
            ReInitializeGuid();
        }

        public virtual void InitAfterLoad()
        {
            // Reading Guid first creates and stores a guid when the loaded node has none, and that
            // value is handed to the manager.
            GuidManager.AddGuid(Guid);
        }

        public virtual void CleanupBeforeUserDelete()
        {
            // The flag is set before the guid is released; both happen for every subclass that
            // calls the base.
            DeletionRequested = true;
            GuidManager.RemoveGuid(Guid);
        }

        public virtual ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok;
        }

        public virtual bool CanExport()
        {
            // The node itself must be active and every ancestor too; IsAnyAncestorInactive skips
            // the node, which is why both parts are needed.
            return MalNode.Active && !IsAnyAncestorInactive(MalNode);
        }

        /// <summary>
        /// Same test as CanExport, but not virtual, so an override of CanExport can still reach the
        /// plain rule.
        /// </summary>
        protected bool BaseCanExport()
        {
            return MalNode.Active && !IsAnyAncestorInactive(MalNode);
        }

        /// <summary>
        /// The base writes nothing; overrides write their section into iw and return an empty
        /// string.
        /// </summary>
        public virtual string DoExport(DatalogConfigurationWriter iw)
        {
            return string.Empty;
        }

        /// <summary>
        /// Takes the node's section of an imported datalog configuration back; nodes that can be imported override it.
        /// </summary>
        public virtual void DoImport(DatalogConfigurationReader reader, CfgNode cfgSection)
        {
        }

        /// <summary>
        /// Records the name and reference before the rename, then accepts the name. An empty return
        /// accepts a name; an override returns a message to reject one.
        /// </summary>
        public virtual string ValidationPropertyName(string newName)
        {
            PreviousName = MalNode.Name;
            PreviousReference = MalNode.Reference;
            return string.Empty;
        }

        public virtual void ChangeNotificationActive(bool newValue)
        {
        }

        /// <summary>After a rename: the methods whose master this node is follow its new name.</summary>
        public void ChangeNotificationName(string newName)
        {
            TriggerConfigWithStartStopMaster.MasterNodeNameChanged(MalNode);
        }

        /// <summary>
        /// Decided by the marker interface: a class implementing ISupportSubConfig reports true,
        /// any other false unless it overrides.
        /// </summary>
        public virtual bool CreateSubConfigSupported => this is ISupportSubConfig;

        /// <summary>
        /// The base has no index selection types and returns an empty array rather than null.
        /// </summary>
        protected virtual string[] GetIndexSelectionTypeNames()
        {
            return new string[0];
        }

        public virtual void BuildCrossReference(IMalNode sourceNode, IMalChannelCrossReference channelCrossReference)
        {
        }

        public virtual void GetDefaultNodeState(IMalNode defaultNode)
        {
        }

        /// <summary>
        /// Runs the create hook of each direct child whose extension is a LoggerObject. The loop
        /// runs over a copy of the list, so hooks that add or remove siblings do not break it. Only
        /// one level is covered here.
        /// </summary>
        protected void InitAfterUserCreateForChildren()
        {
            foreach (var child in MalNode.ChildMalNodeList.ToList())
            {
                (child.Extension as LoggerObject)?.InitAfterUserCreate();
            }
        }

        protected void CleanupBeforeUserDeleteForChildren()
        {
            // Same pattern for the delete hook: direct children only, over a copied list.
            foreach (var child in MalNode.ChildMalNodeList.ToList())
            {
                (child.Extension as LoggerObject)?.CleanupBeforeUserDelete();
            }
        }

        /// <summary>
        /// Handler for the host's deletion request: protected nodes refuse unless deletion is allowed.
        /// </summary>
        protected void MalNode_MalNodeDeletion(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting Cancel keeps the node; with DeletionAllowed true the request passes
            // unchanged.
            if (!DeletionAllowed)
            {
                e.Cancel = true;
            }
        }

        #endregion

        #region status

        /// <summary>
        /// active defaults to true, so a call without it always raises the warning.
        /// </summary>
        public ConfigurationState ManageWarningStatus(UniqueStatusId id, string message, bool active = true)
        {
            return ManageStatus(id, StatusType.Warning, ConfigurationState.Warning, message, active);
        }

        public ConfigurationState ManageErrorStatus(UniqueStatusId id, string message, bool active)
        {
            return ManageStatus(id, StatusType.Error, ConfigurationState.Error, message, active);
        }

        /// <summary>
        /// The host shows a node's status messages by id: an active condition sets the message, an inactive one removes it.
        /// </summary>
        private ConfigurationState ManageStatus(UniqueStatusId id, StatusType type, ConfigurationState state, string message, bool active)
        {
            // An active condition adds the status under the id and returns the given state. An
            // inactive one removes that id and returns Ok, so running a check each time keeps the
            // node's messages current. E.g. ManageErrorStatus(id, text, false) clears an error
            // that an earlier check set.
            if (active)
            {
                MalNode.AddStatus((ushort)id, type, message);
                return state;
            }
            MalNode.RemoveStatus((ushort)id);
            return ConfigurationState.Ok;
        }

        /// <summary>
        /// Warns about elements that are already known elsewhere in the project, naming them.
        /// </summary>
        protected ConfigurationState ManageWarningStatusOfAlreadyKnownElements(UniqueStatusId id, string message, List<IMalNode> elements)
        {
            // With elements named A and B the message becomes the text followed by a space and A,
            // B; with no elements the warning is removed.
            return ManageWarningStatus(id, message + " " + string.Join(", ", elements.Select(x => x.Name)), elements.Count > 0);
        }

        #endregion

        #region identity and names

        public string Guid
        {
            get
            {
                // A missing or empty guid is created and written back on first read, so this
                // getter changes the node when it has none.
                var guid = MalNode.ReadParameterValue(ParameterGuid, string.Empty).ToString();
                if (string.IsNullOrEmpty(guid))
                {
                    guid = GuidManager.CreateGuid();
                    MalNode.WriteParameterValue(ParameterGuid, guid);
                }
                return guid;
            }
        }

        public void ReInitializeGuid()
        {
            // Unlike the getter, this writes a new guid even when one is already stored.
            MalNode.WriteParameterValue(ParameterGuid, GuidManager.CreateGuid());
        }

        /// <summary>
        /// Makes the node's name unique among the nodes of the given scope by appending a number.
        /// </summary>
        protected void ModifyName(NodeSearchMode mode)
        {
            // The node itself is excluded, so a name that only it holds is left unchanged. E.g.
            // with others named Server and Server_1, a node named Server becomes Server_2. A
            // colliding node named Server_1 becomes Server_1_1, because the suffix is appended to
            // the full name.
            var others = GetNodesOfScope(mode).Where(x => x != MalNode).Select(x => x.Name).ToList();
            if (!others.Contains(MalNode.Name))
            {
                return;
            }
            var baseName = MalNode.Name;
            var number = 1;
            // Counting starts at 1 and stops at the first suffix that no other node in the scope
            // uses.
            while (others.Contains(baseName + "_" + number))
            {
                number++;
            }
            MalNode.Name = baseName + "_" + number;
        }

        private IEnumerable<IMalNode> GetNodesOfScope(NodeSearchMode mode)
        {
            // The system node is read for every mode, but only the system-wide scopes use it.
            var system = (IMalNode)MalNode.MalSystem;
            switch (mode)
            {
                case NodeSearchMode.Local:
                    // Local and the Methods fallback return the parent's whole child list,
                    // including the node itself; ModifyName filters it out again.
                    return MalNode.ParentMalNode.ChildMalNodeList;
                case NodeSearchMode.Methods:
                    var dataset = MalNode.GetAncestorOfType("Dataset") ?? MalNode.GetAncestorOfType("DatasetRingbuffer");
                    // Methods outside any Dataset or DatasetRingbuffer are compared only with
                    // siblings; inside one, with every IMethod node below it.
                    return dataset == null ? MalNode.ParentMalNode.ChildMalNodeList : GetAllChildNodesFlat(dataset).Where(x => x.Extension is IMethod);
                case NodeSearchMode.FileServers:
                    return GetAllChildNodesFlat(system).Where(x => x.Extension is FileServerBase);
                case NodeSearchMode.Station:
                    return GetAllChildNodesFlat(system).Where(x => x.Extension is ISignalEngineStation);
                case NodeSearchMode.Triggers:
                    return GetTriggerList();
                case NodeSearchMode.SatelliteInterfaces:
                    return GetAllChildNodesFlat(system).Where(x => x.Extension is SatelliteInterfaceBase);
                case NodeSearchMode.EthernetCameras:
                    return GetAllChildNodesFlat(system).Where(x => x.Extension is VideoInDevice);
                case NodeSearchMode.ProjectSettings:
                    return GetAllChildNodesFlat(system).Where(x => x.Extension is DatasetProjectSettings);
                default:
                    // Signals and any other mode collect nodes that themselves implement
                    // IMalChannel, not nodes whose extension does.
                    return GetAllChildNodesFlat(system).Where(x => x is IMalChannel);
            }
        }

        public IMalNode AddComponent(string typeName, string name)
        {
            // The new node is named only when AddComponent returned one; a null result is passed
            // back unchanged.
            var node = MalNode.AddComponent(typeName);
            if (node != null)
            {
                node.Name = name;
            }
            return node;
        }

        public IMalNode AddComponentIfNameUnique(string typeName, string name)
        {
            // Only this node's direct children are checked; a name already taken returns null
            // without creating anything.
            return MalNode.ChildMalNodeList.Any(x => x.Name == name) ? null : AddComponent(typeName, name);
        }

        /// <summary>
        /// Replaces a member name in a parameter holding a list of names separated by ';'.
        /// </summary>
        public void UpdateParameterMemberName(string parameterName, string previousName, string newName)
        {
            if (!MalNode.HasParameterValue(parameterName))
            {
                return;
            }
            // Splitting keeps empty entries, and every member equal to the previous name is
            // replaced; e.g. a;b;c with b renamed to x becomes a;x;c. The parameter is written
            // only when a match exists.
            var members = MalNode.ReadParameterValue(parameterName, string.Empty).ToString().Split(';');
            if (!members.Contains(previousName))
            {
                return;
            }
            MalNode.SetParameter(parameterName, string.Join(";", members.Select(x => x == previousName ? newName : x)));
        }

        protected void UpdateParameterWithSignalName(string parameterName, ReferenceChangedEventArgs e)
        {
            // Only an exact match of the whole value with the old name is replaced.
            if (MalNode.HasParameterValue(parameterName) && MalNode.ReadParameterValue(parameterName, string.Empty).ToString() == e.OldName)
            {
                MalNode.SetParameter(parameterName, e.NewName);
            }
        }

        #endregion

        #region tree

        /// <summary>
        /// Collects depth-first, each node before its descendants. The recursion passes includeRoot
        /// true so that every descendant is added once. E.g. root R with children A (itself holding
        /// A1) and B gives A, A1, B, or R, A, A1, B with includeRoot.
        /// </summary>
        public static List<IMalNode> GetAllChildNodesFlat(IMalNode root, bool includeRoot = false)
        {
            var nodes = new List<IMalNode>();
            if (includeRoot)
            {
                nodes.Add(root);
            }
            foreach (var child in root.ChildMalNodeList)
            {
                nodes.AddRange(GetAllChildNodesFlat(child, true));
            }
            return nodes;
        }

        /// <summary>True when a node above the node is inactive, or there is no node (a reference that points nowhere).</summary>
        public static bool IsAnyAncestorInactive(IMalNode node)
        {
            // A null node counts as inactive, so a missing node is treated as not exportable.
            if (node == null)
            {
                return true;
            }
            // The walk starts at the parent; the node's own Active flag is not looked at here.
            for (var parent = node.ParentMalNode; parent != null; parent = parent.ParentMalNode)
            {
                if (!parent.Active)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsInactive()
        {
            // Combines the node's own flag with its ancestors, the same rule CanExport uses.
            return !MalNode.Active || IsAnyAncestorInactive(MalNode);
        }

        public bool IsActive()
        {
            return !IsInactive();
        }

        public Logger GetSystem()
        {
            // The system node's extension must be a Logger, or the cast throws.
            return (Logger)((IMalNode)MalNode.MalSystem).Extension;
        }

        public IMalNode GetAncestorWithExtensionType(params Type[] types)
        {
            return GetAncestorWithExtensionType(MalNode, types);
        }

        public static IMalNode GetAncestorWithExtensionType(IMalNode node, params Type[] types)
        {
            // Starts at the parent, so the node's own extension never matches. Returns the nearest
            // ancestor whose extension is an instance of any given type, subclasses and interfaces
            // included, or null when there is none.
            for (var parent = node.ParentMalNode; parent != null; parent = parent.ParentMalNode)
            {
                if (parent.Extension != null && types.Any(t => t.IsInstanceOfType(parent.Extension)))
                {
                    return parent;
                }
            }
            return null;
        }

        /// <summary>
        /// Both searches cover all descendants but not the node itself; this one returns a list,
        /// the next one a lazy sequence evaluated on each enumeration.
        /// </summary>
        public List<IMalNode> GetChildNodesByInterfaceType(Type interfaceType)
        {
            return GetAllChildNodesFlat(MalNode).Where(x => x.Extension != null && interfaceType.IsInstanceOfType(x.Extension)).ToList();
        }

        public IEnumerable<IMalNode> GetChildNodesByExtensionType(Type extensionType)
        {
            return GetAllChildNodesFlat(MalNode).Where(x => x.Extension != null && extensionType.IsInstanceOfType(x.Extension));
        }

        public static List<IMalNode> GetAllChannelLinkContainerNodesOfSystem(IMalSystem system)
        {
            // Tests the nodes themselves, not their extensions, for IMalChannelLinkContainer.
            return GetAllChildNodesFlat((IMalNode)system).Where(x => x is IMalChannelLinkContainer).ToList();
        }

        public static List<IMalChannelLink> GetAllChannelLinksOfSystem(IMalSystem system)
        {
            // Collects every node in the system that is itself an IMalChannelLink;
            // InternalBusStatistic re-points links found this way.
            return GetAllChildNodesFlat((IMalNode)system).OfType<IMalChannelLink>().ToList();
        }

        #endregion

        #region triggers

        public List<IMalNode> GetTriggerList()
        {
            // Every node in the system with an ITrigger extension, except triggers whose deletion
            // has been requested.
            return GetAllChildNodesFlat((IMalNode)MalNode.MalSystem)
                .Where(x => x.Extension is ITrigger trigger && !trigger.DeletionRequested).ToList();
        }

        public List<IMalNode> GetActiveTriggerList()
        {
            // Keeps only triggers that are active and have no inactive ancestor.
            return GetTriggerList().Where(x => x.Active && !IsAnyAncestorInactive(x)).ToList();
        }

        protected bool IsTriggerEmpty(string triggerName)
        {
            return string.IsNullOrEmpty(triggerName);
        }

        protected bool IsTriggerMissing(string triggerName)
        {
            // True when no trigger has exactly this name; an empty name also counts as missing
            // unless some trigger has an empty name.
            return GetTriggerList().All(x => x.Name != triggerName);
        }

        protected bool IsTriggerInactive(string triggerName)
        {
            // All over the triggers with this name is true for an empty set, so a missing trigger
            // also reads as inactive. With several triggers of the same name, all must be
            // inactive.
            return GetTriggerList().Where(x => x.Name == triggerName).All(x => !x.Active || IsAnyAncestorInactive(x));
        }

        /// <summary>
        /// A trigger is invalid here when it can't be selected for what this node configures.
        /// </summary>
        protected bool IsTriggerInvalid(string triggerName)
        {
            // A node that is not an ITriggerConfiguration asks for Selectable. A trigger is
            // invalid when its options share no flag with the wanted ones, and, as with
            // IsTriggerInactive, no trigger of that name also gives true.
            var wanted = (this as ITriggerConfiguration)?.SelectionOptions ?? TriggerSelectionOptions.Selectable;
            return GetTriggerList().Where(x => x.Name == triggerName).All(x => (((ITrigger)x.Extension).SelectionOptions & wanted) == 0);
        }

        public void AddNameToAssignedTriggerGroups(string name)
        {
            // The getter re-splits the stored text on each use, so the name is appended to a
            // freshly read list and written back joined with ';'. E.g. adding C to A;B stores
            // A;B;C, and adding B again changes nothing.
            if (!AssignedTriggerGroups.Contains(name))
            {
                AssignedTriggerGroups = AssignedTriggerGroups.Concat(new[] { name }).ToList();
            }
        }

        public void RemoveNameFromAssignedTriggerGroups(string name)
        {
            // Removes every occurrence of the name, and rewriting the joined list also drops empty
            // entries from the stored text.
            AssignedTriggerGroups = AssignedTriggerGroups.Where(x => x != name).ToList();
        }

        protected void ShowTriggerSelection(IMalNode[] nodes, string parameterName, TriggerSelectionOptions options, List<IMalNode> selectableTriggers = null)
        {
            // Without an explicit list only active triggers are offered; either way only triggers
            // whose options share a flag with the requested ones remain.
            var triggers = (selectableTriggers ?? GetActiveTriggerList())
                .Where(x => (((ITrigger)x.Extension).SelectionOptions & options) != 0).ToList();
            ShowSelectionDialog(nodes, parameterName, triggers, Resources.DialogTitle_Trigger);
        }

        #endregion

        #region dialogs

        /// <summary>
        /// Lets the user pick one of the selectable nodes; its name is written into the parameter, when one is named, of every given node.
        /// </summary>
        protected IMalNode ShowSelectionDialog(IMalNode[] nodes, string parameterName, IEnumerable<IMalNode> selectable, string dialogTitle)
        {
            // Each selectable node becomes a PoolObject carrying the node itself, so the chosen
            // entry can be mapped back to it.
            var poolObjects = selectable.Select(x => (IPoolObject)new PoolObject { Name = x.Name, Content = x.Name, Description = x.TypeName, MalNode = x }).ToList();
            using (var dialog = Configuration.HelperClasses.IPEDialogHelper.GetPoolSelectionDialog(new Configuration.HelperClasses.IPEDialogHelper.PoolSelectionParams(dialogTitle, poolObjects)))
            {
                // Cancel or an empty selection returns null and leaves every parameter unchanged.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK || dialog.SelectedPoolObject == null)
                {
                    return null;
                }
                if (parameterName != null)
                {
                    foreach (var node in nodes)
                    {
                        // The selected name is written as plain text into the parameter of each
                        // given node.
                        node.SetParameter(parameterName, dialog.SelectedPoolObject.Name);
                    }
                }
                // The chosen entry's node is returned whether or not a parameter name was given.
                return ((PoolObject)dialog.SelectedPoolObject).MalNode;
            }
        }

        protected IMalNode DoPartitionSelection(IMalNode[] nodes, string parameterName)
        {
            // Offers every DiskPartition node anywhere in the system.
            var partitions = GetAllChildNodesFlat((IMalNode)MalNode.MalSystem).Where(x => x.TypeName == "DiskPartition").ToList();
            return ShowSelectionDialog(nodes, parameterName, partitions, Resources.DialogTitle_Partition);
        }

        /// <summary>
        /// Opens the formula editor on the first node's formula; the accepted formula goes to the formula of every node.
        /// </summary>
        protected void ShowFormulaEditDialog(IMalNode[] nodes, FormulaHandler[] handlers)
        {
            // The operands come from the system's formula workspace. handlers[0] supplies both the
            // initial formula and the validation, so at least one handler is needed.
            var workspace = GetFormulaWorkspaceOwner();
            var parameters = new Configuration.HelperClasses.IPEDialogHelper.FormulaEditorParams(new List<FormulaElement>(), workspace.GetOperands(), null,
                formula => handlers[0].ValidateFormula(formula), Resources.Formula, handlers[0].FormulaString);
            using (var editor = Configuration.HelperClasses.IPEDialogHelper.GetFormulaEditor(parameters))
            {
                if (editor.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // On OK the edited formula is written to each handler's own node under that
                // handler's parameter name.
                foreach (var handler in handlers)
                {
                    handler.MalNode.SetParameter(handler.FormulaParameterName, editor.Formula);
                }
            }
        }

        #endregion

        #region custom links

        protected void AddCustomLinks()
        {
            // The cast requires the subclass to implement ICustomLinkContainer, or it throws; a
            // Create update is sent for every current target.
            var container = (ICustomLinkContainer)this;
            foreach (var target in container.GetLinkTargetNodes())
            {
                CustomLinkManager.UpdateLinks(MalNode, target, CustomLinkManager.UpdateAction.Create);
            }
        }

        /// <summary>
        /// Reconnects the container's links to their targets after load, adds missing ones and removes orphans.
        /// </summary>
        protected void SyncCustomLinks()
        {
            var container = (ICustomLinkContainer)this;
            var targets = container.GetLinkTargetNodes();
            foreach (var link in MalNode.ChildMalNodeList.Where(x => x.Extension is CustomLink).ToList())
            {
                // A link is removed only when UpdateLinkTargetNode finds no target for it among
                // the current ones and it is not linked to a sub-configuration.
                if (((CustomLink)link.Extension).UpdateLinkTargetNode(targets) == null && !((CustomLink)link.Extension).IsLinkedToSubConfig)
                {
                    MalNode.RemoveComponent(link);
                }
            }
            // Orphans are removed first, then a Create is sent for every current target.
            AddCustomLinks();
        }

        protected static void AddCustomLink(List<IMalNode> containerNodes, IMalNode linkTargetNode)
        {
            // These three helpers apply one update action for a single target to every container
            // node in the list.
            containerNodes.ForEach(x => CustomLinkManager.UpdateLinks(x, linkTargetNode, CustomLinkManager.UpdateAction.Create));
        }

        protected static void RemoveCustomLink(List<IMalNode> containerNodes, IMalNode linkTargetNode)
        {
            containerNodes.ForEach(x => CustomLinkManager.UpdateLinks(x, linkTargetNode, CustomLinkManager.UpdateAction.Delete));
        }

        protected static void RenameCustomLink(List<IMalNode> containerNodes, IMalNode linkTargetNode)
        {
            containerNodes.ForEach(x => CustomLinkManager.UpdateLinks(x, linkTargetNode, CustomLinkManager.UpdateAction.Rename));
        }

        #endregion

        #region sub-configuration

        /// <summary>
        /// Path of the sub-configuration the node belongs to: the "subconfig" parameter of the node or of its nearest ancestor that has one.
        /// </summary>
        public string LinkedSubConfigPath
        {
            get
            {
                // The walk starts at the node itself, so its own value wins over an ancestor's. An
                // empty value counts as absent, and the search goes on upward.
                for (var node = MalNode; node != null; node = node.ParentMalNode)
                {
                    var path = node.HasParameterValue("subconfig") ? node.ReadParameterValue("subconfig", string.Empty).ToString() : string.Empty;
                    if (!string.IsNullOrEmpty(path))
                    {
                        return path;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// True when the node or any ancestor has a non-empty subconfig parameter.
        /// </summary>
        public bool IsLinkedToSubConfig => !string.IsNullOrEmpty(LinkedSubConfigPath);

        protected bool GetSubConfigOption_ReferenceViaAlias(string subConfigPath, bool defaultValue)
        {
            return defaultValue;
        }

        #endregion

        #region checks

        /// <summary>
        /// Methods of a dataset need a name unique among the dataset's methods and an alias unique in the system.
        /// </summary>
        protected ConfigurationState CheckMethodNameAndAlias()
        {
            // Compares the name with every other IMethod node under the nearest Dataset, or
            // DatasetRingbuffer when there is none; outside both, the error is cleared.
            var dataset = MalNode.GetAncestorOfType("Dataset") ?? MalNode.GetAncestorOfType("DatasetRingbuffer");
            var equalName = dataset != null && GetAllChildNodesFlat(dataset)
                .Any(x => x != MalNode && x.Extension is IMethod && x.Name == MalNode.Name);
            return ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, equalName);
        }

        /// <summary>
        /// Nodes of an Ethernet device need valid network settings of their connector.
        /// </summary>
        /// <summary>
        /// A member of an Ethernet device needs an address that its network provider (the connector) serves.
        /// </summary>
        protected ConfigurationState CheckEthernetDeviceMember(IMalNode connector = null)
        {
            // The cast requires the subclass to implement IEthernetDeviceMember. A connector
            // passed in takes precedence when its extension is a network provider; otherwise the
            // member's own provider is used.
            var member = (IEthernetDeviceMember)this;
            var provider = connector?.Extension as IEthernetNetworkProvider ?? member.NetworkProvider;
            // With no provider the warning is cleared. Otherwise it is raised when the address is
            // invalid for the provider or not assigned to it.
            var invalid = provider != null && (provider.CheckInvalidIpAddresses(member.Address) || !provider.CheckIpAssignedToProvider(member.Address));
            return ManageWarningStatus(UniqueStatusId.WarningIpAddressAndSubnetMustBeProperlySet,
                Resources.NetworkAddressMustBeProperlySet, invalid);
        }

        #endregion

        #region formulas

        public FormulaWorkspaceOwner GetFormulaWorkspaceOwner()
        {
            // Taken from the Logger extension of the system node.
            return GetSystem().FormulaWorkspaceOwner;
        }

        #endregion

        #region options

        private T ReadSystemOption<T>(string name, T defaultValue)
        {
            var system = (IMalNode)MalNode.MalSystem;
            // Falls back to the default when there is no system or the system node lacks the
            // parameter. The cast unboxes the stored value, so it must have exactly the type of
            // the default, e.g. byte for the scan value and the preferred-file options.
            return system != null && system.HasParameterValue(name) ? (T)system.ReadParameterValue(name, defaultValue) : defaultValue;
        }

        /// <summary>
        /// Registry switch of the workstation (HKCU\Software\CALVETIX\IPEmotion\DatalogConfiguration, value XetkBinaryScriptSupported).
        /// </summary>
        public static bool RegistryOption_XetkBinaryScriptSupported
        {
            get
            {
                using (var key = Registry.CurrentUser.OpenSubKey(RegistryKeyOptions))
                {
                    // A missing key or value reads as 0, so the option is off by default; a value
                    // converting to any non-zero integer turns it on.
                    return Convert.ToInt32(key?.GetValue("XetkBinaryScriptSupported", 0) ?? 0) != 0;
                }
            }
        }

        public bool HiddenOption_CommentsWithoutApostrophe => ReadSystemOption("hiddenOptionCommentsWithoutApostrophe", false);

        /// <summary>
        /// Unlike the other hidden options this one defaults to true, so statistic nodes are
        /// created unless the system sets it to false.
        /// </summary>
        public bool HiddenOption_AutoCreateStatisticNodes => ReadSystemOption("hiddenOptionAutoCreateStatisticNodes", true);

        public bool HiddenOption_EthosFeatureInterfacesSupportsCameras => ReadSystemOption("hiddenOptionEthosFeatureInterfacesSupportsCameras", false);

        public byte HiddenOption_ExportWifiApScanParameterValue => ReadSystemOption("hiddenOptionExportWifiApScanParameterValue", (byte)1);

        public bool Option_UseNamespace => ReadSystemOption("optionUseNamespace", false);

        public bool Option_CreateSyncExtFilesOnDbImport => ReadSystemOption("optionCreateSyncExtFilesOnDbImport", false);

        public bool Option_RemoveOldScriptItemsOnUpdate => ReadSystemOption("optionRemoveOldScriptItemsOnUpdate", true);

        public bool Option_UseDeprecatedIpRange => ReadSystemOption("optionUseDeprecatedIpRange", false);

        public bool Option_ExtendedConnectorNamespace => ReadSystemOption("optionExtendedConnectorNamespace", false);

        public bool Option_OnlyExtendedPlpNamespace => ReadSystemOption("optionOnlyExtendedPlpNamespace", false);

        public bool Option_ExtendedFlexRayNamespace => ReadSystemOption("optionExtendedFlexRayNamespace", false);

        public bool Option_DeriveTimeoutFromSamplerate => ReadSystemOption("optionDeriveTimeoutFromSamplerate", false);

        /// <summary>
        /// Defaults to a factor of 3.0; a stored value must be a double.
        /// </summary>
        public double Option_SamplerateToTimeoutScale => ReadSystemOption("optionSamplerateToTimeoutScale", 3.0);

        public bool Option_DisableGeneralTimeoutForXcpSignals => ReadSystemOption("optionDisableGeneralTimeoutForXcpSignals", false);

        public bool Option_LetDatalogDecideDecimalPlaces => ReadSystemOption("optionLetDatalogDecideDecimalPlaces", false);

        /// <summary>
        /// Stored as a byte and cast to the enum, so 0 means Container and 1 Reference; an absent
        /// value falls back to Container.
        /// </summary>
        public PreferredAdditionalFiles Option_PreferredDatabaseFiles => (PreferredAdditionalFiles)ReadSystemOption("optionPreferredDatabaseFiles", (byte)PreferredAdditionalFiles.Container);

        public PreferredAdditionalFiles Option_PreferredDisplayFiles => (PreferredAdditionalFiles)ReadSystemOption("optionPreferredDisplayFiles", (byte)PreferredAdditionalFiles.Container);

        public PreferredAdditionalFiles Option_PreferredUserFiles => (PreferredAdditionalFiles)ReadSystemOption("optionPreferredUserFiles", (byte)PreferredAdditionalFiles.Container);

        #endregion

        #region versions and workspace

        public DatalogVersion GetPlugInDatalogVersion()
        {
            // Reports the plug-in's own version regardless of the node.
            return DatalogVersion.PlugIn;
        }

        protected string GetCurrentWorkspaceFileName(WorkspaceFileType type)
        {
            // Returns the workspace file name only when its extension matches the given type,
            // ignoring case. For CCMC, a name ending in .ccmc is returned and any other extension
            // gives an empty string.
            var fileName = ((DatalogConfiguration)MalNode.MalConfiguration.Extension).WorkspaceFileName;
            return string.Equals(System.IO.Path.GetExtension(fileName), "." + type, StringComparison.OrdinalIgnoreCase) ? fileName : string.Empty;
        }

        #endregion
    }
}
