/*
 * Validates a video method node and writes its "video" element into the datalog configuration, but
 * only when the parent node carries an AVI file format extension. Configuration checks combine
 * name and alias validation, a warning when no linked video signal can be exported, and trigger
 * validation. DoExport first narrows the stream signal links to those passed in and active, then
 * writes name, alias and data file settings taken from the parent AVI extension. It then writes
 * the trigger and snapshot settings and the file trigger, and finally hands the nested content to
 * the owning DatasetVideoStream. Pasting and renaming keep the custom link and the operand
 * references held elsewhere in step with this node.
 */
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base.ErrorHandling;
using CALVETIX.Shared.GpgWrapper;
using CALVETIX.Visual.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using static EldeLio.Logger;

namespace EldeLio
{
    /// <summary>
    /// Main extension for video configuration.
    /// </summary>
    public class DatasetVideo : DatasetMethodMasterBase, ITriggerConfiguration, IMethod
    {
        /// <summary>
        /// Modify video name after creation
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ModifyName(NodeSearchMode.Methods);
            InitAfterUserCreateForChildren();
        }

        /// <summary>
        /// Perform every step necessary before user deleted this node
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
        }

        /// <summary>
        /// Parent method object of this extension.
        /// </summary>
        public IMalNode MethodMalNode
        {
            get { return MalNode.ParentMalNode; }
        }

        /// <summary>
        /// Alias of this object.
        /// </summary>
        public string Alias
        {
            get
            {
                // A missing "alias" parameter falls back to the empty string default, so the
                // getter returns "" rather than null.
                return MalNode.ReadParameterValue("alias", string.Empty).ToString();
            }
            set { this.MalNode.SetParameter("alias", value); }
        }

        /// <summary>
        /// Name of this object that is being exported to the configuration file.
        /// </summary>
        public string ExportName
        {
            // The exported name comes from the parent method node's name, with placeholders
            // resolved against that parent node.
            get { return DatasetProjectSettings.ReplaceParameterPlaceholders(this.MethodMalNode, MethodMalNode.Name); }
        }

        /// <summary>
        /// Alias of this object that is being exported to the configuration file.
        /// </summary>
        public string ExportAlias
        {
            get
            {
                // An alias equal to the method name is exported as empty; for example, method
                // "Cam1" with alias "Cam1" writes alias ''.
                if (Alias != MethodMalNode.Name)
                {
                    return DatasetProjectSettings.ReplaceParameterPlaceholders(this.MalNode, Alias);
                }
                else
                    return string.Empty;  
            }
        }

        /// <summary>
        /// Check if video contains channels.
        /// </summary>
        /// <returns>Configuration state of the child</returns>
        public ConfigurationState CheckLinkedChannels()
        {
            ConfigurationState state = ConfigurationState.Ok;

            //warning
            bool contentIsNull = !MalNode.GetChildListOfType("DatasetVideoStreamSignal", true).Any(x => ((LoggerObject)x.Extension).CanExport());
            // contentIsNull is true when no DatasetVideoStreamSignal descendant can export,
            // including when there are none at all.
            state |= ManageWarningStatus(UniqueStatusId.WarningNoLinkedVideoChannel, Resources.WarningNoLinkedVideoChannel, contentIsNull);
            //InVideoSignal
            if (state == 0)
            {
                // Only active streams that hold at least one inactive link are checked, and
                // information is added only when every one of their links is inactive.
                foreach (var signalGroup in MalNode.GetChildListOfType("DatasetVideoStream", true).Where(signalGroup =>
                            signalGroup.Active && //ParentIconCompletelyClear
                            signalGroup.ChildMalNodeList.Any(channelLink => !channelLink.Active)))                          //ChildrenIcon some State
                {
                    if (!signalGroup.ChildMalNodeList.Any(x => x.Active))
                        signalGroup.AddStatusInformation(Resources.InformationContainsNoStoredSignals);
                }
            }
            return state;
        }

        /// <summary>
        /// Check configuration of the object.
        /// This is called when opening the configuration with "Check configuration".
        /// </summary>
        /// <returns>Configuration state of the this object</returns>
        public override ConfigurationState CheckConfiguration()
        {
            // The bitwise OR runs all three checks every time and merges every flag they return.
            return ConfigurationState.Ok | CheckMethodNameAndAlias() | CheckLinkedChannels() | CheckTriggerConfiguration();
        }

        /// <summary>
        /// Indicates if the extension can be exported.
        /// Video extension should only be exported if it is member of an avi file.
        /// </summary>
        public override bool CanExport()
        {
            // Export needs an AVI parent, an exportable AVI format, and the base class rules,
            // checked in that order.
            if (!(MalNode.ParentMalNode.Extension is DatasetFileFormatAvi))
                return false;
            if (!(MalNode.ParentExtension as DatasetFileFormatBase).CanExport())
                return false;

            return base.CanExport();
        }

        /// <summary>
        /// Implement the export to XML file in DataLog format.
        /// </summary>
        /// <param name="iw">Data log writer.</param>
        public string DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // A null or empty node list returns before anything is written.
            if ((nodes == null) || (nodes.Count == 0))
                return string.Empty;
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingVideo);

            DatasetFileFormatAvi avi = MalNode.ParentExtension as DatasetFileFormatAvi;
            // An AVI extension that is missing at this point returns with no tag written, although
            // the current operation has already been set.
            if (avi == null)
                return string.Empty;

            // Gather export data
            List<IMalChannel> activeSignals = MalNode.MalSystem.GetActiveChannelList();
            // && binds tighter than ||, so a link is kept if it is tied to a sub-configuration and
            // has no linked channel, or if it is active and its channel is in the system's active
            // channel list.
            List<IMalNode> channelLinks = MalNode.GetChildListOfType("DatasetVideoStreamSignal", true).Where(x => nodes.Contains(x)
                                                                                        && x.ParentMalNode.Active)                              
                                                                                        .Where(x => ((LoggerObject)x.Extension).IsLinkedToSubConfig && (x as IMalChannelLink).LinkedChannel == null || x.Active && activeSignals.Contains((x as IMalChannelLink).LinkedChannel)).ToList();

            // Write export data
            iw.WriteOpenTag("video");

            iw.WriteParameter("name", ExportName, DatalogParameterType.String);
            iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);

            // The sample rate is written only when exactly one link qualifies; with zero or
            // several, neither the sample rate nor the stream content is written. The value is
            // read from that link's parent stream node.
            if (channelLinks.Count == 1)
            {
                iw.WriteParameter("samplerate", channelLinks[0].ParentMalNode, DatalogParameterType.Double);
            }

            iw.WriteParameter("datafilecreation", avi.DatafileCreation.ToString(), DatalogParameterType.StringWithoutInvComma);
            // Snapshot mode forces this flag to true even when the creation limit is off.
            iw.WriteParameter("datafilecreationonlimit", avi.Snapshot || avi.DatafileCreationLimit, DatalogParameterType.Bool);
            // The size is held in megabytes, and the MegabyteToByte type has the writer convert it
            // to bytes.
            iw.WriteParameter("datafilesize", avi.DataFileSize, DatalogParameterType.MegabyteToByte);
            if (avi.Snapshot)
                iw.WriteParameter("datafilemaxtotalsize", avi.DataFileMaxTotalSize, DatalogParameterType.MegabyteToByte);

            DoExportTriggerConfig(iw);

            iw.WriteParameter("fileformat", "avi", DatalogParameterType.StringWithoutInvComma);
            if (avi.Snapshot)
            {
                iw.WriteParameter("snapshot", true, DatalogParameterType.Bool);
                iw.WriteParameter("snapshotnumfiles", avi.SnapshotNumFiles, DatalogParameterType.Integer);
                // The snapshot trigger is written only when a trigger name is set.
                if (!string.IsNullOrEmpty(avi.TriggerName))
                {
                    iw.WriteParameter("snapshottrigger", avi.TriggerName, DatalogParameterType.String);
                }
            }
            // discardifempty is read from the AVI parent node.
            iw.WriteParameter("discardifempty", MalNode.ParentMalNode, DatalogParameterType.Bool);

            (MalNode.ParentExtension as DatasetFileFormatBase).DoExportFileTrigger(iw);

            // The single stream writes its own signals using the same node filter.
            if (channelLinks.Count == 1)
            {
                (channelLinks[0].ParentExtension as DatasetVideoStream).DoExport(iw, nodes);
            }

            iw.WriteCloseTag("video");

            // The return value is always empty, so failures never come back through it.
            return string.Empty;
        }

        public IMalNode PasteNotification(IMalNode sourceMalNode)
        {
            // A node with no link target gets a detached single custom link that points to itself;
            // the method always returns null.
            if (string.IsNullOrEmpty(LinkTargetGuid))
                CustomLinkSingle.TargetLinkInitDetached(MalNode, MalNode, (ISingleCustomLink)(MalNode.Extension));
            return null;
        }

        public void NotificationPropertyName(string newName)
        {
            // The link value is updated first, and then a reference change carrying the current
            // and previous reference and name is published to notification and formula operands.
            CustomLinkSingle.FindLinkUpdateValue(MalNode);
            var args = new ReferenceChangedEventArgs(this.MalNode.Reference, this.PreviousReference, newName, this.PreviousName);
            NotificationBase.OperandReferenceChanged(MalNode.MalSystem, args);
            FormulaScriptExpression.OperandReferenceChanged(this.MalNode.MalSystem, args);
        }
    }
}
