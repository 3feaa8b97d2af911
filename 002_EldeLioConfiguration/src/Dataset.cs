/*
 * Wraps a dataset node of the configuration model. Its properties read and write named parameters
 * on MalNode, and this class declares no fields of its own. Lifecycle hooks update custom links,
 * mail attachments, signals and operand references when the dataset is created, loaded, renamed,
 * activated or deleted. The check methods turn alias, storage target and trigger problems into
 * warning statuses and combine them into one ConfigurationState. Static export methods walk a flat
 * node list and write either the full dataset element or a reduced dataset_extension element, in a
 * fixed element order. When an MDF 4.x file format is replaced by ATFX, timelog signal and trigger
 * groups are merged into the first ATFX group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using DevExpress.Utils.Extensions;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Model;

namespace EldeLio
{
    /// <summary>
    /// The properties below keep no copy of their values. Each getter reads a parameter of MalNode
    /// and each setter writes one, so every value lives with the node.
    /// </summary>
    public class Dataset : TriggerConfigDataset, ILicensedFeature, IStorageTarget, ITriggerConfiguration, ISupportSubConfig
    {
        #region ILicensedFeature Members

        /// <summary>
        /// ILicensedFeature implementation
        /// </summary>
        public string LicenceIdentifier
        {
            get
            {
                // Enabling any one of the three header engines is enough to return the identifier;
                // with all three off the empty string is returned.
                if (EnableHeaderEngineAtfx || EnableHeaderEngineEvent || EnableHeaderEngineFeger)
                {
                    return "EDITION_LE";
                }
                return String.Empty;
            }
        }

        #endregion

        public bool EnableHeaderEngineAtfx
        {
            // This is an unboxing cast, so it throws if the stored parameter value is not a bool;
            // unlike the storage target getters, no default value is supplied.
            get { return (bool)MalNode.GetParameter("enableAtfx"); }
        }

        public bool EnableHeaderEngineEvent
        {
            get { return (bool)MalNode.GetParameter("enableEvent"); }
        }

        public bool EnableHeaderEngineFeger
        {
            get { return (bool)MalNode.GetParameter("enableFeger"); }
        }

        public override void InitAfterUserCreate()
        {
			// The name is adjusted before base initialisation, and links are added only after both
			// steps have run.
			ModifyName(LoggerObject.NodeSearchMode.Local);
			base.InitAfterUserCreate();

            CustomLinkManager.AddLinks(MalNode, CustomLinkType.Dataset);
        }

		public override void InitAfterLoad()
        {
            // Links are rebuilt only after the base load step has run.
            base.InitAfterLoad();
			CustomLinkManager.AddLinks(MalNode, CustomLinkType.Dataset);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
			// Clean up children before deleting!
			CleanupBeforeUserDeleteForChildren();
			// Links and mail attachment references to this dataset are removed only after the
			// children have been cleaned up.
			CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.Dataset);
			MailAttachmentLogfile.DatasetDeleted(MalNode.MalSystem, MalNode.Name);
        }

        /// <summary>
        /// The @ prefix lets C# keywords serve as member names. Export writes these enums with
        /// ToString, so the written text is exactly default, internal, and so on.
        /// </summary>
        public enum ProtocolfilenameformatTypes { @default, withtriggernameandnumber }

        public enum MethodfilenameformatTypes { @default, withtriggernameandnumber }

        /// <summary>
        /// The private enums are used only by DoExport, to turn a stored byte into its text value.
        /// </summary>
        private enum EmbeddedconfigfileTypes { native, extracted, pure, native_and_extracted }

        public enum FileEncodingTypes { zip, dzi, zipenc, dzienc, fastenc }

        private enum LogfilelocationTypes { external, @internal }

        public enum StructureTypes { @default, plain }

        public enum DatafileCreationTypes
        {
            ondatasetbegin,
            onrecordingstart,
            ontrigger,
            onfirsttrigger,
            onfirsttriggerperrecording
        }

        public string DatasetAlias
        {
            // Reads the raw parameter without a default value, unlike the storage target
            // properties below.
            get { return MalNode.GetParameter("alias").ToString(); }
            set { MalNode.SetParameter("alias", value); }
        }

        /// <summary>
        /// not_used is pinned at 99 and marks an empty extra slot. Such a slot is skipped on export
        /// and ignored by the duplicate check.
        /// </summary>
        public enum StoragetargetMode { @internal, external, drivebay_left, drivebay_right, custom, not_used = 99 }

        public StoragetargetMode StorageTargetMode
        {
            get
            {
                // The stored value is a byte and is cast through byte to the enum; when the
                // parameter is unset, the primary slot falls back to internal.
                return (StoragetargetMode)(byte)MalNode.ReadParameterValue("storagetargetMode", (byte)StoragetargetMode.@internal);
            }
            set
            {
                MalNode.SetParameter("storagetargetMode", (byte)value);
            }
        }

        public string CustomStorageTarget
        {
            get
            {
                return MalNode.ReadParameterValue("storagetarget", string.Empty).ToString();
            }
            set
            {
                MalNode.SetParameter("storagetarget", value);
            }
        }

        /// <summary>
        /// The three Ext slots hold further storage targets. Each defaults to not_used, so an unset
        /// slot produces no export output and no duplicate warning.
        /// </summary>
        public StoragetargetMode StorageTargetModeExt1
        {
            get
            {
                return (StoragetargetMode)(byte)MalNode.ReadParameterValue("storagetargetModeExt1", (byte)StoragetargetMode.not_used);
            }
            set
            {
                MalNode.SetParameter("storagetargetModeExt1", (byte)value);
            }
        }

        /// <summary>
        /// This value is relevant in the checks and export only when StorageTargetModeExt1 is
        /// custom; it then holds the partition name.
        /// </summary>
        public string CustomStorageTargetExt1
        {
            get
            {
                return MalNode.ReadParameterValue("storagetargetExt1", string.Empty).ToString();
            }
            set
            {
                MalNode.SetParameter("storagetargetExt1", value);
            }
        }

        public StoragetargetMode StorageTargetModeExt2
        {
            get
            {
                return (StoragetargetMode)(byte)MalNode.ReadParameterValue("storagetargetModeExt2", (byte)StoragetargetMode.not_used);
            }
            set
            {
                MalNode.SetParameter("storagetargetModeExt2", (byte)value);
            }
        }

        public string CustomStorageTargetExt2
        {
            get
            {
                return MalNode.ReadParameterValue("storagetargetExt2", string.Empty).ToString();
            }
            set
            {
                MalNode.SetParameter("storagetargetExt2", value);
            }
        }

        public StoragetargetMode StorageTargetModeExt3
        {
            get
            {
                return (StoragetargetMode)(byte)MalNode.ReadParameterValue("storagetargetModeExt3", (byte)StoragetargetMode.not_used);
            }
            set
            {
                MalNode.SetParameter("storagetargetModeExt3", (byte)value);
            }
        }

        public string CustomStorageTargetExt3
        {
            get
            {
                return MalNode.ReadParameterValue("storagetargetExt3", string.Empty).ToString();
            }
            set
            {
                MalNode.SetParameter("storagetargetExt3", value);
            }
        }

        /// <summary>
        /// Called when the partition name changed.
        /// Renames references of other datasets (storage target).
        /// </summary>
        public static void PartitionNameChanged(IMalSystem malSystem, string previousName, string newName)
        {
            // Every dataset of the system is visited, and all four target name parameters are
            // passed on regardless of each slot's current mode.
            var datasets = Datasets.GetDatasetNodesOfSystem(malSystem);
            foreach (var dataset in datasets)
            {
                ((LoggerObject)dataset.Extension).UpdateParameterMemberName("storagetarget", previousName, newName);
                ((LoggerObject)dataset.Extension).UpdateParameterMemberName("storagetargetExt1", previousName, newName);
                ((LoggerObject)dataset.Extension).UpdateParameterMemberName("storagetargetExt2", previousName, newName);
                ((LoggerObject)dataset.Extension).UpdateParameterMemberName("storagetargetExt3", previousName, newName);
            }
        }

        public bool ValidateAddComponent(string typeName)
        {
            // Only the DLT file format is restricted: it may be added when the owning system's
            // type name is one of those listed. Every other component type is allowed.
            if (typeName == "Dataset FileFormat DLT")
            {
                switch (((IMalNode)MalNode.MalSystem).TypeName)
                {
                    case "SystemLoggerBarros":
                    case "SystemLoggerBarros20":
                    case "SystemLoggerArcos10":
                    case "SystemLoggerArcos15":
                    case "SystemLoggerUcrosXl":
                    case "SystemLoggerUcrosXlLin":
                        return true;
                    default:
                        return false;
                }
            }
            return true;
        }

        public void NotificationPropertyActive(bool newValue)
        {
            // Activating or deactivating the dataset switches its custom links on or off to match
            // newValue.
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.Dataset, newValue);
        }

        public override string ValidationPropertyName(string newName)
        {
            // Names must be unique across sibling Dataset and DatasetRingbuffer nodes together.
            // Siblings of other types may share the name.
            if (MalNode.ParentMalNode.ChildMalNodeList.Any(x => (x.Extension is Dataset || x.Extension is DatasetRingbuffer) && x.Name == newName))
            {
                return Resources.ErrorNotAllowedEqualNames;
            }

            return base.ValidationPropertyName(newName);
        }

        public void NotificationPropertyName(string newName)
        {
            // PreviousName and PreviousReference still hold the old values here, so each receiver
            // can map old to new. The rename goes to signals, custom links and mail attachments,
            // and then to operand references in notifications and formula scripts.
            Signal.DatasetNameChanged(MalNode.MalSystem, PreviousName, newName);
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.Dataset);
            MailAttachmentLogfile.DatasetNameChanged(MalNode.MalSystem, PreviousName, newName);

            var datasetReferenceChangedEventArgs = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);
            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, datasetReferenceChangedEventArgs);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, datasetReferenceChangedEventArgs);
        }

        #region ISupportSubConfig implementation

        private void OnChangeMDF4xIntoATFX(IMalNode atfxNode, IMalNode mdf4xNode)
        {
            // Signal groups are collected one level below each Timelog child and flattened across
            // all timelogs of the file format node.
            var atfxTimelogs = atfxNode.ChildMalNodeList.Where(x => x.Extension is Timelog)
                .SelectMany(timelog => timelog.ChildMalNodeList).Where(x => x.Extension is TimelogSignalGroup).ToList();
            var mdf4xTimelogs = mdf4xNode.ChildMalNodeList.Where(x => x.Extension is Timelog)
                .SelectMany(timelog => timelog.ChildMalNodeList).Where(x => x.Extension is TimelogSignalGroup).ToList();

            if (!mdf4xTimelogs.Any() || !atfxTimelogs.Any())
            {
                // No signal groups found, nothing to do
                return;
            }

            // Merge all channel links into the first Atfx signal group
            double storageRate = 0.001;
            // storageRate starts at 0.001 and grows to the largest channel storage rate. For
            // example, channels at 0.01 and 0.1 give 0.1, and if every rate is below 0.001 the
            // value stays at 0.001.
            foreach (var mdf4xTimelog in mdf4xTimelogs)
            {
                foreach (var signal in mdf4xTimelog.ChildMalNodeList)
                {
                    double tmpStoreRate = ((TimelogSignalGroupChannelLink)signal.Extension).StorageRate;
                    if (tmpStoreRate > storageRate)
                    {
                        storageRate = tmpStoreRate;
                    }
                    // Channel links are copied only when there are several MDF 4.x signal groups.
                    // With exactly one group, only its storage rate is taken over.
                    if (mdf4xTimelogs.Count > 1)
                    {
                        // A channel whose name already exists in the first ATFX group is not added
                        // again, so the merge creates no duplicate names.
                        if (atfxTimelogs[0].ChildMalNodeList.Find(x => x.Name == signal.Name) == null)
                        {
                            IMalNode mn = atfxTimelogs[0].AddComponent(signal.TypeName);
                            // If AddComponent returns null the channel is skipped; otherwise the
                            // new link points at the same channel as the source link.
                            if(mn != null)
                            {
                                ((IMalChannelLink)mn).LinkedChannel = ((IMalChannelLink)signal).LinkedChannel;
                            }
                        }
                    }
                }
            }

            // The merged rate and StorageMode 0 are stored on the first ATFX signal group, and the
            // merge is reported on its parent timelog.
            atfxTimelogs[0].SetParameter("StorageRate", storageRate);
            atfxTimelogs[0].SetParameter("StorageMode", 0);
            atfxTimelogs[0].ParentMalNode.AddStatusInformation(Resources.InformationTimelogSignalGroupsMerged);

            // Trigger groups are fetched by type name, unlike the signal groups above, which are
            // gathered level by level.
            var atfxTimelogTriggers = atfxNode.GetChildListOfType("TimelogTriggerGroup", true);
            var mdf4xTimelogTriggers = mdf4xNode.GetChildListOfType("TimelogTriggerGroup", true);
            if (!mdf4xTimelogTriggers.Any() || !atfxTimelogTriggers.Any())
            {
                // No trigger groups found, nothing to do
                return;
            }

            // storageRate is not reset here, so the trigger group rate becomes the maximum over
            // the channel rates above and all MDF 4.x trigger group rates. For example, channels
            // at 0.1 and trigger groups at 0.05 still give 0.1.
            foreach (var mdf4xTimelogTrigger in mdf4xTimelogTriggers)
            {
                double tmpStoreRate = ((TimelogTriggerGroup)mdf4xTimelogTrigger.Extension).StorageRate;
                if (tmpStoreRate > storageRate)
                {
                    storageRate = tmpStoreRate;
                }
                foreach (var newTriggerLink in mdf4xTimelogTrigger.ChildMalNodeList)
                {
                    // Merge the active state into the matching trigger link of the first trigger group node
                    var atfxTriggerLinkNode = atfxTimelogTriggers[0].ChildMalNodeList.Find(x => x.Name == newTriggerLink.Name);
                    // Trigger links are matched by name; an MDF 4.x link with no ATFX counterpart
                    // is not copied.
                    if (atfxTriggerLinkNode != null)
                    {
                        var atfxTriggerLink = atfxTriggerLinkNode.Extension as TimelogTriggerGroupLink;
                        var mdf4xTriggerLink = newTriggerLink.Extension as TimelogTriggerGroupLink;
                        if (atfxTriggerLink != null && mdf4xTriggerLink != null)
                        {
                            // The OR keeps a link active if it was active on either side, so the
                            // merge never deactivates an ATFX trigger link.
                            atfxTriggerLink.LinkActive |= mdf4xTriggerLink.LinkActive;
                        }
                    }
                }
            }

            // Same finish as for the signal groups, applied to the first ATFX trigger group with
            // the combined rate.
            atfxTimelogTriggers[0].SetParameter("StorageRate", storageRate);
            atfxTimelogTriggers[0].SetParameter("StorageMode", 0);
            atfxTimelogTriggers[0].ParentMalNode.AddStatusInformation(Resources.InformationTimelogTriggerGroupsMerged);
        }

        public void OnChangeNotification(IMalNode newItem, IMalNode oldItem)
        {
            // Only the case of ATFX replacing MDF 4.0 or 4.1 is handled; newItem is passed as the
            // ATFX node and oldItem as the MDF node.
            if (newItem.Extension is DatasetFileFormatAtfx &&
                (oldItem.Extension is DatasetFileFormatMdf40 || oldItem.Extension is DatasetFileFormatMdf41))
            {
                OnChangeMDF4xIntoATFX(newItem, oldItem);
            }
        }

        #endregion

        public void ModificationParameterStoragetargetMode(System.Collections.IList enumValues)
        {
            // Without a system the list is left unchanged.
            if (MalNode.MalSystem == null)
            {
                return;
            }
            switch (((IMalNode)MalNode.MalSystem).TypeName)
            {
                case "SystemLoggerBarros":
                case "SystemLoggerBarros20":
                    // The higher index is removed first so that the lower index still points at
                    // the intended entry.
                    enumValues.RemoveAt(3);
                    enumValues.RemoveAt(2);
                    break;
                default:
                    enumValues.RemoveAt(5);
                    enumValues.RemoveAt(4);
                    break;
            }
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IMalNode ShowStorageTargetSelection(IMalNode[] nodes)
        {
            // All four slots open the same partition selection and differ only in which parameter
            // receives the choice.
            return DoPartitionSelection(nodes, "storagetarget");
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IMalNode ShowStorageTargetSelectionExt1(IMalNode[] nodes)
        {
            return DoPartitionSelection(nodes, "storagetargetExt1");
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IMalNode ShowStorageTargetSelectionExt2(IMalNode[] nodes)
        {
            return DoPartitionSelection(nodes, "storagetargetExt2");
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IMalNode ShowStorageTargetSelectionExt3(IMalNode[] nodes)
        {
            return DoPartitionSelection(nodes, "storagetargetExt3");
        }

        public ConfigurationState CheckDatasetAliasUnique()
        {
            var overallResult = ConfigurationState.Ok;

            var aliasNotUnique = false;
            // An empty alias counts as unique. The count includes this node itself, so a count
            // above 1 means another sibling Dataset or DatasetRingbuffer has the same alias.
            if (!string.IsNullOrEmpty(DatasetAlias))
            {
                aliasNotUnique = MalNode.ParentMalNode.ChildMalNodeList.Count(
                    x => (x.Extension is Dataset && ((Dataset) x.Extension).DatasetAlias == DatasetAlias) ||
                        (x.Extension is DatasetRingbuffer && ((DatasetRingbuffer) x.Extension).DatasetAlias == DatasetAlias)) > 1;
            }
            // The flag is passed on whether or not the alias clashes.
            overallResult |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningDatasetAliasUnique, Resources.WarningDatasetAliasUnique, aliasNotUnique);

            return overallResult;
        }

        /// <summary>
        /// This method is static so it can be reused with any node and IStorageTarget pair; the
        /// warnings are set on the LoggerObject behind malNode.
        /// </summary>
        public static ConfigurationState CheckStorageTarget(IMalNode malNode, IStorageTarget storeExt)
        {
            var overallResult = ConfigurationState.Ok;

            bool customTargetLabelEmpty = false;
            bool partitionDoesNotExist = false;
            bool partitionDisabled = false;
            var partitionName = string.Empty;

            // Every DiskPartition of the system is a candidate target for the custom names.
            List<IMalNode> partitions = ((IMalNode)malNode.MalSystem).GetChildListOfType("DiskPartition", true);

            var logger = (LoggerObject)malNode.Extension;

            // Slots are checked in order, and the search stops at the first custom slot for which
            // CheckPartitionReference returns a name, so the warning text names that partition.
            // The three flags are passed by ref and shared by every call made.
            if (storeExt.StorageTargetMode == StoragetargetMode.custom)
            {
                partitionName = Helper.CheckPartitionReference(storeExt.CustomStorageTarget, partitions, ref customTargetLabelEmpty, ref partitionDoesNotExist, ref partitionDisabled);
            }
            if (string.IsNullOrEmpty(partitionName) && storeExt.StorageTargetModeExt1 == StoragetargetMode.custom)
            {
                partitionName = Helper.CheckPartitionReference(storeExt.CustomStorageTargetExt1, partitions, ref customTargetLabelEmpty, ref partitionDoesNotExist, ref partitionDisabled);
            }
            if (string.IsNullOrEmpty(partitionName) && storeExt.StorageTargetModeExt2 == StoragetargetMode.custom)
            {
                partitionName = Helper.CheckPartitionReference(storeExt.CustomStorageTargetExt2, partitions, ref customTargetLabelEmpty, ref partitionDoesNotExist, ref partitionDisabled);
            }
            if (string.IsNullOrEmpty(partitionName) && storeExt.StorageTargetModeExt3 == StoragetargetMode.custom)
            {
                partitionName = Helper.CheckPartitionReference(storeExt.CustomStorageTargetExt3, partitions, ref customTargetLabelEmpty, ref partitionDoesNotExist, ref partitionDisabled);
            }

            // All three warnings are passed their flags on every check, including flags left
            // false.
            overallResult |= logger.ManageWarningStatus(LoggerObject.UniqueStatusId.WarningMissingCustomStorageLabel, Resources.WarningMissingCustomStorageLabel, customTargetLabelEmpty);
            overallResult |= logger.ManageWarningStatus(LoggerObject.UniqueStatusId.WarningPartitionNotExisting, string.Format(Resources.WarningPartitionNotExisting, partitionName), partitionDoesNotExist);
            overallResult |= logger.ManageWarningStatus(LoggerObject.UniqueStatusId.WarningPartitionReferenceInActive, Resources.WarningPartitionReferenceInActive, partitionDisabled);

            // check that no storage target is duplicated
            var duplicateStorageTarget = false;
            // The two lists share slot order: index 0 is the primary target and indexes 1 to 3 are
            // the Ext slots.
            var customStorageTargets = new List<string>() { storeExt.CustomStorageTarget, storeExt.CustomStorageTargetExt1, storeExt.CustomStorageTargetExt2, storeExt.CustomStorageTargetExt3 };
            List<StoragetargetMode> storageTargets = new List<StoragetargetMode>() { storeExt.StorageTargetMode, storeExt.StorageTargetModeExt1, storeExt.StorageTargetModeExt2, storeExt.StorageTargetModeExt3 };
            // Every pair of slots is compared once. Two equal non-custom modes clash, for example
            // internal twice. Two custom slots clash only when they hold the same name, so A and A
            // clash but A and B do not. not_used slots never clash.
            for (int i = 0; i < storageTargets.Count; i++)
            {
                for (int j = i + 1; j < storageTargets.Count; j++)
                {
                    if (storageTargets[i] == storageTargets[j] && storageTargets[i] != StoragetargetMode.not_used)
                    {
                        if (storageTargets[i] == StoragetargetMode.custom)
                        {
                            if (customStorageTargets[i] == customStorageTargets[j])
                            {
                                duplicateStorageTarget = true;
                            }
                        }
                        else
                        {
                            duplicateStorageTarget = true;
                        }
                    }
                }
            }
            overallResult |= logger.ManageWarningStatus(LoggerObject.UniqueStatusId.WarningDuplicateStorageTarget, Resources.WarningDuplicateStorageTarget, duplicateStorageTarget);

            return overallResult;
        }

        public ConfigurationState CheckStorageTarget()
        {
            return CheckStorageTarget(MalNode, this);
        }

		public override ConfigurationState CheckConfiguration()
		{
            var overallResult = ConfigurationState.Ok;
			overallResult |= CheckDatasetAliasUnique();
            // All three checks run and their results are combined, even when an earlier check has
            // already found a problem.
            overallResult |= CheckStorageTarget();
			overallResult |= CheckTriggerConfiguration();

		    return overallResult;
		}

        #region Export methods

        public static void DoTryExportStorageTargetMode(DatalogConfigurationWriter iw, StoragetargetMode mode, string customStorageTarget)
        {
            // A not_used slot writes nothing. A custom slot writes its partition name and any
            // other mode writes its enum name, so one storagetarget parameter is written per used
            // slot.
            if (mode != StoragetargetMode.not_used)
            {
                iw.WriteParameter("storagetarget", mode == StoragetargetMode.custom ? customStorageTarget : mode.ToString(), DatalogParameterType.String);
            }
        }

        public static void DoExport(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // Nothing is written for a null node, a null or empty list, a node that is not a
            // Dataset, or a dataset whose CanExport returns false.
            if (datasetNode == null || nodes == null || nodes.Count == 0)
            {
                return;
            }

            if (!(datasetNode.Extension is Dataset))
            {
                // MAL extension type mismatch
                return;
            }
            var dataset = (datasetNode.Extension as Dataset);
            if (!dataset.CanExport())
            {
                return;
            }

            datasetNode.SetCurrentOperation(Resources.CurrentOperationExportingDatasets);

            // Dataset open tag

            iw.WriteOpenTag("dataset");

            // export dataset settings
            iw.WriteOpenTag("settings");
            // The name goes through placeholder replacement before export, while the alias is
            // written as stored.
            iw.WriteParameter("name", DatasetProjectSettings.ReplaceParameterPlaceholders(datasetNode, datasetNode.Name), DatalogParameterType.String);
            iw.WriteParameter("alias", datasetNode, DatalogParameterType.StringWithoutInvComma);
            // Stored bytes are cast to the enums declared above and written by member name; a byte
            // that matches no member would be written as its number by ToString.
            iw.WriteParameter("type", ((FileEncodingTypes)(byte)datasetNode.GetParameter("type")).ToString(), DatalogParameterType.StringWithoutInvComma);
            // The trigger settings are written inside the settings element, between type and
            // logfilelocation.
            dataset.DoExportTriggerConfig(iw);
            iw.WriteParameter("logfilelocation", ((LogfilelocationTypes)(byte)datasetNode.GetParameter("logfilelocation")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("embeddedconfigfile", ((EmbeddedconfigfileTypes)(byte)datasetNode.GetParameter("embeddedconfigfile")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("methodfilenameformat", ((MethodfilenameformatTypes)(byte)datasetNode.GetParameter("methodfilenameformat")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("protocolfilenameformat", ((ProtocolfilenameformatTypes)(byte)datasetNode.GetParameter("protocolfilenameformat")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("structure", ((StructureTypes)(byte)datasetNode.GetParameter("structure")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("ziponclose", datasetNode, DatalogParameterType.YesNo);
            iw.WriteParameter("appendendtime", datasetNode, DatalogParameterType.YesNo);
            iw.WriteParameter("compressionlevel", datasetNode, DatalogParameterType.Integer);
            // Up to four storagetarget parameters follow, in slot order.
            DoTryExportStorageTargetMode(iw, dataset.StorageTargetMode, dataset.CustomStorageTarget);
            DoTryExportStorageTargetMode(iw, dataset.StorageTargetModeExt1, dataset.CustomStorageTargetExt1);
            DoTryExportStorageTargetMode(iw, dataset.StorageTargetModeExt2, dataset.CustomStorageTargetExt2);
            DoTryExportStorageTargetMode(iw, dataset.StorageTargetModeExt3, dataset.CustomStorageTargetExt3);
            iw.WriteCloseTag("settings");

            // export local includes
            Includes.DoExportLocalIncludes(iw, datasetNode, nodes);

            // export metadata
            DoExportMetadata(iw, datasetNode, nodes);

            // export destinations
            DoExportDestinations(iw, datasetNode, nodes);

            // export header engines
            iw.WriteOpenTag("headerengines");
            // The headerengines element is always written, and is left empty when no engine is
            // enabled. Each enabled engine gets its own child element.
            if (dataset.EnableHeaderEngineAtfx)
            {
                iw.WriteOpenTag("atfx");
                iw.WriteParameter("implicit_method_names", datasetNode, DatalogParameterType.Bool);
                iw.WriteParameter("relative_timestamp_interpretation", datasetNode, DatalogParameterType.Bool);
                iw.WriteCloseTag("atfx");
            }
            if (dataset.EnableHeaderEngineEvent)
            {
                iw.WriteOpenTag("event");
                // Event and feger flags are stored under suffixed parameter names and written
                // under the shared short names.
                iw.WriteParameter("triggers", datasetNode.GetParameter("triggersEvent"), DatalogParameterType.Bool);
                iw.WriteParameter("methods", datasetNode.GetParameter("methodsEvent"), DatalogParameterType.Bool);
                iw.WriteParameter("system", datasetNode.GetParameter("systemEvent"), DatalogParameterType.Bool);
                iw.WriteParameter("user", datasetNode.GetParameter("userEvent"), DatalogParameterType.Bool);
                iw.WriteParameter("events", datasetNode.GetParameter("eventsEvent"), DatalogParameterType.Bool);
                iw.WriteCloseTag("event");
            }
            if (dataset.EnableHeaderEngineFeger)
            {
                iw.WriteOpenTag("feger");
                iw.WriteParameter("triggers", datasetNode.GetParameter("triggersFeger"), DatalogParameterType.Bool);
                iw.WriteParameter("methods", datasetNode.GetParameter("methodsFeger"), DatalogParameterType.Bool);
                iw.WriteParameter("system", datasetNode.GetParameter("systemFeger"), DatalogParameterType.Bool);
                iw.WriteParameter("user", datasetNode.GetParameter("userFeger"), DatalogParameterType.Bool);
                iw.WriteParameter("events", datasetNode.GetParameter("eventsFeger"), DatalogParameterType.Bool);
                // The variables flag exists only for the feger engine.
                iw.WriteParameter("variables", datasetNode.GetParameter("variables"), DatalogParameterType.Bool);
                iw.WriteCloseTag("feger");
            }
            iw.WriteCloseTag("headerengines");

            // export datafiles
            DoExportDatafiles(iw, datasetNode, nodes);

            // export methods
            DoExportMethods(iw, datasetNode, nodes);

            // Dataset close tag

            iw.WriteCloseTag("dataset");
        }

        public static void DoExportDestinations(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // Only the first network destinations node found under this dataset is exported.
            IMalNode networkDestinations = nodes.Find(x => x.GetAncestorOfType("Dataset") == datasetNode && x.Extension is DatasetNetworkDestinations);
            if(networkDestinations != null)
            {
                ((DatasetNetworkDestinations)networkDestinations.Extension).DoExport(iw);
            }
        }

        private static void DoExportMethods(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            iw.WriteOpenTag("methods");

            // Nodes are selected by their Dataset ancestor, so methods nested below intermediate
            // nodes are included as well.
            var methodNodes = nodes.Where(x => x.GetAncestorOfType("Dataset") == datasetNode).ToList();
            if (methodNodes.Count > 0)
            {
                // Output is grouped by method type in this fixed order, not in node order; nodes
                // of types not listed here are not written.
                methodNodes.Where(x => x.Extension is Timelog).ForEach(x => ((Timelog)x.Extension).DoExport(iw, nodes));
                methodNodes.Where(x => x.Extension is BusTrace).ForEach(x => ((BusTrace)x.Extension).DoExport(iw, nodes));
                methodNodes.Where(x => x.Extension is EthTrace).ForEach(x => ((EthTrace)x.Extension).DoExport(iw, nodes));
                methodNodes.Where(x => x.Extension is DatasetVideo).ForEach(x => ((DatasetVideo)x.Extension).DoExport(iw, nodes));
                methodNodes.Where(x => x.Extension is DatasetGpxGroup).ForEach(x => ((DatasetGpxGroup)x.Extension).DoExport(iw));
                methodNodes.Where(x => x.Extension is DatasetAudio).ForEach(x => ((DatasetAudio)x.Extension).DoExport(iw));
                methodNodes.Where(x => x.Extension is DatasetLantavioMinMax).ForEach(x => ((DatasetLantavioMinMax)x.Extension).DoExport(iw, nodes));
                methodNodes.Where(x => x.Extension is Classification).ForEach(x => ((Classification)x.Extension).DoExport(iw, nodes));
                methodNodes.Where(x => x.Extension is DatasetJ1939Dm1Log).ForEach(x => ((DatasetJ1939Dm1Log)x.Extension).DoExport(iw));
                methodNodes.Where(x => x.Extension is DatasetDlt).ForEach(x => ((DatasetDlt)x.Extension).DoExport(iw));
                methodNodes.Where(x => x.Extension is EventWriter).ForEach(x => ((EventWriter)x.Extension).DoExport(iw, nodes));
                methodNodes.Where(x => x.Extension is ProtocolDiagnosticTrace).ForEach(x => ((ProtocolDiagnosticTrace)x.Extension).DoExport(iw, nodes));
            }

            iw.WriteCloseTag("methods");
        }

        public static void DoExportMetadata(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // Metadata comes from three sources: settings directly under this dataset, settings
            // whose parent is the Logger system, and the dataset's special comment nodes.
            var projectSettingsNodes = nodes.Where(x => x.TypeName == "DatasetProjectSettings" && 
                x.ParentMalNode == datasetNode).ToList();
            var untemplatedProjectSettingsNodes = nodes.Where(x => x.TypeName == "DatasetProjectSettings" &&
                x.ParentExtension is Logger).ToList();
            var datasetSpecialProjectSettingsNodes = Datasets.GetAllSpecialDatasetCommentNodesOfDataset(datasetNode);

            // The metadata and comments elements are written only when at least one source has a
            // node.
            if (projectSettingsNodes.Count > 0 || untemplatedProjectSettingsNodes.Count > 0 || datasetSpecialProjectSettingsNodes.Count > 0)
            {
                iw.WriteOpenTag("metadata");
                iw.WriteOpenTag("comments");

                var performedFeger = false;
                // Logger-level settings come first. Only the first feger template is written and
                // later ones are skipped, and edr templates are left out here.
                foreach (IMalNode projectSettingsNodeTmp in untemplatedProjectSettingsNodes)
                {
                    if (((DatasetProjectSettings)projectSettingsNodeTmp.Extension).IsTemplateFeger())
                    {
                        if (performedFeger)
                        {
                            continue;
                        }
                        performedFeger = true;
                    }
                    if (((DatasetProjectSettings)projectSettingsNodeTmp.Extension).IsTemplateEdr())
                    {
                        continue;
                    }
                    ((DatasetProjectSettings)projectSettingsNodeTmp.Extension).DoExportForDataset(iw, datasetNode);
                }

                var performedEdr = false;
                // Dataset-level settings mirror the rule above: only the first edr template is
                // written, and feger templates are skipped.
                foreach (IMalNode projectSettingsNodeTmp in projectSettingsNodes)
                {
                    if (((DatasetProjectSettings)projectSettingsNodeTmp.Extension).IsTemplateEdr())
                    {
                        if (performedEdr)
                        {
                            continue;
                        }
                        performedEdr = true;
                    }
                    if (((DatasetProjectSettings)projectSettingsNodeTmp.Extension).IsTemplateFeger())
                    {
                        continue;
                    }
                    ((DatasetProjectSettings)projectSettingsNodeTmp.Extension).DoExportForDataset(iw, datasetNode);
                }

                foreach (var datasetSpecialProjectSettingsNodeTmp in datasetSpecialProjectSettingsNodes)
                {
                    DatasetSpecialProjectSettings extension = (DatasetSpecialProjectSettings)datasetSpecialProjectSettingsNodeTmp.Extension;
                    var parentCommentGroupName = string.Empty;
                    // A special comment node is written only when its parent is not a special
                    // settings group with a non-empty CommentParent.
                    if (datasetSpecialProjectSettingsNodeTmp.ParentMalNode != null)
                    {
                        var tmpSpecialProjectSettingsGroup = datasetSpecialProjectSettingsNodeTmp.ParentMalNode.Extension as DatasetSpecialProjectSettingsGroup;
                        if (tmpSpecialProjectSettingsGroup != null)
                        {
                            parentCommentGroupName = tmpSpecialProjectSettingsGroup.CommentParent;
                        }
                    }

                    if (string.IsNullOrEmpty(parentCommentGroupName))
                        // E.g. 'comment_exchange' Datasets are not referenced in the dataset childs but are exported in a separate positional settings list
                    {
                        extension.DoExport(iw);
                    }
                }

                iw.WriteCloseTag("comments");
                iw.WriteCloseTag("metadata");
            }
        }

        public static void DoExportDatafiles(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            iw.WriteOpenTag("datafiles");

            // Export all FRFs and all FRFGs
            foreach (var datafileNode in nodes.Where(x => x.Extension is DatasetFileFormatBase && x.ParentMalNode == datasetNode).ToList())
            {
                // A direct child file format is written if it is raw, has no children, or has at
                // least one method child that can export. A file format whose children include no
                // exportable method is left out.
                if (datafileNode.Extension is DatasetFileFormatRaw || datafileNode.ChildMalNodeList.Count == 0 || 
                    datafileNode.ChildMalNodeList.Any(x => x.Extension is IMethod && ((LoggerObject)x.Extension).CanExport()))
                {
                    var tmp = datafileNode.Extension as LoggerObject;
                    // File format extensions that are not a LoggerObject are skipped.
                    if (tmp != null)
                    {
                        tmp.DoExport(iw);
                    }
                }
            }

            iw.WriteCloseTag("datafiles");
        }

        private static void DoExportMethodExtensions(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // Called only from DoExportDatasetExtension, after the methods element has been
            // written.
            iw.WriteOpenTag("method_extensions");

            Timelog.DoSubConfigExportTimelogExtensions(iw, datasetNode, nodes);
            BusTraceBase.DoSubConfigExportTraceExtensions(iw, datasetNode, nodes);
            DatasetLantavioMinMax.DoSubConfigExportMinMaxExtensions(iw, datasetNode, nodes);
            Classification.DoSubConfigExportClassificationExtensions(iw, datasetNode, nodes);

            iw.WriteCloseTag("method_extensions");
        }

        public static void DoExportDatasetExtension(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            if (datasetNode == null || nodes == null || nodes.Count == 0)
            {
                return;
            }

            // the dataset extension is only used by the logger
            if (!(((IMalNode)datasetNode.MalSystem).Extension is Logger))
            {
                // no logger system
                return;
            }

            // Unlike DoExport, this writes no settings, metadata, destinations or header engines,
            // and it adds method_extensions after methods.
            iw.WriteOpenTag("dataset_extension");

            // export dataset name / alias
            var datasetAlias = datasetNode.ReadParameterValue("alias", string.Empty).ToString();
            // The alias replaces the name only when the Logger system refers to datasets by alias
            // and this dataset has an alias; otherwise the placeholder-resolved name is written.
            if (((Logger) ((IMalNode)datasetNode.MalSystem).Extension).ReferenceViaAlias && !string.IsNullOrEmpty(datasetAlias))
            {
                iw.WriteParameter("dataset_alias", datasetAlias, DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("name", DatasetProjectSettings.ReplaceParameterPlaceholders(datasetNode, datasetNode.Name), DatalogParameterType.String);
            }

            // export datafiles
            DoExportDatafiles(iw, datasetNode, nodes);

            // export methods
            DoExportMethods(iw, datasetNode, nodes);

            // export method extensions
            DoExportMethodExtensions(iw, datasetNode, nodes);

            iw.WriteCloseTag("dataset_extension");
        }

        #endregion
    }
}
