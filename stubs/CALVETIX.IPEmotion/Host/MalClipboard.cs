// Host stand-in: the user's paste of a copied node onto a node of the project tree, with the plug-in hook the host calls.
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace CALVETIX.IPEmotion.Host
{
    public static class MalClipboard
    {
        /// <summary>
        /// Pastes a copy of the source, made as the project loader makes nodes, onto the target: the target's PasteNotification
        /// may return the node where the paste lands instead or the copy itself (nothing is pasted); else the copy goes below
        /// the target if the host's add check (MalPlugIn.MayAdd) lets it in, and its nodes are set up as loaded ones
        /// (InitAfterLoad on each, after their extensions are made). The node landed on takes the copy's settings: the
        /// parameters the node description gives its TypeName (not the plug-in's own, such as ids and link targets). Returns the
        /// node pasted to, null for none.
        /// </summary>
        public static IMalNode Paste(IMalNode source, IMalNode target)
        {
            MalNode copy = MalProject.Copy((MalNode)source);
            var landing = (IMalNode)MalPlugIn.CallHook(target, "PasteNotification", copy);
            if (landing == null && copy.PlugIn.MayAdd(target, copy.TypeName))
            {
                ((MalNode)target).Insert(copy, target.ChildMalNodeList.Count);
                copy.Subtree().ToList().ForEach(x => copy.PlugIn.CreateExtension((MalNode)x));
                copy.Subtree().ToList().ForEach(x => MalPlugIn.CallHook(x, "InitAfterLoad"));
                return copy;
            }
            if (landing == copy || landing == null)
            {
                return null;
            }
            MalNode described = copy.PlugIn.NewNode(landing.TypeName, landing.Name);
            foreach (string name in copy.GetParameterList().Where(x => described.HasParameterValue(x) || copy.PlugIn.ParameterType(landing.TypeName, x) != null))
            {
                landing.SetParameter(name, copy.GetParameter(name));
            }
            return landing;
        }
    }
}
