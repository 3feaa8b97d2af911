/*
 * Alias group that, when its node is an IMalChannelAliasContainer, subscribes to
 * ChannelAliasSelection after creation and after load and unsubscribes before deletion. While
 * subscribed, its handler decides which source channels may be picked for an alias.
 */
using System.Diagnostics.CodeAnalysis;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace EldeLio {
    public class SignalAliasGroup : LoggerObject {
        public override void InitAfterUserCreate() {
            if (MalNode is IMalChannelAliasContainer container) {
                container.ChannelAliasSelection += AliasSignalSelectionHandler;
            }
        }

        [ExcludeFromCodeCoverage]
        public override void CleanupBeforeUserDelete() {
            if (MalNode is IMalChannelAliasContainer container) {
                container.ChannelAliasSelection -= AliasSignalSelectionHandler;
            }
        }

        [ExcludeFromCodeCoverage]
        public override void InitAfterLoad() {
            if (MalNode is IMalChannelAliasContainer container) {
                container.ChannelAliasSelection += AliasSignalSelectionHandler;
            }
        }

        /// <summary>
        /// Sets Allowed to false for audio or video input sources and to true for anything else, so
        /// those signals cannot be aliased.
        /// </summary>
        protected void AliasSignalSelectionHandler(object sender, ChannelAliasSelectionEventArgs e) {
            e.Allowed = !(e.SourceChannel.Extension is AudioInSignal) && !(e.SourceChannel.Extension is VideoInSignal);
        }
    }
}
