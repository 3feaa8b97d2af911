using System;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// DatasetAudioStreamSignal class
    /// </summary>
    public class DatasetAudioStreamSignal : ChannelLink
    {
        #region Lifetimemethods
        /// <summary>
        /// Initialization handler after user created the object
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ((Logger)this.MalNode.MalSystem.Extension).PreSaveEvent += this.OnPreSaveEvent;
            // The save hook is attached before base initialisation here and on load, and detached
            // on delete, so a deleted node no longer updates its stored device on save.
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// Initialization handler after object is loaded from XML
        /// </summary>
        public override void InitAfterLoad()
        {
            ((Logger)this.MalNode.MalSystem.Extension).PreSaveEvent += this.OnPreSaveEvent;
            base.InitAfterLoad();
        }

        /// <summary>
        /// Cleanup handler after method selected by user, and is not
        /// yet part of tree
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            ((Logger)this.MalNode.MalSystem.Extension).PreSaveEvent -= this.OnPreSaveEvent;
            base.CleanupBeforeUserDelete();
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets audio device
        /// </summary>
        public string AudioDevice
        {
            get
            {
                IMalChannelLink channelLink = (IMalChannelLink)this.MalNode;
                if (channelLink.LinkedChannel == null || channelLink.LinkedChannel.Extension == null)
                {
                    // With no resolvable link, the name stored at the last save is returned, with
                    // an empty string given as the default.
                    return this.MalNode.ReadParameterValue("_AudioDevice", string.Empty).ToString();
                }
                else
                {
                    // The cast requires the linked extension to be a LoggerObject; any other type
                    // throws an InvalidCastException.
                    LoggerObject linkedChannelExtension = (LoggerObject)channelLink.LinkedChannel.Extension;
                    // An AudioInDevice ancestor wins, and a DisplayOpenAbk ancestor is used only
                    // when there is none; with neither, the result is empty.
                    IMalNode deviceNode = linkedChannelExtension.GetAncestorWithExtensionType(typeof(AudioInDevice)) ?? linkedChannelExtension.GetAncestorWithExtensionType(typeof(DisplayOpenAbk));
                    return deviceNode != null ? deviceNode.Name : string.Empty;
                }
            }
        }

        #endregion

        #region methods
        /// <summary>
        /// Called before the subconfiguration is saved.
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the event argument object</param>
        public void OnPreSaveEvent(object sender, EventArgs e)
        {
            // Storing the resolved name before each save gives the unlinked fallback a value after
            // reload.
            this.MalNode.SetParameter("_AudioDevice", this.AudioDevice);
        }
        #endregion
    }
}
