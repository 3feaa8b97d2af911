namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;

    /// <summary>
    /// DatasetAudioStream class
    /// </summary>
    public class DatasetAudioStream : LoggerObject
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the DatasetAudioStream class
        /// </summary>
        public DatasetAudioStream()
        {
        }
        #endregion

        #region Lifetimemethods

        /// <summary>
        /// Initialization handler after user created the object
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ((IMalChannelLinkContainer)this.MalNode).ChannelLinkSelection += AudioInSignalSelectionHandler;
        }

        /// <summary>
        /// Cleanup handler after method selected by user, and is not
        /// yet part of tree
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            ((IMalChannelLinkContainer)this.MalNode).ChannelLinkSelection -= AudioInSignalSelectionHandler;
        }

        /// <summary>
        /// Initialization handler after object is loaded from XML
        /// </summary>
        public override void InitAfterLoad()
        {
            ((IMalChannelLinkContainer)this.MalNode).ChannelLinkSelection += AudioInSignalSelectionHandler;
        }

        /// <summary>
        /// Selection handler in channel selection dialog
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event argument</param>
        protected void AudioInSignalSelectionHandler(object sender, ChannelLinkSelectionEventArgs e)
        {
            // Only channels whose extension is an AudioInSignal may be linked; the dialog rejects
            // every other source. The handler is attached on both create and load and detached on
            // delete, so each lifecycle path must add it exactly once.
            e.Allowed = e.SourceChannel.Extension is AudioInSignal;
        }

        #endregion
    }
}
