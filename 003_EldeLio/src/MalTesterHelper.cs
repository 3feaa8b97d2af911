using System.Collections.Generic;
using CALVETIX.IPEmotion.Acquisition.MalTestApi;

namespace EldeLio.Configuration.Tests
{
    public class MalTesterHelper
    {
        
        /*
         * return a child node with the given type name or null if no child of the given node has the type name
         */
        public static IMalTestNode FindFirstChildType(IMalTestNode parent, string typeName)
        {
            List<IMalTestNode> childNodes = parent.GetChildTestNodeListOfType(typeName, false);
            // A null list and an empty list both give null.
            return ((childNodes != null) && (childNodes.Count > 0)) ? childNodes[0] : null;
        }
        /*
         * return a child node with the given name or null if no child of the given node has the name
         */
        public static IMalTestNode FindFirstChildWithName(IMalTestNode parent, string name)
        {
            // Depth-first search: a node is checked before its children, and a whole subtree
            // before the next sibling, so a deep match under an earlier child wins over a later
            // direct child.
            foreach (IMalTestNode childNode in parent.ChildTestMalNodeList)
            {
                if (childNode.Name == name)
                {
                    return childNode;
                }

                IMalTestNode foundInChild = FindFirstChildWithName(childNode, name);
                if (foundInChild != null)
                {
                    return foundInChild;
                }
            }

            return null;
        }
    }
}
