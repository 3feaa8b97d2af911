/*
 * Shows a linked channel's display name, precision and video flag by reading them from the linked
 * channel when one exists, and otherwise from cached "_Display…" and "_IsVideoInSignal" parameters
 * on this node. OnPreSaveEvent copies the channel's values into that cache; it is subscribed to
 * the logger's PreSaveEvent on create or load and unsubscribed before delete. DoExport also calls
 * it before writing a displayname parameter, which it leaves empty when the name adds nothing.
 */
namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Forms;
    using Properties = EldeLio.Configuration.Properties;

    /// <summary>
    /// DisplayChannelBase class
    /// </summary>
    public class DisplayChannelBase : ChannelLink, ISupportSubConfig
    {
        #region Methods

        /// <summary>
        /// Initialization handler after user created the object
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ((Logger)this.MalNode.MalSystem.Extension).PreSaveEvent += this.OnPreSaveEvent;
            // The handler refreshes the cache at each save, so the getters can still return values
            // later when the link is unresolved; CleanupBeforeUserDelete detaches it again.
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

        /// <summary>
        /// Gets or sets display name
        /// </summary>
        public string DisplayName
        {
            get
            {
                IMalChannel eChannel = ((IMalChannelLink)this.MalNode).LinkedChannel as IMalChannel;
                if (eChannel != null)
                {
                    return eChannel.DisplayIdentifier;
                }
                else
                {
                    // With no linked channel, the cached name is used, or the node's own name if
                    // nothing was cached.
                    return this.MalNode.ReadParameterValue("_DisplayName", this.MalNode.Name).ToString();
                }
            }

            set
            {
                // Writes both to the linked channel and to the cache, so the getter returns the
                // same value whether or not the link resolves later.
                if (((IMalChannelLink)this.MalNode).LinkedChannel is IMalChannel)
                {
                    ((IMalChannel)((IMalChannelLink)this.MalNode).LinkedChannel).DisplayIdentifier = value;
                }

                this.MalNode.WriteParameterValue("_DisplayName", value);
            }
        }

        /// <summary>
        /// Gets or sets display precision
        /// </summary>
        public string DisplayPrecision
        {
            get
            {
                IMalChannel eChannel = ((IMalChannelLink)this.MalNode).LinkedChannel as IMalChannel;
                // Without a channel, the cached value is used, defaulting to 2; a negative count
                // means automatic precision.
                int pre = eChannel == null ? (int)this.MalNode.ReadParameterValue("_DisplayPrecision", 2) : eChannel.DigitsAfterDecimalPoint;
                if (pre >= 0)
                {
                    return pre.ToString();
                }

                // For example, a channel with DigitsAfterDecimalPoint of -1 yields the
                // automatic-precision text instead of a number.
                return Properties.Resources.DisplayPrecisionAutomatic;
            }

            set
            {
                // The automatic text maps to -1; any other text must parse as an integer, or
                // int.Parse throws.
                int pre = value != Properties.Resources.DisplayPrecisionAutomatic ? int.Parse(value) : -1;
                IMalChannel eChannel = ((IMalChannelLink)this.MalNode).LinkedChannel as IMalChannel;
                if (eChannel != null)
                {
                    eChannel.DigitsAfterDecimalPoint = pre;
                    if (pre < 0)
                    {
                        // The cache stores the concrete automatic digit count rather than -1. For
                        // example, -1 with an automatic count of 3 caches 3, so an unlinked getter
                        // later shows "3".
                        pre = eChannel.DigitsAfterDecimalPointAutomatically;
                    }
                }

                this.MalNode.WriteParameterValue("_DisplayPrecision", pre);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether is video in signal
        /// </summary>
        public bool IsVideoInSignal
        {
            get
            {
                IMalChannel eChannel = ((IMalChannelLink)this.MalNode).LinkedChannel as IMalChannel;
                if (eChannel != null)
                {
                    return eChannel.Extension is VideoInSignal;
                }
                else
                {
                    return (bool)this.MalNode.ReadParameterValue("_IsVideoInSignal", false);
                }
            }

            set
            {
                IMalChannel eChannel = ((IMalChannelLink)this.MalNode).LinkedChannel as IMalChannel;
                if (eChannel != null)
                {
                    // The assigned value is ignored: the flag is re-derived from the linked
                    // channel, and nothing is written when unlinked.
                    this.MalNode.WriteParameterValue("_IsVideoInSignal", eChannel.Extension is VideoInSignal);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to force export display name
        /// </summary>
        public bool ForceExportDisplayName
        {
            get
            {
                // Stored on the grandparent node, so the setting is shared by every channel under
                // that same grandparent.
                return (bool)this.MalNode.ParentMalNode.ParentMalNode.ReadParameterValue("ForceExportDisplayName", false);
            }

            set
            {
                this.MalNode.ParentMalNode.ParentMalNode.WriteParameterValue("ForceExportDisplayName", value);
            }
        }

        /// <summary>
        /// Export object and all children
        /// </summary>
        /// <param name="iw">Configuration writer</param>
        /// <returns>String with export info</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            base.DoExport(iw);
            // Refreshes the cache first, so the DisplayName read below matches the current
            // channel.
            this.OnPreSaveEvent(this, new EventArgs());
            IMalChannel eChannel = ((IMalChannelLink)this.MalNode).LinkedChannel as IMalChannel;
            // The name is written when forced, when a linked channel's display identifier differs
            // from the node name, or when unlinked and NamespaceSignal does not end with the name
            // in single quotes. For example, an unlinked "Speed" whose NamespaceSignal ends in
            // 'Speed' exports an empty string.
            iw.WriteParameter("displayname", this.ForceExportDisplayName || (eChannel != null && this.DisplayName != this.MalNode.Name) || (eChannel == null && !this.NamespaceSignal.EndsWith("'" + this.DisplayName + "'")) ? this.DisplayName : string.Empty, DatalogParameterType.String);
            return string.Empty;
        }

        /// <summary>
        /// Called before the subconfiguration is saved.
        /// </summary>
        /// <param name="sender">the sender object</param>
        /// <param name="e">the event argument object</param>
        public void OnPreSaveEvent(object sender, EventArgs e)
        {
            IMalChannel eChannel = ((IMalChannelLink)this.MalNode).LinkedChannel as IMalChannel;

            if (eChannel != null)
            {
                this.MalNode.WriteParameterValue("_DisplayName", eChannel.DisplayIdentifier);
                // A negative precision is cached as the automatic count, matching the
                // DisplayPrecision setter.
                this.MalNode.WriteParameterValue("_DisplayPrecision", eChannel.DigitsAfterDecimalPoint < 0 ? eChannel.DigitsAfterDecimalPointAutomatically : eChannel.DigitsAfterDecimalPoint);
                this.MalNode.WriteParameterValue("_IsVideoInSignal", eChannel.Extension is VideoInSignal);
            }
        }
        #endregion
    }
}
