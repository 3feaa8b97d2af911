/*
 * Shared base for display pages. It blocks audio signals when channels are picked for a page,
 * keeps pages in step with added or removed signals, and writes a page's channel links to a
 * datalogger configuration. The selection handler is attached to the node's ChannelLinkSelection
 * event after creation or load and detached before deletion. The static AddSignal and RemoveSignal
 * search every page under the system's Displays node and call the AddChannelLinkForSignal and
 * RemoveChannelLinkForSignal overrides, which do nothing in this class. DoSubConfigExport finds
 * the page among the given nodes and wraps DoExport's output in a display element.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio {
    public class DisplayPageBase : LoggerObject, ISupportSubConfig {

        /// <summary>
        /// The node's type decides which event is used; a node that is neither type gets no
        /// handler, so audio signals are not blocked on it.
        /// </summary>
        public override void InitAfterUserCreate() {
            // MalSystem is a mal-service --> open ABK
            if (MalNode is IMalServiceOpenAbk) {
                ((IMalServiceOpenAbk)MalNode).ChannelLinkSelection += DisplaySignalSelectionHandler;
            } else if (MalNode is IMalChannelLinkContainer) {
                ((IMalChannelLinkContainer)MalNode).ChannelLinkSelection += DisplaySignalSelectionHandler;
            }
        }

        /// <summary>
        /// Must mirror the subscriptions made in InitAfterUserCreate and InitAfterLoad, so the
        /// handler is detached from the same event it was attached to.
        /// </summary>
        public override void CleanupBeforeUserDelete() {
            // MalSystem is a mal-service --> open ABK
            if (MalNode is IMalServiceOpenAbk) {
                ((IMalServiceOpenAbk) MalNode).ChannelLinkSelection -= DisplaySignalSelectionHandler;
            } else if (MalNode is IMalChannelLinkContainer) {
                ((IMalChannelLinkContainer) MalNode).ChannelLinkSelection -= DisplaySignalSelectionHandler;
            }
        }

        public override void InitAfterLoad() {
            // MalSystem is a mal-service --> open ABK
            if (MalNode is IMalServiceOpenAbk) {
                ((IMalServiceOpenAbk) MalNode).ChannelLinkSelection += DisplaySignalSelectionHandler;
            } else if (MalNode is IMalChannelLinkContainer) {
                ((IMalChannelLinkContainer)MalNode).ChannelLinkSelection += DisplaySignalSelectionHandler;
            }
        }

        /// <summary>
        /// Sets Allowed for each proposed source channel; it is false only when that channel's
        /// extension is an AudioInSignal.
        /// </summary>
        protected void DisplaySignalSelectionHandler(object sender, ChannelLinkSelectionEventArgs e) {
            // audio is not allowed to be displayed!
            e.Allowed = !(((IMalNode) e.SourceChannel).Extension is AudioInSignal);
        }

        /// <summary>
        /// Check which Display Channel Links A are linked to sourceNode and
        /// inform AutoFilter b that he can also filter this child of display
        /// </summary>
        /// <param name="sourceNode"></param>
        /// <param name="channelCrossReference"></param>
        public override void BuildCrossReference(IMalNode sourceNode, IMalChannelCrossReference channelCrossReference)
        {
            // If any child link targets sourceNode, this page is recorded once in the
            // cross-reference with the node's comment as its description; the base call always
            // runs afterwards.
            if (MalNode.ChildMalNodeList.OfType<IMalChannelLink>().Any(x => x.LinkedChannel == sourceNode))
            {
                channelCrossReference.AddCrossReference(MalNode, Configuration.Properties.Resources.DisplaySignalGroup, MalNode.Comment, Configuration.Properties.Resources.Signal);
            }
            base.BuildCrossReference(sourceNode, channelCrossReference);
        }

        public static void DoExport(DatalogConfigurationWriter iw, IMalNode displayPageNode, List<IMalNode> nodes) {
            // A missing page, or a page with no children, writes nothing.
            if (displayPageNode == null || displayPageNode.ChildMalNodeList.Count == 0) {
                return;
            }
            
            // only export active channel links
            List<IMalChannel> activeSignals = displayPageNode.MalSystem.GetActiveChannelList();
            // Every child is cast to IMalChannelLink, so a page's children are expected to be
            // channel links. A link is kept only when its channel is active and the link itself is
            // among the given nodes.
            List<IMalNode> displayChannelLinks = displayPageNode.ChildMalNodeList
                .Where(x => activeSignals.Contains(((IMalChannelLink)x).LinkedChannel) && nodes.Contains(x))
                .ToList();

            // CanManual signals will be exported in their own block
            List<IMalNode> linksToExport = displayChannelLinks
                .Where(x => ((IMalChannelLink) x).LinkedChannel.Extension is SignalCanManual)
                .OrderBy(x => ((SignalCanManual)((IMalChannelLink)x).LinkedChannel.Extension).ExportOrder)
                .ToList();
            // Resulting order: SignalCanManual links sorted by ExportOrder, then all other kept
            // links in child order. For example, manual links with ExportOrder 3 and 1 plus one
            // plain link export as 1, 3, then the plain link.
            linksToExport.AddRange(displayChannelLinks.Where(x => !(((IMalChannelLink)x).LinkedChannel.Extension is SignalCanManual)));

            // Links tied to a sub-config that have no linked channel are appended last; this
            // selection ignores both the active-signal filter and the nodes filter.
            List<IMalNode> tagSignals = displayPageNode.ChildMalNodeList
                .Where(x => ((LoggerObject)x.Extension).IsLinkedToSubConfig && ((IMalChannelLink)x).LinkedChannel == null)
                .ToList();
            linksToExport.AddRange(tagSignals);
            // EXPORT CHANNEL LINKS
            foreach (IMalNode displayChannelLinkNode in linksToExport) {
                DisplayChannelBase displayChannelLink = displayChannelLinkNode.Extension as DisplayChannelBase;
                // Children whose extension is not a DisplayChannelBase are skipped without output.
                displayChannelLink?.DoExport(iw);
            }
        }

        /// <summary>
        /// Uses a page found in nodes if there is one; otherwise it uses the parent of the first
        /// display channel, and with neither it writes nothing. The element's name comes from the
        /// page's parent node.
        /// </summary>
        public static void DoSubConfigExport(DatalogConfigurationWriter iw, List<IMalNode> nodes) {
            // find display page node parent
            IMalNode displayPage = nodes.Find(x => x.Extension is DisplayPageBase);

            // find display channel node parent if no display page node was found
            if (displayPage == null) {
                IMalNode displayChannel = nodes.FirstOrDefault(x => x.Extension is DisplayChannelBase);
                if (displayChannel == null) {
                    return;
                }
                displayPage = displayChannel.ParentMalNode;
            }
            
            // WRITE DISPLAY CONFIG
            iw.WriteOpenTag("display");
            iw.WriteParameter("name", displayPage.ParentMalNode.Name);

            DoExport(iw, displayPage, nodes);

            iw.WriteCloseTag("display");
        }

        public void AddAllEligibleSignals() {
            // Eligible means not an audio input. A signal already linked by any child is skipped,
            // so repeated calls add no duplicates.
            foreach (var signal in MalNode.MalSystem.GetChannelList().Where(SignalCanBeAddedToDisplay)) {
                // add display link only when channel is not already linked
                if (!MalNode.ChildMalNodeList.Any(x => ((IMalChannelLink)x).LinkedChannel == signal)) {
                    AddChannelLinkForSignal(signal);
                }
            }
            MalNode.AddStatusInformation(string.Empty);
        }


        /// <summary>
        /// Returns null when the system is null, has no Displays child, or that child has no
        /// DisplayBase children. Otherwise it returns the page children of every display, which may
        /// be an empty list.
        /// </summary>
        private static List<IMalNode> GetAllDisplayPagesOfSystem(IMalSystem malSystem)
        {
            if (malSystem == null)
            {
                return null;
            }
            var node = malSystem.ChildMalNodeList.Find(x => x.Extension is Displays);
            if (node == null)
            {
                return null;
            }
            var displays = node.ChildMalNodeList.Where(x => x.Extension is DisplayBase);
            if (!displays.Any())
            {
                return null;
            }
            return displays.SelectMany(display => display.ChildMalNodeList).Where(displayChild => displayChild.Extension is DisplayPageBase).ToList();
        }

        public static void AddSignal(IMalNode signal) {
            if (!SignalCanBeAddedToDisplay(signal)) {
                return;
            }
            var displayPages = GetAllDisplayPagesOfSystem(signal.MalSystem);
            if (displayPages == null || displayPages.Count == 0) {
                return;
            }
            // Only pages whose parent display has AutoAddSignalsToDisplay set are changed. A link
            // is added unless an existing link already targets this signal with the same
            // extension.
            displayPages.Where(x => ((DisplayBase)x.ParentExtension).AutoAddSignalsToDisplay).ToList().ForEach(x =>
            {
                if (x.ChildMalNodeList.Select(k => ((IMalChannelLink)k).LinkedChannel).All(y => y != signal ||
                                                                                                y.Extension != signal.Extension))
                {
                    ((DisplayPageBase)x.Extension).AddChannelLinkForSignal(signal);
                }
            });
        }

        [ExcludeFromCodeCoverage]
        public static void RemoveSignal(IMalNode signal) {
            if (!SignalCanBeAddedToDisplay(signal)) {
                return;
            }
            var displayPages = GetAllDisplayPagesOfSystem(signal.MalSystem);
            if (displayPages == null || displayPages.Count == 0) {
                return;
            }
            // Removes links only on auto-adding displays, and only when a link to this signal with
            // the same extension exists.
            displayPages.Where(x => ((DisplayBase)x.ParentExtension).AutoAddSignalsToDisplay).ToList().ForEach(x => {
                if (x.ChildMalNodeList.Select(k => ((IMalChannelLink)k).LinkedChannel).Any(y => y == signal &&
                                                                                                y.Extension == signal.Extension)) {
                    ((DisplayPageBase)x.Extension).RemoveChannelLinkForSignal(signal);
                }
            });
        }

        /// <summary>
        /// Shared eligibility rule for adding and removing signals: every signal except an
        /// AudioInSignal qualifies.
        /// </summary>
        public static bool SignalCanBeAddedToDisplay(IMalNode signal) {
            return !(signal.Extension is AudioInSignal);
        }

        [ExcludeFromCodeCoverage]
        protected virtual void AddChannelLinkForSignal(IMalNode signal) {
            // Only implemented in derived classes
        }

        [ExcludeFromCodeCoverage]
        protected virtual void RemoveChannelLinkForSignal(IMalNode signal) {
            // Only implemented in derived classes
        }

    }
}
