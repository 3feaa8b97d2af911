/*
 * When the user creates or deletes a file server, keeps a TargetFileServerGroup subnode on each
 * matching transfer-event target. Both hooks find the owning DataTransferConnection, walk up to
 * the DataTransfer ancestor and scan the grandchildren of its TransferEvents child. A grandchild
 * matches when its extension is a Target whose type equals the connection type, or whose type is
 * "default" while the connection is used as default. Creation adds the group where it is missing,
 * and deletion removes a group only when it is empty.
 */
using System;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class FileServerNode : LoggerObject
    {
        /// <summary>
        /// file server group subnode is added to all matching targets after file server is created
        /// </summary>
        public override void InitAfterUserCreate()
        {
            // The connection is looked up on the parent first and then on the grandparent. If
            // neither holds a DataTransferConnection, no target is touched and only the children
            // are initialised.
            DataTransferConnection connection = MalNode.ParentMalNode.Extension as DataTransferConnection ?? MalNode.ParentMalNode.ParentMalNode.Extension as DataTransferConnection;
            if (connection != null)
            {
                // find all targets of same type as connections targets
                IMalNode dataTransferGroup = MalNode.GetAncestorOfType("DataTransfer");
                if (dataTransferGroup != null)
                {
                    IMalNode transferEventsGroup = dataTransferGroup.GetFirstChildOfType("TransferEvents", false);
                    if (transferEventsGroup != null)
                    {
                        // Targets sit one level below the event nodes of TransferEvents. For
                        // example, a connection of type "X" with UseAsDefault true matches targets
                        // of type "X" and "default", while with UseAsDefault false it matches only
                        // "X". ToList materialises the matches before any component is added.
                        foreach (IMalNode node in transferEventsGroup.ChildMalNodeList.SelectMany(x => x.ChildMalNodeList).Where(x => (x.Extension is Target) && (((Target)x.Extension).TargetType == connection.Type || ((Target)x.Extension).TargetType == "default" && connection.UseAsDefault)).ToList())
                        {
                            // A target that already has the group is skipped, so creating another
                            // file server on the same connection does not add it twice.
                            if (node.ChildMalNodeList.All(x => x.TypeName != "TargetFileServerGroup"))
                            {
                                node.AddComponent("TargetFileServerGroup");
                            }
                        }
                    }
                }
            }
            InitAfterUserCreateForChildren();
        }

        public override void CleanupBeforeUserDelete()
        {
            CleanupBeforeUserDeleteForChildren();
            DataTransferConnection connection = MalNode.ParentMalNode.Extension as DataTransferConnection ?? MalNode.ParentMalNode.ParentMalNode.Extension as DataTransferConnection;
            if (connection != null)
            {
                // find all targets of same type as connections targets
                IMalNode dataTransferGroup = MalNode.GetAncestorOfType("DataTransfer");
                if (dataTransferGroup != null)
                {
                    IMalNode transferEventsGroup = dataTransferGroup.GetFirstChildOfType("TransferEvents", false);
                    if (transferEventsGroup != null)
                    {
                        foreach (IMalNode node in transferEventsGroup.ChildMalNodeList.SelectMany(x => x.ChildMalNodeList).Where(x => (x.Extension is Target) && (((Target)x.Extension).TargetType == connection.Type || ((Target)x.Extension).TargetType == "default" && connection.UseAsDefault)).ToList())
                        {
                            IMalNode subNode = node.ChildMalNodeList.Find(x => x.TypeName == "TargetFileServerGroup");
                            // A group that still holds child nodes is kept and only an empty one
                            // is removed.
                            if ((subNode != null) && (subNode.ChildMalNodeList.Count <= 0))
                            {
                                node.RemoveComponent(subNode);
                            }
                        }
                    }
                }
            }
        }
    }
}
