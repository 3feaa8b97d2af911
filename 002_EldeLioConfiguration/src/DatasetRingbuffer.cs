/*
 * Logger dataset that records in endless mode. It keeps a primary storage target and three extra
 * ones as node parameters. On load, it swaps child file-format components for their
 * ringbuffer-specific variants. Creation, load, rename and delete keep the dataset custom links,
 * signal names and mail attachments in step. Checks combine alias uniqueness, storage target and
 * trigger state. Export writes a settings block followed by includes, metadata, destinations, data
 * files and methods. The dataset-extension export instead refers to the dataset by alias or name
 * and adds method extensions.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using DevExpress.Utils.Extensions;

using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace EldeLio
{
    public class DatasetRingbuffer
        : TriggerConfigWithStartStop,
        IStorageTarget,
        ITriggerConfiguration,
        IPatchAfterLoad,
        ISupportSubConfig
    {
        /// <summary>
        /// The trigger base is given the parameter names for mode, start and stop, and trigger
        /// selection is set to selectable.
        /// </summary>
        public DatasetRingbuffer()
            : base("triggerMode", "start", "stop", null, null, TriggerSelectionOptions.Selectable)
        {
        }

        public override void InitAfterUserCreate()
        {
            // The name is made unique locally, and the stop trigger is described as a pause,
            // before the base init and link registration run.
            ModifyName(NodeSearchMode.Local);
            StopTriggerDescription = Resources.PauseTrigger;
            base.InitAfterUserCreate();
            // Dataset links are registered both after user creation and after load, so either path
            // leaves the node linked.
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.Dataset);
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.Dataset);
        }

        public override void CleanupBeforeUserDelete()
        {
            // Children are cleaned up first. Then the dataset links and any mail attachment
            // entries that refer to this dataset name are removed.
            CleanupBeforeUserDeleteForChildren();
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.Dataset);
            MailAttachmentLogfile.DatasetDeleted(MalNode.MalSystem, MalNode.Name);
        }

        public bool PatchingDone { get; private set; }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // An index loop is used because the entry at position n is read again after its
            // component is changed.
            for (int n = 0; n < MalNode.ChildMalNodeList.Count; ++n)
            {
                var child = MalNode.ChildMalNodeList[n];
                // The name is saved before the change and written back afterwards, so the swapped
                // child keeps the user's name.
                var name = child.Name;

                // Each matching type id maps to a ringbuffer-specific file-format component. Any
                // other id hits continue and skips the rename.
                switch (child.TypeId)
                {
                    case "31434145-0014-000C-3143-414520202020":
                        MalNode.ChangeComponent(child, "DatasetRingbuffer FileFormat AVI");
                        break;
                    case "31434145-0014-0015-3143-414520202020":
                        MalNode.ChangeComponent(child, "DatasetRingbuffer FileFormat PCAP");
                        break;
                    case "31434145-0014-0009-3143-414520202020":
                        MalNode.ChangeComponent(child, "DatasetRingbuffer FileFormat Vector BLF");
                        break;
                    case "31434145-0014-0008-3143-414520202020":
                        MalNode.ChangeComponent(child, "DatasetRingbuffer FileFormat Vector ASCII");
                        break;
                    case "31434145-0014-000A-3143-414520202020":
                        MalNode.ChangeComponent(child, "DatasetRingbuffer FileFormat Vector ASCII Compressed");
                        break;
                    default:
                        continue;
                }

                // The list entry is re-read by index instead of through child, so the saved name
                // goes to whatever node now sits at that position.
                MalNode.ChildMalNodeList[n].Name = name;
            }

            // Set after the whole child list has been walked, including when no child matched.
            PatchingDone = true;
        }

        public string DatasetAlias
        {
            get
            {
                return MalNode.GetParameter("alias").ToString();
            }

            set
            {
                MalNode.SetParameter("alias", value);
            }
        }

        public Dataset.StoragetargetMode StorageTargetMode
        {
            get
            {
                // The stored byte is cast back to the enum. When the parameter is absent, the
                // primary target defaults to internal, while each Ext target defaults to not_used.
                return (Dataset.StoragetargetMode)
                    (byte)MalNode.ReadParameterValue("storagetargetMode", (byte)Dataset.StoragetargetMode.@internal);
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

        public Dataset.StoragetargetMode StorageTargetModeExt1
        {
            get
            {
                return (Dataset.StoragetargetMode)
                    (byte)MalNode.ReadParameterValue("storagetargetModeExt1", (byte)Dataset.StoragetargetMode.not_used);
            }

            set
            {
                MalNode.SetParameter("storagetargetModeExt1", (byte)value);
            }
        }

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

        public Dataset.StoragetargetMode StorageTargetModeExt2
        {
            get
            {
                return (Dataset.StoragetargetMode)
                    (byte)MalNode.ReadParameterValue("storagetargetModeExt2", (byte)Dataset.StoragetargetMode.not_used);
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

        public Dataset.StoragetargetMode StorageTargetModeExt3
        {
            get
            {
                return (Dataset.StoragetargetMode)
                    (byte)MalNode.ReadParameterValue("storagetargetModeExt3", (byte)Dataset.StoragetargetMode.not_used);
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

        public override string ValidationPropertyName(string newName)
        {
            // The new name is rejected when any sibling that is a Dataset or a DatasetRingbuffer
            // already has it; other sibling types may share the name.
            if (MalNode.ParentMalNode.ChildMalNodeList.Any(x => (x.Extension is Dataset || x.Extension is DatasetRingbuffer) && x.Name == newName))
            {
                return Resources.ErrorNotAllowedEqualNames;
            }

            return base.ValidationPropertyName(newName);
        }

        public void NotificationPropertyName(string newName)
        {
            // PreviousName still holds the old name here, so signals and mail attachments can be
            // moved from the old name to the new one before the links are renamed.
            Signal.DatasetNameChanged(MalNode.MalSystem, PreviousName, newName);
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.Dataset);
            MailAttachmentLogfile.DatasetNameChanged(MalNode.MalSystem, PreviousName, newName);
        }

        public void ModificationParameterStoragetargetMode(IList enumValues)
        {
            // Entries are removed from the highest index down, so earlier positions do not shift.
            // For the two listed system types, entries 2 and 3 go; for every other system type,
            // entries 4 and 5 go. The list must hold at least six entries.
            string sysTypeName = ((IMalNode)MalNode.MalSystem).TypeName;
            if (sysTypeName == "SystemLoggerBarros" || sysTypeName == "SystemLoggerBarros20")
            {
                enumValues.RemoveAt(3);
                enumValues.RemoveAt(2);
            }
            else
            {
                enumValues.RemoveAt(5);
                enumValues.RemoveAt(4);
            }
        }

        [ExcludeFromCodeCoverage]
        public IMalNode ShowStorageTargetSelection(IMalNode[] nodes)
        {
            // Each selection writes its choice into the matching storage target parameter.
            return DoPartitionSelection(nodes, "storagetarget");
        }

        [ExcludeFromCodeCoverage]
        public IMalNode ShowStorageTargetSelectionExt1(IMalNode[] nodes)
        {
            return DoPartitionSelection(nodes, "storagetargetExt1");
        }

        [ExcludeFromCodeCoverage]
        public IMalNode ShowStorageTargetSelectionExt2(IMalNode[] nodes)
        {
            return DoPartitionSelection(nodes, "storagetargetExt2");
        }

        [ExcludeFromCodeCoverage]
        public IMalNode ShowStorageTargetSelectionExt3(IMalNode[] nodes)
        {
            return DoPartitionSelection(nodes, "storagetargetExt3");
        }

        public ConfigurationState CheckDatasetAliasUnique()
        {
            ConfigurationState iCheckState = ConfigurationState.Ok;
            bool hasDuplicateAlias = false;
            // An empty alias is never flagged.
            if (!string.IsNullOrEmpty(DatasetAlias))
            {
                // The count includes this node, so a result above one means another sibling shares
                // the alias. For siblings with aliases a, a, b, the count for a is 2 and gets
                // flagged. The && operators bind tighter than ||, which keeps the type check
                // paired with its own alias read.
                hasDuplicateAlias = MalNode.ParentMalNode.ChildMalNodeList.Count(x => x.Extension is Dataset && ((Dataset)x.Extension).DatasetAlias == DatasetAlias ||
                                                                                       x.Extension is DatasetRingbuffer && ((DatasetRingbuffer)x.Extension).DatasetAlias == DatasetAlias) > 1;
            }

            return iCheckState | ManageWarningStatus(UniqueStatusId.WarningDatasetAliasUnique, Resources.WarningDatasetAliasUnique, hasDuplicateAlias);
        }

        public ConfigurationState CheckStorageTarget()
        {
            return Dataset.CheckStorageTarget(MalNode, this);
        }

        public override ConfigurationState CheckConfiguration()
        {
            // Plain | runs every check and merges their states instead of stopping at the first
            // one.
            return ConfigurationState.Ok | CheckDatasetAliasUnique() | CheckStorageTarget() | CheckTriggerConfiguration();
        }

        public static void DoExport(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // Null or empty input writes nothing. So do a non-ringbuffer node and a dataset that
            // cannot export.
            if (datasetNode == null || nodes == null || nodes.Count == 0)
            {
                return;
            }

            DatasetRingbuffer ringbuffer = datasetNode.Extension as DatasetRingbuffer;
            if (ringbuffer == null)
            {
                return;
            }

            if (!ringbuffer.CanExport())
            {
                return;
            }

            datasetNode.SetCurrentOperation(Resources.CurrentOperationExportingDatasets);

            iw.WriteOpenTag("dataset");
            iw.WriteOpenTag("settings");
            // Placeholders in the node name are replaced before it is written.
            iw.WriteParameter("name", DatasetProjectSettings.ReplaceParameterPlaceholders(datasetNode, datasetNode.Name), DatalogParameterType.String);
            iw.WriteParameter("alias", datasetNode, DatalogParameterType.StringWithoutInvComma);
            // Enum parameters are stored as bytes and written as their enum names.
            iw.WriteParameter("type", ((Dataset.FileEncodingTypes)(byte)datasetNode.GetParameter("type")).ToString(), DatalogParameterType.StringWithoutInvComma);

            ringbuffer.DoExportTriggerConfig(iw);
            iw.WriteParameter("methodfilenameformat", ((Dataset.MethodfilenameformatTypes)(byte)datasetNode.GetParameter("methodfilenameformat")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("protocolfilenameformat", ((Dataset.ProtocolfilenameformatTypes)(byte)datasetNode.GetParameter("protocolfilenameformat")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("structure", ((Dataset.StructureTypes)(byte)datasetNode.GetParameter("structure")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("appendendtime", datasetNode, DatalogParameterType.YesNo);
            iw.WriteParameter("compressionlevel", datasetNode, DatalogParameterType.Integer);
            // One call per target, primary first, then Ext1 to Ext3. Whether a target is written
            // is left to Dataset.DoTryExportStorageTargetMode.
            Dataset.DoTryExportStorageTargetMode(iw, ringbuffer.StorageTargetMode, ringbuffer.CustomStorageTarget);
            Dataset.DoTryExportStorageTargetMode(iw, ringbuffer.StorageTargetModeExt1, ringbuffer.CustomStorageTargetExt1);
            Dataset.DoTryExportStorageTargetMode(iw, ringbuffer.StorageTargetModeExt2, ringbuffer.CustomStorageTargetExt2);
            Dataset.DoTryExportStorageTargetMode(iw, ringbuffer.StorageTargetModeExt3, ringbuffer.CustomStorageTargetExt3);
            // Endless is always written as true for this dataset type.
            iw.WriteParameter("endless", true, DatalogParameterType.Bool);
            iw.WriteCloseTag("settings");

            // The order of the blocks that follow settings decides the order in the exported file.
            Includes.DoExportLocalIncludes(iw, datasetNode, nodes);
            Dataset.DoExportMetadata(iw, datasetNode, nodes);
            DoExportDestinations(iw, datasetNode, nodes);
            DoExportDatafiles(iw, datasetNode, nodes);
            DoExportMethods(iw, datasetNode, nodes);
            iw.WriteCloseTag("dataset");
        }

        public static void DoExportDestinations(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // Only the first destinations node whose ringbuffer ancestor is this dataset is
            // exported. Without one, nothing is written.
            IMalNode destinations = nodes.Find(x => (x.GetAncestorOfType("DatasetRingbuffer") == datasetNode
                                                                       && x.Extension is DatasetNetworkDestinations));
            if (destinations != null)
            {
                ((DatasetNetworkDestinations)destinations.Extension).DoExport(iw);
            }
        }

        private static void DoExportMethods(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            iw.WriteOpenTag("methods");
            // Methods are picked by their ringbuffer ancestor, so nested nodes count as well as
            // direct children.
            var methods = nodes.Where(x => x.GetAncestorOfType("DatasetRingbuffer") == datasetNode).ToList();
            if (methods.Count > 0)
            {
                // Output is grouped by type, bus traces then Ethernet traces then video, whatever
                // the list order. An empty methods tag is still written when there are none.
                methods.Where(x => x.Extension is BusTrace).ForEach(x => ((BusTrace)x.Extension).DoExport(iw, nodes));
                methods.Where(x => x.Extension is EthTrace).ForEach(x => ((EthTrace)x.Extension).DoExport(iw, nodes));
                methods.Where(x => x.Extension is DatasetVideo).ForEach(x => ((DatasetVideo)x.Extension).DoExport(iw, nodes));
            }
            iw.WriteCloseTag("methods");
        }

        public static void DoExportDatafiles(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            iw.WriteOpenTag("datafiles");
            // Only file formats that are direct children of this dataset are considered.
            foreach (IMalNode dfNode in nodes.Where(x => x.Extension is DatasetFileFormatBase && x.ParentMalNode == datasetNode).ToList())
            {
                // A non-raw format that has children is skipped unless at least one child is an
                // exportable method. Raw formats and childless formats are always exported.
                if (!(dfNode.Extension is DatasetFileFormatRaw) && dfNode.ChildMalNodeList.Count != 0)
                {
                    if (!dfNode.ChildMalNodeList.Any(x => x.Extension is IMethod && ((LoggerObject)x.Extension).CanExport()))
                    {
                        continue;
                    }
                }

                LoggerObject ce = dfNode.Extension as LoggerObject;
                if (ce != null)
                {
                    ce.DoExport(iw);
                }
            }

            iw.WriteCloseTag("datafiles");
        }

        private static void DoExportMethodExtensions(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            iw.WriteOpenTag("method_extensions");
            BusTraceBase.DoSubConfigExportTraceExtensions(iw, datasetNode, nodes);
            iw.WriteCloseTag("method_extensions");
        }

        public static void DoExportDatasetExtension(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            if (datasetNode == null || nodes == null || nodes.Count == 0)
            {
                return;
            }

            Logger logger = ((IMalNode)datasetNode.MalSystem).Extension as Logger;
            if (logger == null)
            {
                return;
            }

            iw.WriteOpenTag("dataset_extension");
            var alias = datasetNode.ReadParameterValue("alias", string.Empty).ToString();
            // The alias reference is used only when the logger is set to reference via alias and
            // the alias is non-empty. Otherwise the name, with placeholders replaced, identifies
            // the dataset.
            if (logger.ReferenceViaAlias && !string.IsNullOrEmpty(alias))
            {
                iw.WriteParameter("dataset_alias", alias, DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("name", DatasetProjectSettings.ReplaceParameterPlaceholders(datasetNode, datasetNode.Name), DatalogParameterType.String);
            }
            // Unlike the full export, no settings, includes, metadata or destinations are written.
            // Method extensions are added after the methods.
            DoExportDatafiles(iw, datasetNode, nodes);
            DoExportMethods(iw, datasetNode, nodes);
            DoExportMethodExtensions(iw, datasetNode, nodes);
            iw.WriteCloseTag("dataset_extension");
        }
    }
}
