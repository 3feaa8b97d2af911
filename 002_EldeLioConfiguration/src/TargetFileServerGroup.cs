using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// This class is extension of the fileserver group under transmission event.
    /// It has some unique functions which are not suitable for all datalog targets.
    /// </summary>
    public class TargetFileServerGroup : LoggerObject, IFileServerLinkContainer, ICustomLinkContainer
    {
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            AddCustomLinks();
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            SyncCustomLinks();
        }

        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete()
        {
            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// check if a link target type is suitable for that datalog target
        /// </summary>
        /// <param name="linkTargetNode">link target type</param>
        /// <returns>type of link</returns>
        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            // A server qualifies only if it sits below a DataTransferConnection that matches the
            // type of the Target this group belongs to.
            if (!(linkTargetNode.Extension is FileServer))
            {
                return string.Empty;
            }
            IMalNode connectionNode = GetAncestorWithExtensionType(linkTargetNode, typeof(DataTransferConnection));
            if (connectionNode == null)
            {
                return string.Empty;
            }
            DataTransferConnection connection = connectionNode.Extension as DataTransferConnection;
            // The group's parent must be a Target. Anywhere else no server is linkable.
            Target targetExt = MalNode.ParentMalNode.Extension as Target;
            if ((connection == null) || (targetExt == null))
            {
                return string.Empty;
            }
            // Accepted when the types are equal, or when the target type is "default" and the
            // connection is used as default. Example: a target of type "default" accepts servers
            // of any connection flagged UseAsDefault.
            if ((connection.Type != targetExt.TargetType) && ((targetExt.TargetType != "default") || !connection.UseAsDefault))
            {
                return string.Empty;
            }
            return "TargetFileServerLink";
        }

        /// <summary>
        /// this container is intended to link file servers, no matter in which
        /// TransferEvents subsystem they are configured
        /// </summary>
        /// <returns>List of link target nodes</returns>
        public List<IMalNode> GetLinkTargetNodes()
        {
            // Every FileServer found is filtered through GetLinkTypeName, so only servers of
            // matching connections are offered.
            return ((IMalNode)MalNode.MalSystem).GetChildListOfType("FileServer", true).Where(x => !string.IsNullOrEmpty(GetLinkTypeName(x))).ToList();
        }

        /// <summary>
        /// function to initialize custom link if user has created a new link
        /// </summary>
        /// <param name="linkTargetNode">target node to link</param>
        /// <param name="linkNode">happy new link</param>
        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // The casts require a TargetFileServerLink on the link and a FileServer on the target.
            // The server address is copied from the target's IpAddr when the link is initialised.
            linkNode.Visible = MalNode.Visible;
            ((TargetFileServerLink)linkNode.Extension).ServerAddr = ((FileServer)linkTargetNode.Extension).IpAddr;
        }

        /// <summary>
        /// function to define where to put new custom link node in subsytem list
        /// no matter what we return, index will always be set to default because the
        /// new link is not added at user creation but will be instanciated later
        /// </summary>
        /// <param name="linkTargetNode">link target node</param>
        /// <param name="linkNode">link node</param>
        /// <returns>less than 0 to add link to end of list</returns>
        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            return -1;
        }

        /// <summary>
        /// nothing to do here
        /// </summary>
        /// <param name="linkNode">link node</param>
        /// <returns>empty string, because this is not a custom link subsystem which is linked to a target</returns>
        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return string.Empty;
        }

        /// <summary>
        /// check state of links and set warning if required
        /// </summary>
        /// <returns>state</returns>
        public ConfigurationState CheckStateOfCustomLinks()
        {
            ConfigurationState state = ConfigurationState.Ok;
            // Same warning rule as the dataset group: an inactive link node whose link is still
            // active. Every child must carry a CustomLink extension.
            bool transmittedTargetInactive = MalNode.ChildMalNodeList.Any(link => !link.Active && ((CustomLink)link.Extension).LinkActive);

            state |= ManageWarningStatus(UniqueStatusId.WarningTransmittedDatasetInactive, EldeLio.Configuration.Properties.Resources.WarningTransmittedDatasetInactive, transmittedTargetInactive);
            return state;
        }

        /// <summary>
        /// check state of datasets and links
        /// </summary>
        /// <returns>configuration state</returns>
        public override ConfigurationState CheckConfiguration()
        {
            var state = ConfigurationState.Ok;
            state |= CheckStateOfCustomLinks();
            return state;
        }
    }
}
