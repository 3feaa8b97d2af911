// Stand-in for the IPEmotion host's extended MAL API (CALVETIX.IPEmotion.Acquisition.MalApiEx): the members the plug-in uses.
using System;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace CALVETIX.IPEmotion.Acquisition.MalApiEx
{
    /// <summary>Node functions added in a later API version.</summary>
    public interface IMalNodeEx : IMalNode
    {
        /// <summary>Writes the node's CAN messages to a CAN database file; returns an error text or an empty string.</summary>
        string DoExportToCanDb(string fileName, string typeName, double baudRate);
    }

    /// <summary>Description values added in a later API version.</summary>
    public interface IMalDescriptionEx : IMalDescription
    {
        string DefaultGpgKeyFileName { get; }
        double NoValueTimeout { get; }
    }

    /// <summary>A node that holds channel aliases; asks its extension whether a channel may be aliased.</summary>
    public interface IMalChannelAliasContainer : IMalNode
    {
        event EventHandler<ChannelAliasSelectionEventArgs> ChannelAliasSelection;
    }

    /// <summary>Asks whether SourceChannel may be aliased in a channel alias container.</summary>
    public class ChannelAliasSelectionEventArgs : EventArgs
    {
        public ChannelAliasSelectionEventArgs(IMalChannel sourceChannel)
        {
            SourceChannel = sourceChannel;
            Allowed = true;
        }

        public IMalChannel SourceChannel { get; }
        public bool Allowed { get; set; }
    }
}
