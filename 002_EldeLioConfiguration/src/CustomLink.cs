using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio {

    /// <summary>
    /// Base for links that keep their target's GUID in the node parameters and resolve the target
    /// among candidates by name and link type.
    /// </summary>
    public abstract class CustomLink : LoggerObjectWithDeleteProtection {

        protected abstract string ParameterNameLinkActive { get; }

        public abstract void SyncParameters();

        public ICustomLinkContainer Container => MalNode.ParentExtension as ICustomLinkContainer;

        public virtual bool LinkActive {
            get { return (bool)MalNode.ReadParameterValue(ParameterNameLinkActive, false); }
            set { MalNode.SetParameter(ParameterNameLinkActive, value); }
        }

        public string LinkTargetGuid {
            get { return MalNode.ReadParameterValue("linkTargetGuid", string.Empty).ToString(); }
            set { MalNode.SetParameter("linkTargetGuid", value); }
        }

        public IMalNode LinkTargetNode { get; set; }


        // selection:
        // step 1: create a list of objects with same name and same link type name
        // step 2: if exactly one of them has the stored GUID, return it
        // step 3: otherwise return the first object from the first list

        public virtual IMalNode IdentifyLinkTargetNode(List<IMalNode> possibleTargetNodes) {
            // Without a container the link type of a candidate cannot be determined, so no target
            // can be chosen.
            if (Container == null) {
                return null;
            }
            var possibleLinkTargetsForName = possibleTargetNodes.Where(
                x => x.Name == MalNode.Name && 
                Container.GetLinkTypeName(x) == MalNode.TypeName).ToList();

            // Every candidate's Extension must be a LoggerObject, otherwise this cast throws.
            var targetByGuid = possibleLinkTargetsForName.Where(x => ((LoggerObject)x.Extension).Guid == LinkTargetGuid).ToList();
            if (targetByGuid.Count == 1) {
                // only if defnitly one object found, because there must not be two different objects with the same GUID 
                // in the target list and if two objects (in two differenct target list - defined by Type) exist, we have 
                // no chance to decide here which one is correct :((
                return targetByGuid[0];
            }
            // first preference, choose object in target list with same name as this one
            if (possibleLinkTargetsForName.Count >= 1) {
                // return the first one that matches 
                return possibleLinkTargetsForName[0];
            }
            return null;
        }

        public IMalNode UpdateLinkTargetNode(List<IMalNode> possibleTargetNodes) {
            // An empty candidate list leaves the stored GUID and the target node unchanged.
            if (possibleTargetNodes.Count == 0) {
                return null;
            }

            var newTarget = IdentifyLinkTargetNode(possibleTargetNodes);
            if (newTarget == null) {
                return null;
            }

            // The GUID and target are set before SyncParameters, so the sync runs with the new
            // target.
            LinkTargetGuid = ((LoggerObject)newTarget.Extension).Guid;
            LinkTargetNode = newTarget;
            SyncParameters();
            return newTarget;
        }
        
        public override bool CanExport() {
            if (!base.CanExport()) {
                return false;
            }
            if (!LinkActive) {
                return false;
            }
            // target node in other sub-config but hierarchy inside a sub-config not active
            if (!IsLinkedToSubConfig) {
                // A missing target node blocks export the same way an inactive hierarchy does.
                if (LinkTargetNode == null || !Helper.HierarchyActive(LinkTargetNode)) {
                    return false;
                }
            }

            return true;
        }
    }
}
