using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.ErrorHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using static EldeLio.Logger;

namespace EldeLio
{
    /// <summary>
    /// This extension holds the linked video out signals and maps them to the video in signals.
    /// </summary>
    public class DatasetVideoStream : LoggerObject, ISupportSubConfig
    {
        /// <summary>
        /// Register the channel link selection event after creation
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // if video is within timelog, modify the name
            if (IsTimelogVideoStream)
                ModifyName(NodeSearchMode.Local);

            ((IMalChannelLinkContainer)MalNode).ChannelLinkSelection += VideoInSignalSelectionHandler;
        }

        /// <summary>
        /// Unregister the channel link selection event after creation
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            ((IMalChannelLinkContainer)MalNode).ChannelLinkSelection -= VideoInSignalSelectionHandler;
        }

        /// <summary>
        /// Register the channel link selection event after loading a configuration
        /// </summary>
        public override void InitAfterLoad()
        {
            ((IMalChannelLinkContainer)MalNode).ChannelLinkSelection += VideoInSignalSelectionHandler;
        }

        /// <summary>
        /// Determines whether this extension is a non-master signal for timelog
        /// </summary>
        private bool IsTimelogVideoStream
        {
            get
            {
                // Timelog mode depends only on having an MDF 4.1 file format ancestor. Moving the
                // stream elsewhere changes naming, sub-config support, the name check and the
                // export wrapper.
                return this.GetAncestorWithExtensionType(typeof(DatasetFileFormatMdf41)) != null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the "Add sub-configuration" option should be available for this item.
        /// This should only be available for non-master signals.
        /// </summary>
        /// <returns>True for non-master signals</returns>
        public override bool CreateSubConfigSupported
        {
            get
            {
                // Sub-configurations are offered only in timelog mode.
                return IsTimelogVideoStream;
            }
        }

        /// <summary>
        /// Validation callback for channel link dropping in a signal.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        protected void VideoInSignalSelectionHandler(object sender, ChannelLinkSelectionEventArgs e)
        {
            // Only sources whose extension is VideoInSignal can be linked; every other source is
            // rejected.
            if (((IMalNode)e.SourceChannel).Extension is VideoInSignal)
                e.Allowed = true;
            else
                e.Allowed = false;
        }

        /// <summary>
        /// Check name uniqueness for timelog groups
        /// </summary>
        /// <returns>Configuration state of the child</returns>
        public ConfigurationState CheckUniqueTimelogGroupNames()
        {
            ConfigurationState state = ConfigurationState.Ok;

            // Outside timelog mode names are not checked and Ok is returned.
            if (!IsTimelogVideoStream)
                return state;

            // Only active siblings of the three group kinds are compared, and the node itself is
            // excluded. The string comparison is case-sensitive, so "Cam" and "cam" do not
            // collide.
            bool sameEntityNameExists = MalNode.ParentMalNode.ChildMalNodeList.Where
                (x => x.Extension is TimelogSignalGroup || x.Extension is DatasetVideoStream || x.Extension is TimelogTriggerGroup).Any
                (x => x != MalNode && x.Active && x.Name == MalNode.Name);

            state |= ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Resources.ErrorNotAllowedEqualNames, sameEntityNameExists);

            return state;
        }

        /// <summary>
        /// Check configuration of the object.
        /// This is called when opening the configuration with "Check configuration".
        /// </summary>
        /// <returns>Configuration state of the this object</returns>
        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | CheckUniqueTimelogGroupNames();
        }

        /// <summary>
        /// Gets the node type names which are used for automatic container sorting.
        /// </summary>
        protected override string[] GetIndexSelectionTypeNames()
        {
            return Timelog.SortedChildNodeTypeNames;
        }

        /// <summary>
        /// Indicates if the extension can be exported.
        /// Group should only be included in configurations if at least one signal is exported.
        /// </summary>
        public override bool CanExport()
        {
            // check for at least one active signal/calc channel in the group
            if (!MalNode.ChildMalNodeList.Any(x => ((LoggerObject)x.Extension).CanExport()))
                return false;
            // Any on an empty child list is false, so a stream without exportable children is
            // never exported.
            return base.CanExport();
        }

        /// <summary>
        /// Implement the export to XML file in DataLog format.
        /// </summary>
        /// <param name="iw">Data log writer.</param>
        public string DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Nothing is written when the stream cannot export.
            if (!CanExport())
                return string.Empty;

            // The opening tag and the closing tag below use the same condition, so they always
            // stay paired. Outside timelog mode, children are written without a group wrapper.
            if (IsTimelogVideoStream)
            {
                iw.WriteOpenTag("group");
                iw.WriteLine("name='{0}'", MalNode.Name);

                iw.WriteParameter("samplerate", MalNode, DatalogParameterType.Double);
            }

            foreach (var x in MalNode.ChildExtensionList)
            {
                // Children that are not LoggerObject are skipped.
                if (x is LoggerObject loggerObject)
                {
                    loggerObject.DoExport(iw);
                }
            }

            if (IsTimelogVideoStream)
                iw.WriteCloseTag("group");

            return string.Empty;
        }

    }
}
