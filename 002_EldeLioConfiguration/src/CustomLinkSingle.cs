using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Helpers for one-to-one links. A target node points at a source node by reference, guid and
    /// LinkName.
    /// </summary>
    public class CustomLinkSingle
    {
        /// <summary>
        ///     Searches for selected link targets
        /// </summary>
        /// <param name="source">Source to search link targets for</param>
        /// <param name="targets">List of link targets to search</param>
        /// <returns></returns>
        public static List<IMalNode> FindTargetLinks(IMalNode source, List<IMalNode> targets)
        {
            // compare by reference
            List<IMalNode> found = targets.Where(x => (((ISingleCustomLink)x.Extension).LinkTargetNode == source)).ToList();
            // The three stages are exclusive, and the first non-empty stage wins. A single
            // reference match hides any guid or name matches.
            if (found.Count != 0)
            {
                return found;
            }

            // compare by guid
            found = targets.Where(x => (((ISingleCustomLink)x.Extension).LinkTargetGuid == ((LoggerObject)source.Extension).Guid)).ToList();
            if (found.Count != 0)
            {
                return found;
            }

            // compare by name, respect prohibition by using node reference first
            found = targets.Where(x => (((ISingleCustomLink)x.Extension).LinkName.Equals(source.Name) && (((ISingleCustomLink)x.Extension).LinkTargetNode == null))).ToList();
            // Only unbound links are matched by name, so a link bound elsewhere is never taken by
            // a same-named source.
            return found;
        }


        public static IMalNode FindSourceLink(List<IMalNode> sources, IMalNode target)
        {
            return (FindSourceLink(sources, (ISingleCustomLink)target.Extension));
        }

        /// <summary>
        ///     Returns the first source node with the selected name of the target
        /// </summary>
        /// <param name="sources"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static IMalNode FindSourceLink(List<IMalNode> sources, ISingleCustomLink target)
        {
            // Matches by name only and returns the first hit, or null when there is none. The
            // order of sources decides between equal names.
            return sources.Find(x => x.Name == target.LinkName);
        }

        /// <summary>
        ///     The target already is linked to a source or not
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        public static bool LinkEstablished(IMalNode target)
        {
            return (((ISingleCustomLink)target.Extension).LinkTargetNode != null);
        }

        public static void CreateLink(IMalNode source, IMalNode target)
        {
            CreateLink(source, (ISingleCustomLink)target.Extension);
        }

        public static void CreateLink(IMalNode source, ISingleCustomLink target)
        {
            // Sets reference and guid but leaves LinkName unchanged. ExchangeLink updates the
            // name.
            target.LinkTargetNode = source;
            target.LinkTargetGuid = ((LoggerObject)source.Extension).Guid;
        }

        public static void SourceLinkInitAfterUserCreate(IMalNode malNode)
        {
            // backup code, if node type is copied, it maybe has the GUID of its origin
            (malNode.Extension as LoggerObject)?.ReInitializeGuid();

            // The search scope is the enclosing Dataset, or the DatasetRingbuffer when there is no
            // Dataset. The node itself is excluded.
            List<IMalNode> allLinks = Datasets.GetAllIMethodNodesOfDataset(malNode.GetAncestorOfType("Dataset")?? malNode.GetAncestorOfType("DatasetRingbuffer")).Where(x => x!= malNode && (x.Extension is ISingleCustomLink)).ToList();
            List<IMalNode> ownLinks = FindTargetLinks(malNode, allLinks);
            if (ownLinks.Count != 0)
            {
                // there is at least one child of the target node with the same name as the newly created source node
                // so link those as long as their link target node is null
                // this is important in sitations like the following: the DatasetProjectCommentGroup was deleted and Undo was triggered, in the meantime new channel 
                // settings were added which use the project comment, now if the group comes back, the new channels had to be linked to the new group
                ownLinks.ForEach(x => { CreateLink(malNode, x); });
            }
        }

        /// <summary>
        /// only create ConnectorLinked link if target is unlinked
        /// </summary>
        /// <param name="malNode"></param>
        public static void SourceLinkInitAfterLoad(IMalNode malNode)
        {
            List<IMalNode> allLinks = Datasets.GetAllIMethodNodesOfDataset(malNode.GetAncestorOfType("Dataset")?? malNode.GetAncestorOfType("DatasetRingbuffer")).Where(x => x!= malNode && (x.Extension is ISingleCustomLink)).ToList();
            List<IMalNode> ownLinks = FindTargetLinks(malNode, allLinks);
            foreach (IMalNode link in ownLinks)
            {
                // Unlike user creation, links already bound to some node keep their target after
                // load.
                if ((link != null) && (!LinkEstablished(link)))
                {
                    CreateLink(malNode, link);
                }
            }
        }

        public static void TargetLinkInitAfterUserCreate(IMalNode malNode)
        {
            // The same name-only, first-match rule applies as in FindSourceLink.
            List<IMalNode> sources = ((ISingleCustomLink)malNode.Extension).GetSourceNodesForTarget(malNode);
            IMalNode sourceNode = FindSourceLink(sources, malNode);
            if (sourceNode != null)
            {
                CreateLink(sourceNode, malNode);
            }
        }

        /// <summary>
        /// determines the level of node in tree
        /// </summary>
        /// <param name="level"></param>
        /// <param name="node"></param>
        /// <param name="excludePath"></param>
        /// <returns></returns>
        public static int ChildLevelOfNode(int level, IMalNode node, IMalNode excludePath)
        {
            // The level is incremented before the check, and the third argument is the node
            // searched for. Starting at 1, a direct child of the node returns 2 and a grandchild
            // returns 3. A miss returns -1.
            level++;
            if (node.ChildMalNodeList.Contains(excludePath))
            {
                return level;
            }
            else
            {
                foreach (IMalNode child in node.ChildMalNodeList)
                {
                    if (child != excludePath)// exclude paths leading from a -> b -> a
                    {
                        int ret = ChildLevelOfNode(level, child, excludePath);
                        if (ret != -1)
                        {
                            return ret;
                        }
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// sorts nodes based on tree proximity to base node
        /// </summary>
        /// <param name="baseMalNode"></param>
        /// <param name="sortNodes"></param>
        /// <returns></returns>
        public static List<IMalNode> SortNodesAfterTreeProximity(IMalNode baseMalNode, List<IMalNode> sortNodes)
        {
            SortedDictionary<int, IMalNode> proximity = new SortedDictionary<int, IMalNode>(); // int distance, node
            int level;
            foreach (IMalNode node in sortNodes)
            {
                // Descendants of the base node score from 2. Other descendants of its parent score
                // from 11, so a sibling of the base node is 11. Anything else scores 100.
                level = ChildLevelOfNode(1, baseMalNode, node);
                if (level == -1)
                {
                    level = ChildLevelOfNode(10, baseMalNode.ParentMalNode, node);
                }

                if (level == -1)
                {
                    level = 100;// a negative proximity should be seen less important, but should still be sortable as is
                }
                // Equal distances move to the next free key so no node is lost. Two siblings
                // become 11 and 12. Iteration is then by ascending key, nearest first.
                while (proximity.ContainsKey(level))
                {
                    level++;
                }
                proximity.Add(level, node);
            }

            return proximity.Values.ToList();
        }

        /// <summary>
        /// only used for CommentChildGroups
        /// </summary>
        /// <param name="baseMalNode"></param>
        /// <param name="targetMalNode"></param>
        /// <param name="linkCode"></param>
        public static void TargetLinkInitDetached(IMalNode baseMalNode, IMalNode targetMalNode, ISingleCustomLink linkCode)
        {
            ISingleCustomLink nodeCode = linkCode; //required to be a property of linkCode                
            List<IMalNode> sources = nodeCode.GetSourceNodesForTarget(baseMalNode);
            sources = SortNodesAfterTreeProximity(baseMalNode, sources); //required for CalibrationChannelCommentGroup only
            // Because the first name match wins, the source nearest in the tree is linked.
            IMalNode sourceNode = FindSourceLink(sources, linkCode);
            if (sourceNode != null)
            {
                CreateLink(sourceNode, nodeCode);
            }
        }

        /// <summary>
        ///     Links the target to its corresponding source if it already exists
        /// </summary>
        /// <param name="malNode"></param>
        public static void TargetLinkInitAfterLoad(IMalNode malNode)
        {
            // no need to load if relation is still established
            ISingleCustomLink target = (ISingleCustomLink)malNode.Extension;
            if (!LinkEstablished(malNode))
            {
                List<IMalNode> sources = target.GetSourceNodesForTarget(malNode);
                IMalNode sourceNode = FindSourceLink(sources, malNode);
                if (sourceNode != null)
                {
                    CreateLink(sourceNode, malNode);
                }
            }
        }

        public static void FindLinkUpdateValue(IMalNode changedSource)
        {
            if (changedSource == null) // this happens for example when a comment link target is renamed to the link name it already has, then userrename functions is triggered although the name stays the same in the end)
            {
                return;
            }
            List<IMalNode> possibleTargets = ((ISingleCustomLinkSource)changedSource.Extension).GetPossibleTargetNodesForSource(changedSource);
            List<IMalNode> ownLinks = FindTargetLinks(changedSource, possibleTargets);
            if (ownLinks == null)
            {
                return;
            }
            foreach (IMalNode node in ownLinks)
            {
                // Binds matches that are not yet bound, then copies the source's current name into
                // LinkName, so renames reach every link.
                if (!LinkEstablished(node))
                {
                    CreateLink(changedSource, node);
                }

                ExchangeLink(node);
            }
        }

        /// <summary>
        /// gets link information from node behind guid ref
        /// </summary>
        /// <param name="target"></param>
        public static void ExchangeLink(IMalNode target)
        {
            ((ISingleCustomLink)target.Extension).LinkName = ((ISingleCustomLink)target.Extension).LinkTargetNode.Name;
        }

        /// <summary>
        ///     removes any links for when for example a measurement details group is deleted as a whole
        /// </summary>
        public static void DisconnectLinks(IMalNode removedSource)
        {
            // Clears only the reference. Guid and LinkName stay, so the link can later be found
            // again by guid or name, for example after an undo.
            List<IMalNode> possibleTargets = ((ISingleCustomLinkSource)removedSource.Extension).GetPossibleTargetNodesForSource(removedSource);
            List<IMalNode> ownLinks = FindTargetLinks(removedSource, possibleTargets);
            if (ownLinks.Count != 0)
            {
                ownLinks.ForEach(ResetLink);
            }
        }

        public static void ResetLink(IMalNode nodeLink)
        {
            // Nodes without an ISingleCustomLink extension are left unchanged.
            if (nodeLink.Extension is ISingleCustomLink)
            {
                ((ISingleCustomLink)nodeLink.Extension).LinkTargetNode = null;
            }
        }
    }
}
