// Stand-in for the IPEmotion host's MAL API (CALVETIX.IPEmotion.Acquisition.MalApi): the members the plug-in uses.
namespace CALVETIX.IPEmotion.Acquisition.MalApi
{
    /// <summary>The plug-in's object attached to a node (IMalNode.Extension).</summary>
    public interface IMalNodeExtension
    {
        IMalNode MalNode { get; }

        /// <summary>Whether the extension's node is taken over from a linked sub-configuration.</summary>
        bool IsLinkedToSubConfig { get; }
    }

    /// <summary>Marks an extension whose node owns a formula.</summary>
    public interface IMalFormulaOwnerExtension : IMalNodeExtension
    {
    }

    /// <summary>Marks an extension that takes part in the CAN FD database export.</summary>
    public interface IMalCanDbExportExtensionFd : IMalNodeExtension
    {
        /// <summary>Whether the signal's message is a CAN FD message.</summary>
        bool IsFd { get; }
    }
}
