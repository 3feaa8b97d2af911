using DevExpress.Utils;
using DevExpress.XtraLayout;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    /// <summary>
    /// Keeps link nodes inside containers in step with the target nodes they point to. Each entry
    /// point resolves every container for a link type and applies one action to each.
    /// </summary>
    public class CustomLinkManager
    {
        public enum UpdateAction
        {
            Create,
            Delete,
            Rename,
            Activate,
            Deactivate,
            Sync
        }

        private static void UpdateLinks(IMalNode linkTargetNode, CustomLinkType linkType, UpdateAction action)
        {
            List<IMalNode> linkContainerNodes = GetLinkContainerNodes(linkTargetNode, linkType);
            if (linkContainerNodes != null)
            {
                foreach (IMalNode containerNode in linkContainerNodes)
                {
                    UpdateLinks(containerNode, linkTargetNode, action);
                }
            }
        }

        /// <summary>
        /// Containers without an ICustomLinkContainer extension are ignored. Every child of a
        /// container is cast to CustomLink, so a child of any other kind throws
        /// InvalidCastException.
        /// </summary>
        public static void UpdateLinks(IMalNode containerNode, IMalNode linkTargetNode, UpdateAction action)
        {
            ICustomLinkContainer customLinkContainer = containerNode.Extension as ICustomLinkContainer;
            if (customLinkContainer == null)
            {
                return;
            }
            switch (action)
            {
                case UpdateAction.Create:
                    {
                        string linkTypeName = customLinkContainer.GetLinkTypeName(linkTargetNode);
                        if (string.IsNullOrEmpty(linkTypeName))//No link added in this container
                        {
                            return;
                        }

                        IMalNode linkNode;
                        // An empty container skips the matching and always gets a new link.
                        // Otherwise matches are tried by reference, then stored guid, then unbound
                        // same-name link.
                        if (containerNode.ChildMalNodeList.Count > 0)
                        {
                            //first: check for preferred affinity target-link
                            linkNode = containerNode.ChildMalNodeList.Find(
                                x => ((CustomLink)x.Extension).LinkTargetNode == linkTargetNode);
                            if (linkNode != null)
                            {
                                //nothing to do in this case
                                return;
                            }

                            //2nd-best option: this item was already swapped for sure
                            linkNode = containerNode.ChildMalNodeList.Find(x => ((CustomLink)x.Extension).LinkTargetGuid.Equals(((LoggerObject)linkTargetNode.Extension).Guid));
                            if (linkNode != null)
                            {
                                //nothing to do in this case
                                return;
                            }

                            //next option: this item was already swapped: check for same name and no link target
                            linkNode = containerNode.ChildMalNodeList.Find(x => x.Name.Equals(linkTargetNode.Name) && ((CustomLink)x.Extension).LinkTargetNode == null);
                            if (linkNode != null)
                            {
                                // Rebinds the orphaned link only (setupOnlyLinks). Position,
                                // active state and defaults are left as they are.
                                InitializeLink(containerNode, linkTargetNode, linkNode, true);
                                return;
                            }

                            // If no child has a "linkTargetGuid" parameter, no link is added to
                            // this container.
                            if (containerNode.ChildMalNodeList.All(x => x.HasParameterValue("linkTargetGuid") == false))
                            {
                                //nothing to do -> see comment at the point of creation below
                                return;
                            }
                        }
                        // fallback: could throw an exception due to name conflicts if there are components with different types in a container
                        linkNode = customLinkContainer.AddComponent(linkTypeName, linkTargetNode.Name);
                        // A null from AddComponent leaves nothing to initialize.
                        if (linkNode != null)
                        {
                            //create custom first -> needed for dynamically added parameters (ex. in mailnode case for clientid guid)
                            InitializeLink(containerNode, linkTargetNode, linkNode);
                        }
                    }
                    break;
                case UpdateAction.Delete:
                    {
                        // Only a link bound by reference is removed. Links that would match only
                        // by guid or name stay.
                        IMalNode linkNode = containerNode.ChildMalNodeList.Find(x => ((CustomLink)x.Extension).LinkTargetNode == linkTargetNode);
                        if (linkNode != null)
                        {
                            containerNode.RemoveComponent(linkNode);
                        }
                    }
                    break;
                case UpdateAction.Rename:
                    {
                        IMalNode linkNode = containerNode.ChildMalNodeList.Find(x => ((CustomLink)x.Extension).LinkTargetNode == linkTargetNode);
                        if (linkNode != null)
                        {
                            linkNode.Name = linkTargetNode.Name;
                        }

                        //remove links with same name and no link or link dead
                        if (linkNode != null)
                        {
                            containerNode.ChildMalNodeList.Where(x => x.Name.Equals(linkTargetNode.Name) && ((CustomLink)x.Extension).LinkTargetNode == null).ToList().ForEach(x =>
                            {
                                containerNode.RemoveComponent(x); //remove the other one
                            });
                        }
                    }
                    break;
                case UpdateAction.Activate:
                case UpdateAction.Deactivate:
                    {
                        IMalNode linkNode = containerNode.ChildMalNodeList.Find(x => ((CustomLink)x.Extension).LinkTargetNode == linkTargetNode);
                        if (linkNode != null)
                        {
                            // The link's active state follows the target. Only a reference-bound
                            // link is touched.
                            linkNode.Active = action == UpdateAction.Activate;
                        }
                    }
                    break;
                case UpdateAction.Sync:
                    {
                        IMalNode linkNode = containerNode.ChildMalNodeList.Find(x => ((CustomLink)x.Extension).LinkTargetNode == linkTargetNode);
                        if (linkNode != null)
                        {
                            ((CustomLink)linkNode.Extension).SyncParameters();
                        }
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Binds the link to the target by reference and guid, and stores the target type name.
        /// With setupOnlyLinks it stops there. Otherwise it also reorders the link, copies the
        /// active state and initializes container defaults.
        /// </summary>
        public static void InitializeLink(IMalNode containerNode, IMalNode linkTargetNode, IMalNode linkNode, bool setupOnlyLinks = false)
        {
            ICustomLinkContainer containerExt = containerNode.Extension as ICustomLinkContainer;
            if (containerExt == null)
            {
                return;
            }

            LoggerObject targetExt = linkTargetNode.Extension as LoggerObject;
            CustomLink linkExt = linkNode.Extension as CustomLink;
            if (targetExt == null || linkExt == null)
            {
                return;
            }

            linkExt.LinkTargetNode = linkTargetNode;
            linkExt.LinkTargetGuid = targetExt.Guid;

            //store target typename    
            string targetTypeNameParam = containerExt.GetCustomLinkTargetTypeNameParameter(linkNode);
            // Containers that return no parameter name store no target type name.
            if (!string.IsNullOrEmpty(targetTypeNameParam))
            {
                linkNode.SetParameter(targetTypeNameParam, linkTargetNode.TypeName);
            }

            if (setupOnlyLinks)
            {
                return;
            }

            //move component
            int newIdx = containerExt.GetCustomLinkIndex(linkTargetNode, linkNode);
            // Indexes outside 0..Count-1 leave the link at the position AddComponent gave it.
            if (newIdx >= 0 && newIdx < containerNode.ChildMalNodeList.Count)
            {
                containerNode.MoveComponent(linkNode, newIdx);
            }

            //set active state
            linkNode.Active = linkTargetNode.Active;

            //deserialize unit related parameter defaults
            containerExt.InitCustomLinkData(linkTargetNode, linkNode);
        }

        /// <summary>
        /// Searches for link containers with configured links to a link target node
        /// </summary>
        /// <param name="malNode">Link target node in MAL topology</param>
        /// <param name="linkType">Link types to fetch</param>
        /// <returns>Link container nodes</returns>
        public static List<IMalNode> GetLinkContainerNodes(IMalNode malNode, CustomLinkType linkType)
        {
            // Never returns null. The list is empty when the node has no system or the link type
            // has no case.
            List<IMalNode> linkContainerNodes = new List<IMalNode>();

            IMalSystem system = malNode.MalSystem;
            if (system == null)
            {
                return linkContainerNodes;
            }

            switch (linkType)
            {
                case CustomLinkType.ConnectorBus:
                    linkContainerNodes =
                        Datasets.GetAllFileFormatNodesOfSystem(system).SelectMany(fileNode => fileNode.ChildMalNodeList).Where(x => x.Extension is IConnectorBusLinkContainer).ToList();
                    linkContainerNodes.AddRange(Datasets.GetAllSpecialDatasetCommentNodesOfSystem(system).Where(x => x.Extension is IConnectorBusLinkContainer));
                    break;

                case CustomLinkType.ConnectorEth:
                    linkContainerNodes =
                        Datasets.GetAllFileFormatNodesOfSystem(system).SelectMany(fileNode => fileNode.ChildMalNodeList).Where(x => x.Extension is IConnectorEthLinkContainer).ToList();
                    // Ethernet links can also live directly under the system, besides file formats
                    // and special dataset comments.
                    linkContainerNodes.AddRange(system.ChildMalNodeList.Where(systemChild => systemChild.Extension is IConnectorEthLinkContainer));
                    linkContainerNodes.AddRange(Datasets.GetAllSpecialDatasetCommentNodesOfSystem(system).Where(x => x.Extension is IConnectorEthLinkContainer));
                    break;

                case CustomLinkType.Trigger:
                    // Trigger link containers come from four places: Triggers/TriggerGroups, each
                    // Script's ScriptTriggerGroups, ScriptsTriggerGroupsGroup under Scripts, and
                    // monitoring range channels.
                    linkContainerNodes = system.ChildMalNodeList.Where(systemChild => systemChild.Extension is Triggers).SelectMany(triggers => triggers.ChildMalNodeList).
                        Where(x => x.TypeName == "TriggerGroups").SelectMany(triggerGroups => triggerGroups.ChildMalNodeList).Where(triggerGroup => triggerGroup.Extension is ITriggerLinkContainer).ToList();
                    linkContainerNodes.AddRange(system.ChildMalNodeList.Where(systemChild => systemChild.Extension is Scripts).SelectMany(scripts => scripts.ChildMalNodeList).Where(s => s.Extension is Script).
                        SelectMany(script => script.ChildMalNodeList).Where(x => x.TypeName == "ScriptTriggerGroups").SelectMany(triggerGroups => triggerGroups.ChildMalNodeList).Where(triggerGroup => triggerGroup.Extension is ITriggerLinkContainer));
                    linkContainerNodes.AddRange(system.ChildMalNodeList.Where(systemChild => systemChild.Extension is Scripts).SelectMany(scripts => scripts.ChildMalNodeList).Where(g => g.TypeName == "ScriptsTriggerGroupsGroup").
                        SelectMany(triggerGroups => triggerGroups.ChildMalNodeList).Where(triggerGroup => triggerGroup.Extension is ITriggerLinkContainer));
                    linkContainerNodes.AddRange(system.ChildMalNodeList.Where(systemChild => systemChild.Extension is Monitoring).SelectMany(monitoring => monitoring.ChildMalNodeList).Where(x => x.TypeName == "MonitoringRanges").
                        SelectMany(ranges => ranges.ChildMalNodeList).Where(x => x.Extension is MonitoringRangeChannel).SelectMany(range => range.ChildMalNodeList).Where(x => x.Extension is ITriggerLinkContainer));
                    break;

                case CustomLinkType.TriggerForStorage:
                    linkContainerNodes = Datasets.GetAllFileFormatNodesOfSystem(system).SelectMany(fileNode => fileNode.ChildMalNodeList).Where(x => x.Extension is ITriggerLinkStorageContainer).ToList();
                    linkContainerNodes.AddRange(Datasets.GetAllIMethodNodesOfSystem(system).Where(x => x.Extension is Timelog || x.Extension is EventWriter).SelectMany(timelog => timelog.ChildMalNodeList).Where(x => x.Extension is ITriggerLinkStorageContainer));
                    break;

                case CustomLinkType.Dataset:
                    linkContainerNodes = system.ChildMalNodeList.Where(systemChild => systemChild.Extension is Mails).SelectMany(mails => mails.ChildMalNodeList).SelectMany(mail => mail.ChildMalNodeList).Where(x => x.Extension is IDatasetLinkContainer).ToList();
                    // Dataset links are found under mails and under transfer event targets.
                    linkContainerNodes.AddRange(system.ChildMalNodeList.Where(systemChild => systemChild.Extension is DataTransfer).SelectMany(dataTransfer => dataTransfer.ChildMalNodeList).Where(x => x.Extension is TransferEvents).SelectMany(transferEvents => transferEvents.ChildMalNodeList).
                            Where(x => x.Extension is TransferEvent).SelectMany(transferEvent => transferEvent.ChildMalNodeList).Where(x => x.Extension is Target).SelectMany(targetDatasetGroup => targetDatasetGroup.ChildMalNodeList).Where(x => x.Extension is IDatasetLinkContainer));
                    break;

                case CustomLinkType.FileServer:
                    linkContainerNodes.AddRange(system.ChildMalNodeList.Where(systemChild => systemChild.Extension is DataTransfer).SelectMany(dataTransfer => dataTransfer.ChildMalNodeList).Where(x => x.Extension is TransferEvents).SelectMany(transferEvents => transferEvents.ChildMalNodeList).
                            Where(x => x.Extension is TransferEvent).SelectMany(transferEvent => transferEvent.ChildMalNodeList).Where(x => x.Extension is Target).SelectMany(targetDatasetGroup => targetDatasetGroup.ChildMalNodeList).Where(x => x.Extension is IFileServerLinkContainer));
                    break;

                case CustomLinkType.DatasetFileFormat:
                    linkContainerNodes = (system.ChildMalNodeList.Where(systemChild => systemChild.Extension is Mails).SelectMany(mails => mails.ChildMalNodeList).SelectMany(mail => mail.ChildMalNodeList).Where(x => x.Extension is IDatasetFileFormatLinkContainer).ToList());
                    break;

                case CustomLinkType.J1939Station:
                    linkContainerNodes = Datasets.GetAllIMethodNodesOfSystem(system).Where(x => x.Extension is IJ1939StationLinkContainer).ToList();
                    break;

                case CustomLinkType.DltStation:
                    linkContainerNodes = Datasets.GetAllIMethodNodesOfSystem(system).Where(x => x.Extension is IDltStationLinkContainer).ToList();
                    break;

                case CustomLinkType.DiagnosticJobSequence:
                    linkContainerNodes = Datasets.GetAllFileFormatNodesOfSystem(system).SelectMany(fileNode => fileNode.ChildMalNodeList).Where(x => x.Extension is ProtocolDiagnosticTrace).ToList();
                    break;

                case CustomLinkType.XcpStation:
                    linkContainerNodes = Datasets.GetAllSpecialDatasetCommentNodesOfSystem(system).Where(x => x.Extension is IXcpStationLinkContainer).ToList();
                    break;

                default:
                    //nothing to do here
                    break;
            }

            return linkContainerNodes;
        }

        /// <summary>
        /// Creates linking elements for a newly added MAL node
        /// </summary>
        /// <param name="linkTargetNode">MAL node to create links for in all configured container elements</param>
        /// <param name="linkType">Category of elements providing links for this node type</param>
        public static void AddLinks(IMalNode linkTargetNode, CustomLinkType linkType)
        {
            UpdateLinks(linkTargetNode, linkType, UpdateAction.Create);
        }

        /// <summary>
        /// Updates linking elements for a MAL node that has changed its name
        /// </summary>
        /// <param name="linkTargetNode">MAL node to update links for in all configured container elements</param>
        /// <param name="linkType">Category of elements providing links for this node type</param>
        public static void RenameLinks(IMalNode linkTargetNode, CustomLinkType linkType)
        {
            UpdateLinks(linkTargetNode, linkType, UpdateAction.Rename);
        }

        /// <summary>
        /// Removes links for a node about to be deleted
        /// </summary>
        /// <param name="linkTargetNode">MAL node to remove links for in all configured container elements</param>
        /// <param name="linkType">Category of elements providing links for this node type</param>
        public static void RemoveLinks(IMalNode linkTargetNode, CustomLinkType linkType)
        {
            UpdateLinks(linkTargetNode, linkType, UpdateAction.Delete);
        }

        /// <summary>
        /// Updates active state of all configured links for a node that has changed its active state
        /// </summary>
        /// <param name="linkTargetNode">MAL node to toggle links for in all configured container elements</param>
        /// <param name="linkType">Category of elements providing links for this node type</param>
        /// <param name="newActiveState">New active state</param>
        public static void ActivateLinks(IMalNode linkTargetNode, CustomLinkType linkType, bool newActiveState)
        {
            // Maps the flag to an action: true activates, false deactivates.
            UpdateLinks(linkTargetNode, linkType, newActiveState ? UpdateAction.Activate : UpdateAction.Deactivate);
        }

        /// <summary>
        /// Updates LinkTargetTypeName of all configured links for a link target whose handle has changed
        /// </summary>
        /// <param name="linkTargetNode">MAL node to toggle links for in all configured container elements</param>
        /// <param name="linkType">Category of elements providing links for this node type</param>
        public static void SyncLinkParameters(IMalNode linkTargetNode, CustomLinkType linkType)
        {
            UpdateLinks(linkTargetNode, linkType, UpdateAction.Sync);
        }
    }
}
