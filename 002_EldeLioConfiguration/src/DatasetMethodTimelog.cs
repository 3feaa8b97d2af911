/*
 * Configures a timelog method node in a dataset tree and writes it as a "timelog" tag into the
 * datalog configuration. The node sits either directly under a datafile format node or under a
 * dataset node, and several members branch on which. Lifecycle hooks wire single custom links on
 * create, load and delete, and PatchAfterLoad upgrades older configurations. CheckConfiguration
 * merges the name/alias, linked-channel and trigger checks, and CanExport gates both export paths
 * on that result. DoExport writes header parameters and then delegates to every signal group,
 * video stream and trigger group holding a selected, active, linked child; the static subconfig
 * export writes a reduced form.
 */
using CALVETIX.IPEformulaCtc.Wrapper;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.SharedResources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    public class Timelog : DatasetMethodMasterBase, ILicensedFeature, ITriggerConfiguration, IPatchAfterLoad, IMethod, ISupportSubConfig, ISingleCustomLinkSource 
    {
        public string LicenceIdentifier
        {
            get { return "EDITION_LE"; }
        }

        public virtual bool PatchingDone
        {
            get;
            private set;
        }

        /// <summary>
        /// Only configurations saved with a major version below 16 or 17 are touched. Example: a
        /// version 15 file under an MDF 4.1 format gets its parent's "headerprofile" set to edr and
        /// also passes the second branch.
        /// </summary>
        public virtual void PatchAfterLoad(int major, int minor, int revision)
        {
            if(major < 16 && MalNode.ParentExtension is DatasetFileFormatMdf41)
            {
                MalNode.ParentMalNode.SetParameter("headerprofile", (byte)Timelog.Headerprofiles.edr);
            }

            if(major < 17 && MalNode.ParentExtension is DatasetFileFormatBase)
            {
                // Since variables were adjusted for Datafiles, only the name needs to be changed
                string tempname = MalNode.Name;
                // Assigning the parent's name and then restoring the old one leaves the final name
                // unchanged, but the value goes through the Name setter twice.
                MalNode.Name = MalNode.ParentMalNode.Name;
                MalNode.Name = tempname;
            }

            // Set after any patching, even when neither version branch applied.
            PatchingDone = true;
        }

        /// <summary>
        /// Under a datafile format node the timelog itself is the method; otherwise the parent
        /// dataset node is, so names and placeholders come from the dataset.
        /// </summary>
        public IMalNode MethodMalNode
        {
            get
            {
                return (MalNode.ParentExtension is DatasetFileFormatBase) ? MalNode : MalNode.ParentMalNode;
            }
        }

        public string Alias
        {
            get
            {
                // The second argument, an empty string, is the fallback passed to the parameter
                // read.
                return MalNode.ReadParameterValue("alias", string.Empty).ToString();
            }
            set
            {
                MalNode.SetParameter("alias", value);
            }
        }

        public string ExportName
        {
            get
            {
                // Under a dataset node this exports the dataset's resolved name, not the
                // timelog's.
                return DatasetProjectSettings.ReplaceParameterPlaceholders(MethodMalNode, MethodMalNode.Name);
            }
        }

        /// <summary>
        /// Resolves parameter placeholders for method alias,
        /// even if they are referenced via the container object ("VehicleParameters.VIN").
        /// If the returned alias is null or empty, there is no alias.
        /// </summary>
        public string ExportAlias
        {
            get
            {
                // An alias equal to the method node's name counts as no alias. Example: alias
                // "Log1" on a method named "Log1" exports as an empty string.
                if (Alias == MethodMalNode.Name)
                {
                    return string.Empty;
                }

                // Placeholders are resolved against this node, whereas ExportName resolves against
                // MethodMalNode.
                return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, Alias);
            }
        }

        /// <summary>
        /// Some tags, like timelog widgets, support in a subconfiguration a referencing via the alias name.
        /// Thus, the name attribute which is normally used for referencing the tag is replaced by the resolved alias name.
        /// </summary>
        public string SubConfigExportName
        {
            get
            {
                string ret = ExportName;

                // The alias replaces the name only when the system has ReferenceViaAlias enabled
                // and an alias is set; otherwise ExportName is returned.
                if (GetSystem().ReferenceViaAlias && !string.IsNullOrEmpty(Alias))
                {
                    ret = DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, Alias);
                }

                return ret;
            }
        }

        private bool IsDatafileMethod
        {
            // True for any ancestor with a datafile format extension, not only the direct parent.
            get { return GetAncestorWithExtensionType(typeof(DatasetFileFormatBase)) != null; }
        }

        public override bool CreateSubConfigSupported
        {
            get { return IsDatafileMethod; }
        }

        #region LoggerObject

        public override void InitAfterUserCreate()
        {
            // The name is made unique among method nodes before the links are initialised, so the
            // links see the final name.
            ModifyName(NodeSearchMode.Methods);

            CustomLinkSingle.SourceLinkInitAfterUserCreate(MalNode);
            CustomLinkSingle.TargetLinkInitAfterUserCreate(MalNode);

            InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// Unlike InitAfterUserCreate, this does not cascade to children.
        /// </summary>
        public override void InitAfterLoad()
        {
            CustomLinkSingle.SourceLinkInitAfterLoad(MalNode);
            CustomLinkSingle.TargetLinkInitAfterLoad(MalNode);
        }

        public override void CleanupBeforeUserDelete()
        {
            // Links are disconnected before the children are cleaned up.
            CustomLinkSingle.DisconnectLinks(MalNode);

            CleanupBeforeUserDeleteForChildren();
        }
        #endregion LoggerObject

        #region CheckConfig

        /// <summary>
        /// Raises a warning when nothing under the timelog could be exported. Only when that
        /// warning is absent does it add information notes to active groups, streams and trigger
        /// groups that store nothing.
        /// </summary>
        public ConfigurationState CheckLinkedChannels()
        {
            ConfigurationState state = ConfigurationState.Ok;

            List<IMalChannel> activeSignals = MalNode.MalSystem.GetActiveChannelList();

            // A signal group link counts when its group is active and it is either linked to a
            // subconfiguration or is itself active and bound to a channel in the system's active
            // list.
            bool hasExportableNodes = MalNode.ChildMalNodeList.Where(x => x.Extension is TimelogSignalGroup)
                .SelectMany(group => group.ChildMalNodeList)
                .Where(x => x is IMalChannelLink && x.Extension is TimelogSignalGroupChannelLink)
                .Where(x => x.ParentMalNode.Active && (x.Extension.IsLinkedToSubConfig || (!x.Extension.IsLinkedToSubConfig && x.Active && activeSignals.Contains(((IMalChannelLink)x).LinkedChannel)))).ToList().Count > 0;
            hasExportableNodes = hasExportableNodes || MalNode.ChildMalNodeList.Where(x => x.Extension is DatasetVideoStream)
                .SelectMany(stream => stream.ChildMalNodeList)
                .Where(x => x is IMalChannelLink && x.Extension is DatasetVideoStreamSignal)
                .Where(x => x.Active && x.ParentMalNode.Active && activeSignals.Contains(((IMalChannelLink)x).LinkedChannel)).ToList().Count > 0;
            // Trigger links are searched including grandchildren and must be active, have
            // LinkActive set, sit under an active group, and share a name with an active trigger.
            hasExportableNodes = hasExportableNodes || MalNode.GetChildListOfType("TimelogTriggerGroupLink", includeGrandChildren: true).Where(x => x.Active && ((TimelogTriggerGroupLink)x.Extension).LinkActive && x.ParentMalNode.Active && GetActiveTriggerList().Any(y => y.Name == x.Name)).ToList().Count > 0;

            // !hasExportableNodes is passed as the condition, and the returned state is OR-ed into
            // the result.
            state |= ManageWarningStatus(UniqueStatusId.WarningNoLinkedChannel, Configuration.Properties.Resources.WarningNoLinkedTimelogChannel, !hasExportableNodes);

            // The information notes are skipped entirely while the no-linked-channel warning is
            // set.
            if(state == ConfigurationState.Ok)
            {
                // A group counts as storing nothing when no child is linked to a subconfiguration
                // or active.
                List<IMalNode> groupsWithoutStoredSignals = MalNode.GetChildListOfType("TimelogSignalGroup", true)
                                                .Where(signalGroup => signalGroup.Active && !signalGroup.ChildMalNodeList.Any(x => x.Extension.IsLinkedToSubConfig || (!x.Extension.IsLinkedToSubConfig && x.Active))).ToList();
                groupsWithoutStoredSignals.AddRange(MalNode.GetChildListOfType("DatasetVideoStream", true)
                        .Where(videoStream => videoStream.Active && !videoStream.ChildMalNodeList.Any(signalLink => signalLink.Active)).ToList());

                foreach (IMalNode sigGroup in groupsWithoutStoredSignals)
                {
                    sigGroup.AddStatusInformation(Configuration.Properties.Resources.InformationContainsNoStoredSignals);
                }

                foreach(IMalNode sigGroup in MalNode.GetChildListOfType("TimelogTriggerGroup", true).Where(triggerGroup => triggerGroup.Active && !triggerGroup.ChildMalNodeList.Any(triggerLink => triggerLink.Active && ((TimelogTriggerGroupLink)triggerLink.Extension).LinkActive)).ToList())
                {
                    sigGroup.AddStatusInformation(Configuration.Properties.Resources.InformationContainsNoStoredTriggers);
                }
            }

            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // The three checks are OR-ed together, so the result equals Ok only when none of them
            // adds another state.
            return ConfigurationState.Ok | CheckMethodNameAndAlias() | CheckLinkedChannels() | CheckTriggerConfiguration();
        }
        #endregion CheckConfig

        #region Export

        public enum DataFileFormatTypes
        {
            atfx,
            mdf4,
            mdf41
        }

        /// <summary>
        /// The byte value is what PatchAfterLoad stores in the parent's "headerprofile" parameter.
        /// </summary>
        public enum Headerprofiles : byte
        {
            standard,
            canape,
            mda,
            edr
        }
        
        /// <summary>
        /// Lists the three child types in the order DoExport writes them: signal groups, video
        /// streams, trigger groups.
        /// </summary>
        public static string[] SortedChildNodeTypeNames = { "TimelogSignalGroup", "DatasetVideoStream", "TimelogTriggerGroup" };

        public override bool CanExport()
        {
            // An inactive parent rejects export before CheckConfiguration runs, so none of its
            // status updates happen.
            if (!MalNode.ParentMalNode.Active)
            {
                return false;
            }

            return CheckConfiguration() == ConfigurationState.Ok;
        }

        public void DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Null or empty selection writes nothing, not even the opening tag.
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            if(!CanExport())
            {
                return;
            }
            MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingTimelog);

            iw.WriteOpenTag("timelog");
            iw.WriteParameter("name", ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);
            iw.WriteParameter("source", MalNode, DatalogParameterType.String);

            // Datafile case: only the resolved datafile name is written. Dataset case: the format
            // is fixed to atfx and creation, limit, size and data format come from the dataset
            // node.
            if (MalNode.ParentExtension is DatasetFileFormatBase)
            {
                iw.WriteParameter("datafile", DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode.ParentMalNode, MalNode.ParentMalNode.Name), DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("datafileformat", DataFileFormatTypes.atfx.ToString(), DatalogParameterType.StringWithoutInvComma);
                // The stored byte is cast to Dataset.DatafileCreationTypes and written by its enum
                // name.
                iw.WriteParameter("datafilecreation", ((Dataset.DatafileCreationTypes)(byte)MalNode.ParentMalNode.GetParameter("datafilecreation")).ToString(), DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("datafilecreationonlimit", MalNode.ParentMalNode, DatalogParameterType.Bool);
                iw.WriteParameter("datafilesize", MalNode.ParentMalNode, DatalogParameterType.MegabyteToByte);
                // A stored 0 maps to "float"; any other value maps to "double".
                string dataFileDataFormat = (byte)MalNode.ParentMalNode.GetParameter("datafiledataformat") == 0 ? "float" : "double";
                iw.WriteParameter("datafiledataformat", dataFileDataFormat, DatalogParameterType.StringWithoutInvComma);
            }

            // The sample rate comes only from the first child under an ATFX format. It is read
            // from a signal group, else from a trigger group.
            if (MalNode.ParentExtension is DatasetFileFormatAtfx && MalNode.ChildExtensionList.Count >= 1)
            {
                double sampleRate = double.NaN;
                TimelogSignalGroup tsg = MalNode.ChildExtensionList[0] as TimelogSignalGroup;
                if(tsg != null)
                {
                    sampleRate = tsg.StorageRate;
                }
                else
                {
                    TimelogTriggerGroup ttg = MalNode.ChildExtensionList[0] as TimelogTriggerGroup;
                    if(ttg != null)
                    {
                        sampleRate = ttg.StorageRate;
                    }
                }

                // NaN marks a first child that is neither kind, such as a video stream, and then
                // no samplerate is written.
                if(!double.IsNaN(sampleRate))
                {
                    iw.WriteParameter("samplerate", sampleRate, DatalogParameterType.Double);
                }
            }

            DoExportTriggerConfig(iw);

            if (MalNode.ParentExtension is DatasetFileFormatBase)
            {
                // The start/stop trigger events flag is written only for datafile methods in these
                // three trigger modes.
                if ((Mode == TriggerConfigMode.StartAndStopTrigger) || (Mode == TriggerConfigMode.StartIsInvertedStop) || (Mode == TriggerConfigMode.Master))
                {
                    iw.WriteParameter("start_stop_triggerevents", MalNode, DatalogParameterType.Bool);
                }
            }

            iw.WriteParameter("useridentifier", MalNode, DatalogParameterType.String);

            if (!(MalNode.ParentExtension is DatasetFileFormatBase))
            {
                // Dataset case only: the discard flag is read from the dataset node.
                iw.WriteParameter("discardifempty", MalNode.ParentMalNode, DatalogParameterType.Bool);

                (MalNode.ParentExtension as DatasetFileFormatBase)?.DoExportFileTrigger(iw);
            }

            var activeSignals = MalNode.MalSystem.GetActiveChannelList();
            var activeTriggers = GetSystem().GetActiveTriggerList();

            // A set, so a group with several qualifying links is exported once.
            HashSet<IMalNode> groupNodes = new HashSet<IMalNode>();
            // A link qualifies only if it is in nodes, active, under an active group and bound to
            // an active channel. Links that are only subconfiguration-linked are not included
            // here, unlike in CheckLinkedChannels.
            foreach (IMalNode signalLink in MalNode.ChildMalNodeList.Where(x => x.Extension is TimelogSignalGroup).SelectMany(group => group.ChildMalNodeList).Where(x => x is IMalChannelLink && x.Extension is TimelogSignalGroupChannelLink)
                .Where(x => nodes.Contains(x) && x.Active && x.ParentMalNode.Active && activeSignals.Contains(((IMalChannelLink)x).LinkedChannel)).ToList())
            {
                groupNodes.Add(signalLink.ParentMalNode);
            }

            // Each group receives the full nodes list.
            foreach (IMalNode group in groupNodes)
            {
                ((TimelogSignalGroup)group.Extension).DoExport(iw, nodes);
            }

            HashSet<IMalNode> streamNodes = new HashSet<IMalNode>();
            foreach (IMalNode streamSignalLink in MalNode.ChildMalNodeList.Where(x => x.Extension is DatasetVideoStream).SelectMany(stream => stream.ChildMalNodeList).Where(x => x is IMalChannelLink && x.Extension is DatasetVideoStreamSignal)
                .Where(x => nodes.Contains(x) && x.Active && x.ParentMalNode.Active && activeSignals.Contains(((IMalChannelLink)x).LinkedChannel)).ToList())
            {
                streamNodes.Add(streamSignalLink.ParentMalNode);
            }

            foreach (IMalNode stream in streamNodes)
            {
                ((DatasetVideoStream)stream.Extension).DoExport(iw, nodes);
            }

            HashSet<IMalNode> triggerGroupNodes = new HashSet<IMalNode>();
            // Trigger links, grandchildren included, match active triggers by name.
            foreach (IMalNode triggerLink in MalNode.GetChildListOfType("TimelogTriggerGroupLink", includeGrandChildren: true).Where(x => nodes.Contains(x) && x.Active && x.ParentMalNode.Active && activeTriggers.Any(trig => trig.Name == x.Name)).ToList())
            {
                triggerGroupNodes.Add(triggerLink.ParentMalNode);
            }

            foreach (IMalNode group in triggerGroupNodes)
            {
                ((TimelogTriggerGroup)group.Extension).DoExport(iw, nodes);
            }

            iw.WriteCloseTag("timelog");
        }

        public static void DoSubConfigExportTimelogExtensions(DatalogConfigurationWriter iw, IMalNode datasetNode, List<IMalNode> nodes)
        {
            // Null dataset or an empty selection writes nothing.
            if (datasetNode == null || nodes == null || nodes.Count == 0)
            {
                return;
            }

            // Without a Logger extension on the system there is no active trigger list, so the
            // export stops.
            var logger = datasetNode.MalSystem.Extension as Logger;
            if (logger == null)
            {
                return;
            }

            var activeSignals = datasetNode.MalSystem.GetActiveChannelList();
            var activeTriggers = logger.GetActiveTriggerList();


            HashSet<IMalNode> signalGroupNodes = new HashSet<IMalNode>();
            // Only selected links are considered. A subconfiguration-linked link qualifies without
            // being active or bound to an active channel, as long as its group is active.
            foreach (IMalNode signalLink in nodes.Where(x => x.Extension is TimelogSignalGroupChannelLink && x.ParentMalNode.Active && (x.Extension.IsLinkedToSubConfig || (!x.Extension.IsLinkedToSubConfig && x.Active && activeSignals.Contains(((IMalChannelLink)x).LinkedChannel)))).ToList())
            {
                signalGroupNodes.Add(signalLink.ParentMalNode);
            }

            HashSet<IMalNode> videoStreamNodes = new HashSet<IMalNode>();
            foreach (IMalNode signalLink in nodes.Where(x => x.Extension is DatasetVideoStreamSignal && x.Active && x.ParentMalNode.Active && activeSignals.Contains(((IMalChannelLink)x).LinkedChannel)).ToList())
            {
                videoStreamNodes.Add(signalLink.ParentMalNode);
            }

            HashSet<IMalNode> triggerGroupNodes = new HashSet<IMalNode>();
            foreach (IMalNode triggerLink in nodes.Where(x => x.Extension is TimelogTriggerGroupLink && x.Active && x.ParentMalNode.Active && activeTriggers.Any(trig => trig.Name == x.Name)).ToList())
            {
                triggerGroupNodes.Add(triggerLink.ParentMalNode);
            }

            HashSet<IMalNode> timelogNodes = new HashSet<IMalNode>();
            // Each collected group is mapped to its Timelog ancestor, which is kept only if it
            // belongs to this dataset and passes CanExport.
            foreach (IMalNode group in signalGroupNodes)
            {
                IMalNode timelogNode = group.GetAncestorOfType("Timelog");
                if (timelogNode != null && timelogNode.GetAncestorOfType("Dataset") == datasetNode && ((Timelog)timelogNode.Extension).CanExport())
                {
                    timelogNodes.Add(timelogNode);
                }
            }

            foreach (IMalNode stream in videoStreamNodes)
            {
                IMalNode timelogNode = stream.GetAncestorOfType("Timelog");
                if (timelogNode != null && timelogNode.GetAncestorOfType("Dataset") == datasetNode && ((Timelog)timelogNode.Extension).CanExport())
                {
                    timelogNodes.Add(timelogNode);
                }
            }

            foreach (IMalNode group in triggerGroupNodes)
            {
                IMalNode timelogNode = group.GetAncestorOfType("Timelog");
                if (timelogNode != null && timelogNode.GetAncestorOfType("Dataset") == datasetNode && ((Timelog)timelogNode.Extension).CanExport())
                {
                    timelogNodes.Add(timelogNode);
                }
            }

            // Iterating the dataset's method nodes, rather than the set, writes the timelogs in
            // dataset order.
            foreach (IMalNode timelogNode in Datasets.GetAllIMethodNodesOfDataset(datasetNode).Where(x => x.Extension is Timelog).ToList().Where(timelogNodes.Contains).ToList())
            {
                // A timelog that is itself in the selection is not written here.
                if (!nodes.Contains(timelogNode))
                {
                    Timelog timelog = timelogNode.Extension as Timelog;
                    if (timelog != null && timelog.CanExport())
                    {
                        iw.WriteOpenTag("timelog");
                        // Only the name is written. It may be the resolved alias, so
                        // subconfiguration tags can reference the timelog by alias.
                        iw.WriteParameter("name", timelog.SubConfigExportName, DatalogParameterType.String);

                        // Children are written in child-list order, restricted to the groups
                        // collected above, with signal groups, then streams, then trigger groups.
                        foreach (IMalNode group in timelogNode.ChildMalNodeList.Where(signalGroupNodes.Contains))
                        {
                            ((TimelogSignalGroup)group.Extension).DoExport(iw, nodes);
                        }

                        foreach (IMalNode stream in timelogNode.ChildMalNodeList.Where(videoStreamNodes.Contains))
                        {
                            ((DatasetVideoStream)stream.Extension).DoExport(iw, nodes);
                        }

                        foreach (IMalNode group in timelogNode.ChildMalNodeList.Where(triggerGroupNodes.Contains))
                        {
                            ((TimelogTriggerGroup)group.Extension).DoExport(iw, nodes);
                        }

                        iw.WriteCloseTag("timelog");
                    }
                }
            }
        }

        #endregion Export

        #region ISingleCustomLinkSource

        /// <summary>
        /// An empty LinkTargetGuid means no trigger link target exists yet. The node is then
        /// initialised as a detached target of its own link, with itself as both node and source.
        /// The method always returns null.
        /// </summary>
        public IMalNode PasteNotification(IMalNode sourceMalNode)
        {
            //check if the timelog didn't have a trigger mode set at all, this should be the case when the configuration is still pre 18.2
            if(string.IsNullOrEmpty(LinkTargetGuid))
            {
                CustomLinkSingle.TargetLinkInitDetached(MalNode, MalNode, (ISingleCustomLink)MalNode.Extension);
            }
            return null;
        }

        #endregion ISingleCustomLinkSource

        /// <summary>
        /// Under an ATFX format, at most one signal group and one trigger group are allowed.
        /// Example: an ATFX timelog already holding a TimelogSignalGroup gets false for another
        /// one. Outside ATFX, the break leads to true. Video streams are allowed only under MDF
        /// 4.1, and any other type is refused.
        /// </summary>
        public bool ValidateAddSignalGroup(string typeName)
        {
            switch (typeName)
            {
                case "TimelogSignalGroup":
                case "TimelogTriggerGroup":
                    if (MalNode.GetAncestorOfType("Dataset FileFormat ATFX") != null)
                    {
                        return MalNode.ChildMalNodeList.Count(x => x.TypeName == typeName) == 0;
                    }

                    break;
                case "DatasetVideoStream":
                    return MalNode.GetAncestorOfType("Dataset FileFormat MDF4.1") != null;
                default:
                    return false;
            }

            return true;
        }

        public void NotificationPropertyName(string newName)
        {
            // Since the target guid remains the same, we need to match the old value to this node
            CustomLinkSingle.FindLinkUpdateValue(MalNode);

            // Passes the old and new reference and name to notifications and formula expressions,
            // so their operands follow the rename.
            var notificationArgs = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);
            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, notificationArgs);
            FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, notificationArgs);
        }
    }
}
