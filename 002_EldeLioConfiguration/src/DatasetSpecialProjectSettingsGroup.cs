/*
 * Links a special settings group to a project comment node by name. LinkName reads and writes the
 * "commentParent" parameter, and LinkTargetGuid is persisted in "linkTargetGuid". LinkTargetNode
 * is held only in memory. On user creation, load, commentParent change and dialog selection, the
 * code searches all project comment nodes of the system for one whose name equals commentParent.
 * When it finds one, CreateLink stores that node and its GUID. CheckConfiguration adds a warning
 * when commentParent names none of the comment reference nodes.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared;
using System.CodeDom;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class DatasetSpecialProjectSettingsGroup : LoggerObject, ISingleCustomLink
    {
        #region ICustomLink implementation
        public override void InitAfterUserCreate()
        {
            // FindSourceLink returns the first node whose Name equals CommentParent. When there is
            // none, the group stays unlinked. Linking happens before the base initialization runs.
            IMalNode sourceNode = CustomLinkSingle.FindSourceLink(Datasets.GetAllProjectCommentNodesOfSystem(MalNode.MalSystem), MalNode);
            if (sourceNode != null)
            {
                CustomLinkSingle.CreateLink(sourceNode, MalNode);
            }

            base.InitAfterUserCreate();
        }

        public override void InitAfterLoad()
        {
            // LinkTargetNode is not a persisted parameter, so after a fresh load it is null and
            // the name lookup runs.
            if (!CustomLinkSingle.LinkEstablished(MalNode))
            {
                IMalNode sourceNode = CustomLinkSingle.FindSourceLink(Datasets.GetAllProjectCommentNodesOfSystem(MalNode.MalSystem), MalNode);
                if (sourceNode != null)
                {
                    CustomLinkSingle.CreateLink(sourceNode, MalNode);
                }
            }

            base.InitAfterLoad();
        }

        public IMalNode LinkTargetNode { get; set; }

        public string LinkTargetGuid
        {
            get
            {
                return MalNode.ReadParameterValue("linkTargetGuid", string.Empty).ToString();
            }
            set
            {
                MalNode.SetParameter("linkTargetGuid", value);
            }
        }

        public string LinkName
        {
            get
            {
                return CommentParent;
            }
            set
            {
                CommentParent = value;
            }
        }

        public List<IMalNode> GetSourceNodesForTarget(IMalNode node)
        {
            return Datasets.GetAllProjectCommentNodesOfSystem(node.MalSystem);
        }

        #endregion

        #region name notifications

        /// <summary>
        /// When the new name matches no comment node, CreateLink is not called, and the previous
        /// LinkTargetNode and GUID stay as they were.
        /// </summary>
        public void NotificationCommentParent(string newValue)
        {
            IMalNode sourceNode = CustomLinkSingle.FindSourceLink(Datasets.GetAllProjectCommentNodesOfSystem(MalNode.MalSystem), MalNode);
            if (sourceNode != null)
            {
                CustomLinkSingle.CreateLink(sourceNode, MalNode);
            }

        }

        /// <summary>
        /// FindLinkUpdateValue finds the targets pointing at this source, first by reference, then
        /// by GUID, then by name. It links any that are unlinked and copies the source's current
        /// name into their LinkName. A null node returns immediately.
        /// </summary>
        public static void CommentParentChanged(IMalNode malNode)
        {
            CustomLinkSingle.FindLinkUpdateValue(malNode);
        }


        #endregion


        // extension properties
        public string CommentParent
        {
            get { return (string)MalNode.GetParameter("commentParent"); }
            set { MalNode.SetParameter("commentParent", value); }
        }

        [ExcludeFromCodeCoverage]
        public IMalNode ShowCommentSelection(IMalNode[] nodes)
        {
            // If the dialog returns null, nothing is linked and null is returned to the caller.
            List<IMalNode> nodeCommentRefereces = DatasetProjectSettings.GetCommentReferenceNodes(MalNode);
            IMalNode node = ShowSelectionDialog(
                nodes,
                "commentParent",
                nodeCommentRefereces,
                Resources.DialogTitle_ProjectSettings);
            if (node != null)
            {
                CustomLinkSingle.CreateLink(node, MalNode);
            }

            return node;
        }

        public ConfigurationState CheckCommentParent()
        {
            // An empty commentParent never warns. A non-empty name warns when no reference node
            // has that name, including when there are no reference nodes at all, because
            // TrueForAll on an empty list is true.
            bool warning = (!string.IsNullOrEmpty(CommentParent)) && DatasetProjectSettings.GetCommentReferenceNodes(MalNode).TrueForAll(x => (x.Name != CommentParent));
            return ManageWarningStatus(UniqueStatusId.WarningInvalidParentCommentReference, Resources.WarningInvalidParentCommentReference, warning);
        }

        /// <summary>
        /// overrides parent implementation
        /// </summary>
        /// <returns></returns>
        public override ConfigurationState CheckConfiguration()
        {
            return base.CheckConfiguration() | CheckCommentParent();
        }
    }
}
