/*
 * Holds a logger group that links to trigger nodes, keeps the storage mode and rate of those links
 * in step with the group, checks the group, and writes the links to a datalog configuration. On
 * user creation it either copies the rate from the sibling TimelogSignalGroup (under an ATFX file
 * format) or adjusts its own name, then adds custom links; after loading it synchronises them
 * instead. The StorageRate and StorageMode notifications push new values down to every
 * TimelogTriggerGroupLink child. DoExport decides how the selected links are grouped, and
 * DoExportGroup writes one group and the links that match it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Import.Dialog.Controls;

namespace EldeLio
{
    public class TimelogTriggerGroup : LoggerObject, ITriggerLinkStorageContainer, ICustomLinkContainer, ISupportSubConfig
    {
        public override void InitAfterUserCreate()
        {
            if (IsAtfxTimelogTriggerGroup)
            {
                // Under ATFX the rate comes from the first child of type TimelogSignalGroup under
                // the same parent; if there is none, the rate stays as created.
                var timelogSignalGroupNode = MalNode.ParentMalNode.GetFirstChildOfType("TimelogSignalGroup", false);
                if (timelogSignalGroupNode != null)
                {
                    MalNode.SetParameter("StorageRate", (double)timelogSignalGroupNode.GetParameter("StorageRate"));
                }
            }
            else
            {
                // Outside ATFX no rate is copied; only the name is adjusted.
                ModifyName(NodeSearchMode.Local);
            }

            // Runs on both branches, after the rate or name step.
            AddCustomLinks();
        }

        public override void InitAfterLoad()
        {
            // Loaded nodes synchronise existing links rather than adding them as
            // InitAfterUserCreate does.
            SyncCustomLinks();
        }

        /// <summary>
        /// Returns the file format type of this node, otherwise the empty string.
        /// </summary>
        public string FileFormatType
        {
            get
            {
                // The TriggerGroup may be not at a valid tree position, check null
                if (MalNode.ParentMalNode != null && MalNode.ParentMalNode.ParentMalNode != null)
                {
                    return MalNode.ParentMalNode.ParentMalNode.GetParameter("FileFormatType").ToString();
                }
                return string.Empty;
            }
        }
        public TimelogSignalGroup.TimelogStorageMode StorageMode
        {
            get
            {
                // The mode is stored as an int and narrowed through byte to the enum; the setter
                // widens it back the same way, and NotificationParameterStorageMode converts
                // incoming values the same way.
                return (TimelogSignalGroup.TimelogStorageMode)(byte)(int)MalNode.GetParameter("StorageMode");
            }
            set
            {
                this.MalNode.SetParameter("StorageMode", (int)(byte)value);
            }
        }

        public double StorageRate
        {
            get
            {
                return (double)this.MalNode.GetParameter("StorageRate");
            }
            set
            {
                MalNode.SetParameter("StorageRate", value);
            }
        }

        /// <summary>
        /// Only OnUpdate maps to on_update; Fixed, Individual, FromChannel, OnReceive and any other
        /// value map to periodic.
        /// </summary>
        TimelogSignalGroup.TimelogSampleType SampleType
        {
            get
            {
                if (StorageMode != TimelogSignalGroup.TimelogStorageMode.OnUpdate)
                {
                    return TimelogSignalGroup.TimelogSampleType.periodic;
                }
                else
                {
                    return TimelogSignalGroup.TimelogSampleType.on_update;
                }
            }
        }

        /// <summary>
        /// Check whether parent is ATFX,
        /// type is distinguished via MalNode.Extension type (no string parse)!.
        /// </summary>
        private bool IsAtfxTimelogTriggerGroup
        {
            get
            {
                return GetAncestorWithExtensionType(typeof(DatasetFileFormatAtfx)) != null;
            }
        }
        #region ZChildLinkContainer

        /// <summary>
        /// Any TriggerBase node outside a Monitoring ancestor is linkable; inside Monitoring, only
        /// nodes whose TypeName is not "TriggerGroup" are. Non-trigger nodes get the empty string,
        /// which callers read as "not linkable".
        /// </summary>
        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            if (linkTargetNode.Extension is TriggerBase)
            {
                if (linkTargetNode.GetAncestorOfType("Monitoring") == null)
                {
                    // > standard signals,  log triggers, call triggers, ...
                    return "TimelogTriggerGroupLink";
                }
                else
                {
                    // check against wrong trigger from monitoring system
                    if (linkTargetNode.TypeName != "TriggerGroup")
                    {
                        // > monitoring trigger
                        return "TimelogTriggerGroupLink";
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Get all trigger nodes that can be linked.
        /// </summary>
        public List<IMalNode> GetLinkTargetNodes()
        {
            var list = new List<IMalNode>();

            // Candidates come from GetTriggerList and are kept only when GetLinkTypeName gives a
            // non-empty name.
            foreach (IMalNode trigNode in GetTriggerList())
            {
                if (!String.IsNullOrEmpty(GetLinkTypeName(trigNode)))
                {
                    list.Add(trigNode);
                }
            }
            return list;
        }

        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // Stores the target's type name under the parameter name from
            // GetCustomLinkTargetTypeNameParameter, then places the link and copies the target's
            // active state onto it.
            linkNode.SetParameter(GetCustomLinkTargetTypeNameParameter(linkNode), linkTargetNode.TypeName);
            MalNode.MoveComponent(linkNode, GetCustomLinkIndex(linkTargetNode, linkNode));
            linkNode.Active = linkTargetNode.Active;
        }

        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // The target node is not used; the position depends only on the link node.
            return TriggerGroup.GetTriggerGroupLinkIndex(linkNode);
        }

        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return "LinkedTriggerTypeName";
        }

        public ConfigurationState CheckStateOfCustomLinks()
        {
            ConfigurationState result = ConfigurationState.Ok;

            // Every child is cast to CustomLink, so this expects every child to carry a CustomLink
            // extension. The warning is set when some child is inactive while its link reports
            // LinkActive.
            if (MalNode.ChildMalNodeList.Any(link => (!link.Active && ((CustomLink)link.Extension).LinkActive)))
            {
                result |= ManageWarningStatus(UniqueStatusId.WarningTracedTriggerInactive, EldeLio.Configuration.Properties.Resources.WarningTracedTriggerInactive, true);
            }
            else
            {
                // The same status id is passed with false when no child is in that state.
                result |= ManageWarningStatus(UniqueStatusId.WarningTracedTriggerInactive, EldeLio.Configuration.Properties.Resources.WarningTracedTriggerInactive, false);
            }

            return result;
        }
        #endregion ZChildLinkContainer


        /// <summary>
        /// Sets all LogTriggerGroup with this node as parent to the given rate and every update the value normal.
        /// </summary>
        public void NotificationParameterStorageRate(double newValue)
        {
            // Rates are rounded to three decimals, e.g. 10.00049 becomes 10.0. Below, a value is
            // written only when it differs by at least 0.001, so values equal to three decimals
            // are not rewritten.
            double rate = Math.Round(newValue, 3);
            IMalNode timelogSignalGroup;
            // Under ATFX the sibling signal group follows this rate, and it gets an information
            // status only when its rate actually changed.
            if (IsAtfxTimelogTriggerGroup)
            {
                timelogSignalGroup = MalNode.ParentMalNode.GetFirstChildOfType("TimelogSignalGroup", false);
                if (timelogSignalGroup != null)
                {
                    var tsGrp = timelogSignalGroup.Extension as TimelogSignalGroup;
                    if (tsGrp != null)
                    {
                        if (Math.Abs(rate - tsGrp.StorageRate) >= 0.001)
                        {
                            tsGrp.StorageRate = rate;
                            timelogSignalGroup.AddStatusInformation(EldeLio.Configuration.Properties.Resources.InformationStorageRateHasBeenUpdated);
                        }
                    }
                }
            }

            // Links follow the group rate only in Fixed mode; in other modes each link keeps its
            // own rate.
            if (StorageMode == TimelogSignalGroup.TimelogStorageMode.Fixed)
            {
                if (Math.Abs(rate - StorageRate) >= 0.001)
                {
                    StorageRate = rate;
                }

                foreach (IMalNode link in MalNode.ChildMalNodeList)
                {
                    var linkData = link.Extension as TimelogTriggerGroupLink;
                    if (linkData != null)
                    {
                        if (Math.Abs(rate - linkData.StorageRate) >= 0.001)
                        {
                            linkData.StorageRate = rate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets all LogTriggerGroup with this node a parent to the given value.
        /// </summary>
        public void NotificationParameterStorageMode(int newValue)
        {
            // In Fixed mode the links take the group's current StorageRate and periodic sampling.
            // Individual keeps each link's rate and only makes it periodic. OnUpdate switches
            // links to on_update. FromChannel, OnReceive and any other value leave the links
            // unchanged.
            TimelogSignalGroup.TimelogStorageMode newMode = (TimelogSignalGroup.TimelogStorageMode)(byte)newValue;
            switch (newMode)
            {
                case TimelogSignalGroup.TimelogStorageMode.Fixed:
                    foreach (IMalNode link in MalNode.ChildMalNodeList)
                    {
                        var linkData = link.Extension as TimelogTriggerGroupLink;
                        if (linkData != null)
                        {
                            linkData.StorageRate = StorageRate;
                            linkData.SampleType = TimelogSignalGroup.TimelogSampleType.periodic;
                        }
                    }
                    break;
                case TimelogSignalGroup.TimelogStorageMode.Individual:
                    foreach (IMalNode link in MalNode.ChildMalNodeList)
                    {
                        var linkData = link.Extension as TimelogTriggerGroupLink;
                        if (linkData != null)
                        {
                            linkData.SampleType = TimelogSignalGroup.TimelogSampleType.periodic;
                        }
                    }
                    break;
                case TimelogSignalGroup.TimelogStorageMode.OnUpdate:
                    foreach (IMalNode link in MalNode.ChildMalNodeList)
                    {
                        var linkData = link.Extension as TimelogTriggerGroupLink;
                        if (linkData != null)
                        {
                            linkData.SampleType = TimelogSignalGroup.TimelogSampleType.on_update;
                        }
                    }
                    break;
                case TimelogSignalGroup.TimelogStorageMode.FromChannel:
                case TimelogSignalGroup.TimelogStorageMode.OnReceive:
                    break;
                default:
                    break;
            }

        }
        protected override string[] GetIndexSelectionTypeNames()
        {
            return Timelog.SortedChildNodeTypeNames;
        }

        #region Checks

        /// <summary>
        /// Checks the uniqueness of the groups names of the group node, the signal group node and the file format node.
        /// </summary>
        public ConfigurationState CheckGroupNamesUnique()
        {
            ConfigurationState result = ConfigurationState.Ok;
            // Compares this node's name against siblings whose extension is a TimelogSignalGroup,
            // DatasetVideoStream or TimelogTriggerGroup, excluding this node itself. The string
            // comparison is ordinal and case-sensitive, so "Trig" and "trig" do not clash.
            bool anyDuplicateGroupNameOnSameLevel = MalNode.ParentMalNode.ChildMalNodeList
                .Where(x => (x.Extension is TimelogSignalGroup || x.Extension is DatasetVideoStream || x.Extension is TimelogTriggerGroup))
                .Any(x => ((x != MalNode) && x.Name == MalNode.Name));

            result |= ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, EldeLio.Configuration.Properties.Resources.ErrorNotAllowedEqualNames, anyDuplicateGroupNameOnSameLevel);
            return result;
        }

        /// <summary>
        /// Both checks are ORed together so that states from each accumulate.
        /// </summary>
        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState result = ConfigurationState.Ok;
            result |= CheckGroupNamesUnique();
            result |= CheckStateOfCustomLinks();
            return result;
        }

        #endregion

        /// <summary>
        /// Output goes to the writer; the returned string is empty on every path. The nodes list is
        /// the selection to export, and a null or empty list writes nothing.
        /// </summary>
        public string DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return String.Empty;
            }

            if (!CanExport())
            {
                return String.Empty;
            }

            // One group named after this node at the group rate. sharedSampleRate is true, so
            // every selected periodic link is written whatever its own rate; links sampled
            // on_update are not written on this path.
            if (IsAtfxTimelogTriggerGroup || this.StorageMode == TimelogSignalGroup.TimelogStorageMode.Fixed)
            {
                DoExportGroup(iw, MalNode.Name, StorageRate, true, TimelogSignalGroup.TimelogSampleType.periodic, nodes);
            }
            else
            {
                // The hard cast expects every selected child to carry a TimelogTriggerGroupLink
                // extension.
                IEnumerable<IMalNode> filteredNodeList = MalNode.ChildMalNodeList.Where(x => (nodes.Contains(x) && ((TimelogTriggerGroupLink)x.Extension).CanExport()));

                //periodic sampled items must be grouped by samplerate, on_* sampled can be handled without grouping
                Dictionary<double, string> groupNameListPeriodic = new Dictionary<double, string>();
                Dictionary<TimelogSignalGroup.TimelogSampleType, string> groupNameListOther = new Dictionary<TimelogSignalGroup.TimelogSampleType, string>();

                foreach (IMalNode link in filteredNodeList)
                {
                    TimelogTriggerGroupLink linkExt = link.Extension as TimelogTriggerGroupLink;

                    if (linkExt != null)
                    {
                        if (linkExt.SampleType == TimelogSignalGroup.TimelogSampleType.periodic)
                        {
                            double rate = linkExt.StorageRate;
                            if (!groupNameListPeriodic.ContainsKey(rate))
                            {
                                // Periodic links are grouped by exact rate. For example, node
                                // "Trig" with links at 10 and 0.5 gives "Trig 10Hz" and "Trig
                                // 0.5Hz"; the invariant culture keeps the decimal point as '.'.
                                groupNameListPeriodic.Add(rate, String.Format(MalNode.Name + " {0}Hz", rate.ToString(CultureInfo.InvariantCulture)));
                            }
                        }
                        else
                        {
                            if (!groupNameListOther.ContainsKey(linkExt.SampleType))
                            {
                                // Non-periodic links are grouped by sample type, named from the
                                // enum text, e.g. "Trig on_update".
                                groupNameListOther.Add(linkExt.SampleType, MalNode.Name + " " + linkExt.SampleType);
                            }
                        }
                    }
                }

                foreach (var pair in groupNameListPeriodic)
                {
                    // Each periodic group is written with its own rate and sharedSampleRate false,
                    // so DoExportGroup selects links by rate.
                    DoExportGroup(iw, pair.Value, pair.Key, false, TimelogSignalGroup.TimelogSampleType.periodic, nodes);
                }
                foreach (var pair in groupNameListOther)
                {
                    // A rate of 0 is passed only as a placeholder; samplerate is written only for
                    // periodic groups.
                    DoExportGroup(iw, pair.Value, 0, false, pair.Key, nodes);
                }
            }

            return String.Empty;
        }

        private void DoExportGroup(DatalogConfigurationWriter iw, string groupName, double storageRate, bool sharedSampleRate, TimelogSignalGroup.TimelogSampleType sampleType, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
            {
                return;
            }

            // This test looks for an ancestor by type name, while IsAtfxTimelogTriggerGroup checks
            // the extension type. When such an ancestor exists, no group tags are written and the
            // links are written directly.
            bool hasNoAtfxAncestor = (MalNode.GetAncestorOfType("Dataset FileFormat ATFX") == null);

            if (hasNoAtfxAncestor)
            {
                iw.WriteOpenTag("group");
                iw.WriteParameter("name", groupName, DatalogParameterType.String);
                iw.WriteParameter("sampletype", sampleType.ToString(), DatalogParameterType.StringWithoutInvComma);
                if (sampleType == TimelogSignalGroup.TimelogSampleType.periodic)
                {
                    iw.WriteParameter("samplerate", storageRate, DatalogParameterType.Double);
                }
            }

            // The same selection filter as in DoExport is applied again, so only selected,
            // exportable links are considered.
            foreach (IMalNode link in MalNode.ChildMalNodeList.Where(x => (nodes.Contains(x) && ((TimelogTriggerGroupLink)x.Extension).CanExport())))
            {
                TimelogTriggerGroupLink linkExt = link.Extension as TimelogTriggerGroupLink;

                if (linkExt != null)
                {
                    if (sampleType == TimelogSignalGroup.TimelogSampleType.periodic)
                    {
                        if (linkExt.SampleType == TimelogSignalGroup.TimelogSampleType.periodic)
                        {
                            // With a shared rate every periodic link matches; otherwise the link
                            // rate must lie within 0.001 of the group rate, inclusive.
                            if (sharedSampleRate || (Math.Abs(linkExt.StorageRate - storageRate) <= 0.001))
                            {
                                linkExt.DoExport(iw);
                            }
                        }
                    }
                    else
                    {
                        // Non-periodic groups take only links of exactly the same sample type.
                        if (linkExt.SampleType == sampleType)
                        {
                            linkExt.DoExport(iw);
                        }
                    }
                }
            }

            // The close tag is written only when the open tag was written above.
            if (hasNoAtfxAncestor)
            {
                iw.WriteCloseTag("group");
            }
        }
    }
}
