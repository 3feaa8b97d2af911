namespace EldeLio
{
    using System;

    /// <summary>
    /// The channel link object of a signal group.
    /// </summary>
    public class ChannelLink : LoggerObject
    {
        /// <summary>
        /// Initialize user created node
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ((Logger)((CALVETIX.IPEmotion.Acquisition.MalApi.IMalNode)MalNode.MalSystem).Extension).PreSaveEvent += OnPreSaveEvent;
            base.InitAfterUserCreate();
        }

        /// <summary>
        /// Initialize object after (re)load
        /// </summary>
        public override void InitAfterLoad()
        {
            ((Logger)((CALVETIX.IPEmotion.Acquisition.MalApi.IMalNode)MalNode.MalSystem).Extension).PreSaveEvent += OnPreSaveEvent;
            base.InitAfterLoad();
        }

        /// <summary>
        /// Clean up before user delete
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            ((Logger)((CALVETIX.IPEmotion.Acquisition.MalApi.IMalNode)MalNode.MalSystem).Extension).PreSaveEvent -= OnPreSaveEvent;
            base.CleanupBeforeUserDelete();
        }

        /// <summary>
        /// Gets or sets the namespace signal.
        /// </summary>
        /// <value>The namespace signal.</value>
        public string NamespaceSignal
        {
            get
            {
                // Yields an empty string when the parameter has never been written.
                return MalNode.ReadParameterValue("_NamespaceSignal", string.Empty).ToString();
            }

            set
            {
                MalNode.WriteParameterValue("_NamespaceSignal", value);
            }
        }

        /// <summary>
        /// Checks if export should be done
        /// </summary>
        /// <returns>True if so, otherwise false</returns>
        public override bool CanExport()
        {
            if (IsAnyAncestorInactive(MalNode))
            {
                return false;
            }

            var channelLink = MalNode as CALVETIX.IPEmotion.Acquisition.MalApi.IMalChannelLink;
            if (channelLink == null)
            {
                return false;
            }

            // A link without a linked channel is exported even when the link itself is inactive,
            // because this check comes before the Active checks.
            if (channelLink.LinkedChannel == null)
            {
                return true;
            }

            if (!MalNode.Active)
            {
                return false;
            }

            if (!channelLink.LinkedChannel.Active)
            {
                return false;
            }

            if (IsAnyAncestorInactive(channelLink.LinkedChannel))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Export object
        /// </summary>
        /// <param name="iw">Datalog configuration writer</param>
        /// <returns>Empty string if successful or error description</returns>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
            {
                return string.Empty;
            }

            // Refreshes the name from the linked channel first, so the exported name follows the
            // channel's current namespace even if no save has run since it changed.
            OnPreSaveEvent(this, new EventArgs());
            iw.WriteParameter("name", NamespaceSignal, DatalogParameterType.StringWithoutInvComma);

            return string.Empty;
        }

        public void OnPreSaveEvent(object sender, EventArgs e)
        {
            if (((CALVETIX.IPEmotion.Acquisition.MalApi.IMalChannelLink)MalNode).LinkedChannel != null)
            {
                var namespaceExt = ((CALVETIX.IPEmotion.Acquisition.MalApi.IMalChannelLink)MalNode).LinkedChannel.Extension as SignalNamespace;
                // If there is no linked channel, or its extension is not a SignalNamespace, the
                // stored name is kept unchanged.
                if (namespaceExt != null)
                {
                    NamespaceSignal = namespaceExt.NamespaceSignal;
                }
            }
        }
    }
}
