/*
 * Keeps "Display LANTAVIO Channel" links under this page in step with signals: the base page calls
 * these overrides to add a link pointing at a signal, or to remove the first such link that
 * targets it.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio {
    public class DisplayLantavioPage : DisplayPageBase {
         
        protected override void AddChannelLinkForSignal(IMalNode signal) {
            IMalChannelLink lc = MalNode.AddComponent("Display LANTAVIO Channel") as IMalChannelLink;
            lc.LinkedChannel = signal;
        }

        protected override void RemoveChannelLinkForSignal(IMalNode signal) {
            IMalNode nodeToRemove = MalNode.ChildMalNodeList.Find(x => x.TypeName == "Display LANTAVIO Channel" && ((IMalChannelLink)x).LinkedChannel == signal);
            if (nodeToRemove != null) {
                MalNode.RemoveComponent(nodeToRemove);
            }
        }
    }
}
