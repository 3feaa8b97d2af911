/*
 * Keeps the transfer events of a data transfer in step with Azure server nodes. On user creation
 * it finds the owning DataTransferConnection, walks the TransferEvents under the enclosing
 * DataTransfer node and makes sure each event target for that connection has a
 * TargetFileServerGroup child. On user deletion it removes such a group again, but only when the
 * group is left empty. Child nodes are initialized after the groups are ensured and cleaned up
 * before the groups are inspected.
 */
namespace EldeLio
{
    using System.Linq;
    using CALVETIX;
    using CALVETIX.IPEmotion.Acquisition.MalApi;

    public class AzureServerNode : LoggerObject
    {
        public override void InitAfterUserCreate()
        {
            // The connection is taken from the parent's extension, or from the grandparent's when
            // the parent is not a DataTransferConnection.
            var connection =
                MalNode.ParentMalNode.Extension as DataTransferConnection ??
                MalNode.ParentMalNode.ParentMalNode.Extension as DataTransferConnection;

            if (connection != null)
            {
                var dataTransferNode = MalNode.GetAncestorOfType("DataTransfer");
                if (dataTransferNode != null)
                {
                    var eventsNode = dataTransferNode.GetFirstChildOfType("TransferEvents", false);
                    if (eventsNode != null)
                    {
                        // SelectMany flattens two levels, so the candidates are the grandchildren
                        // of TransferEvents. A target matches when its TargetType equals the
                        // connection type, or when it is "default" and the connection is used as
                        // default; && binds tighter than ||.
                        foreach (var eventNode in eventsNode.ChildMalNodeList.SelectMany(x => x.ChildMalNodeList).Where(x =>
                            x.Extension is Target && (((Target) x.Extension).TargetType == connection.Type ||
                                                      ((Target) x.Extension).TargetType == "default" &&
                                                      connection.UseAsDefault)).ToList())
                        {
                            // The group is added only if none exists, so creating several servers
                            // for one connection does not duplicate it.
                            if (eventNode.ChildMalNodeList.All(x => x.TypeName != "TargetFileServerGroup"))
                                eventNode.AddComponent("TargetFileServerGroup");
                        }
                    }
                }
            }

            InitAfterUserCreateForChildren();
        }

        public override void CleanupBeforeUserDelete()
        {
            // Children are cleaned up first, so their removal is already reflected when the group
            // is checked for emptiness below.
            CleanupBeforeUserDeleteForChildren();

            var connection =
                MalNode.ParentMalNode.Extension as DataTransferConnection ??
                MalNode.ParentMalNode.ParentMalNode.Extension as DataTransferConnection;

            if (connection != null)
            {
                var dataTransferNode = MalNode.GetAncestorOfType("DataTransfer");
                if (dataTransferNode != null)
                {
                    var eventsNode = dataTransferNode.GetFirstChildOfType("TransferEvents", false);
                    if (eventsNode != null)
                    {
                        foreach (var eventNode in eventsNode.ChildMalNodeList.SelectMany(x => x.ChildMalNodeList).Where(x =>
                            x.Extension is Target && (((Target) x.Extension).TargetType == connection.Type ||
                                                      ((Target) x.Extension).TargetType == "default" &&
                                                      connection.UseAsDefault)).ToList())
                        {
                            var fgNode = eventNode.ChildMalNodeList.Find(x => x.TypeName == "TargetFileServerGroup");
                            // A group that still has children is kept, and events without a group
                            // are skipped.
                            if (fgNode != null && fgNode.ChildMalNodeList.Count <= 0)
                                eventNode.RemoveComponent(fgNode);
                        }
                    }
                }
            }
        }
    }
}
