// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the event data the plug-in uses.
using System;

namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    public delegate void ReferenceChangedEventHandler(object sender, ReferenceChangedEventArgs e);

    /// <summary>The reference (Value, e.g. "Connector/Signal") and the name of a node changed.</summary>
    public class ReferenceChangedEventArgs : EventArgs
    {
        public ReferenceChangedEventArgs(string newValue, string oldValue, string newName, string oldName)
        {
            NewValue = newValue;
            OldValue = oldValue;
            NewName = newName;
            OldName = oldName;
        }

        public string NewValue { get; }
        public string OldValue { get; }
        public string NewName { get; }
        public string OldName { get; }
    }

    /// <summary>Asks whether SourceChannel may be linked into a channel link container.</summary>
    public class ChannelLinkSelectionEventArgs : EventArgs
    {
        public ChannelLinkSelectionEventArgs(IMalChannel sourceChannel)
        {
            SourceChannel = sourceChannel;
            Allowed = true;
        }

        public IMalChannel SourceChannel { get; }
        public bool Allowed { get; set; }
    }

    /// <summary>An ECU description is about to be imported.</summary>
    public class ImportPreparingEventArgs : EventArgs
    {
    }

    /// <summary>The import of a bus description starts.</summary>
    public class ImportStartingEventArgs : EventArgs
    {
    }

    /// <summary>The import of a bus description has ended.</summary>
    public class ImportFinishingEventArgs : EventArgs
    {
        public ImportFinishingEventArgs(string descriptionFile, bool result)
        {
            DescriptionFile = descriptionFile;
            Result = result;
        }

        public string DescriptionFile { get; }
        public bool Result { get; }
    }
}
