// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
using System;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>A node that refers to a channel elsewhere in the tree.</summary>
    public interface IMalChannelLink : IMalNode
    {
        IMalNode LinkedChannel { get; set; }
    }

    /// <summary>A node that holds channel links; asks its extension whether a channel may be linked.</summary>
    public interface IMalChannelLinkContainer : IMalNode
    {
        event EventHandler<ChannelLinkSelectionEventArgs> ChannelLinkSelection;
    }

    /// <summary>A channel that stands for another channel under a different name.</summary>
    public interface IMalChannelAlias : IMalNode
    {
        IMalNode SourceChannel { get; }
    }

    /// <summary>Collects the places where a channel is used (filled by the extensions).</summary>
    public interface IMalChannelCrossReference
    {
        void AddCrossReference(IMalNode node, string category, string name, string detail);
    }

    /// <summary>A display page of an OpenABK service.</summary>
    public interface IMalServiceOpenAbk : IMalNode
    {
        event EventHandler<ChannelLinkSelectionEventArgs> ChannelLinkSelection;

        string ExportAppConfiguration(string fileName);
    }

    /// <summary>A project parameter (key/value).</summary>
    public interface IMalProjectParameter : IMalNode
    {
        string ParameterKey { get; }
        string ParameterName { get; }
        string ParameterValue { get; }
    }

    /// <summary>A comment node.</summary>
    public interface IMalComment : IMalNode
    {
        string CommentText { get; }
    }

    /// <summary>The nodes selected by the user.</summary>
    public interface IMalSelection
    {
    }
}
