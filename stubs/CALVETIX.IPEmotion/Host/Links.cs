// Host stand-in: the link, alias, service and other node kinds (typed properties backed by the node parameter of the same name).
using System;
using System.Collections.Generic;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace CALVETIX.IPEmotion.Host
{
    /// <summary>Refers to the channel whose Reference is in parameter "LinkedChannel" (kept up to date on renames).</summary>
    public class MalChannelLink : MalNode, IMalChannelLink
    {
        public IMalNode LinkedChannel
        {
            get => NodeByReference(Get(nameof(LinkedChannel), string.Empty));
            set => Set(nameof(LinkedChannel), value?.Reference ?? string.Empty);
        }

        internal override void UpdateReferences(Dictionary<string, string> renamed)
        {
            if (renamed.TryGetValue(Get(nameof(LinkedChannel), string.Empty), out string reference))
            {
                Set(nameof(LinkedChannel), reference);
            }
        }
    }

    public class MalChannelLinkContainer : MalNode, IMalChannelLinkContainer
    {
        public event EventHandler<ChannelLinkSelectionEventArgs> ChannelLinkSelection;
    }

    /// <summary>
    /// Stands for the channel whose Reference is in parameter "SourceChannel" (kept up to date on renames);
    /// a channel itself, since the plug-in treats its aliases as channels (SignalAlias is a Signal).
    /// </summary>
    public class MalChannelAlias : MalChannel, IMalChannelAlias
    {
        public IMalNode SourceChannel => NodeByReference(Get(nameof(SourceChannel), string.Empty));

        internal override void UpdateReferences(Dictionary<string, string> renamed)
        {
            if (renamed.TryGetValue(Get(nameof(SourceChannel), string.Empty), out string reference))
            {
                Set(nameof(SourceChannel), reference);
            }
        }
    }

    public class MalChannelAliasContainer : MalNode, IMalChannelAliasContainer
    {
        public event EventHandler<ChannelAliasSelectionEventArgs> ChannelAliasSelection;
    }

    public class MalServiceOpenAbk : MalNode, IMalServiceOpenAbk
    {
        public event EventHandler<ChannelLinkSelectionEventArgs> ChannelLinkSelection;

        /// <summary>The OpenABK app configuration format belongs to the host; the stand-in reports that it cannot write it.</summary>
        public string ExportAppConfiguration(string fileName)
        {
            return "The host stand-in cannot export an OpenABK app configuration.";
        }
    }

    public class MalProjectParameter : MalNode, IMalProjectParameter
    {
        public string ParameterKey => Get(nameof(ParameterKey), string.Empty);
        public string ParameterName => Get(nameof(ParameterName), string.Empty);
        public string ParameterValue => Get(nameof(ParameterValue), string.Empty);
    }

    public class MalComment : MalNode, IMalComment
    {
        public string CommentText => Get(nameof(CommentText), string.Empty);
    }
}
