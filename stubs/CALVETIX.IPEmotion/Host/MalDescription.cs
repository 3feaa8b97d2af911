// Host stand-in: the description of the host environment that every node hands out (IMalNode.MalDescription).
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace CALVETIX.IPEmotion.Host
{
    /// <summary>The host's settings a node reports: one shared object, set by the host program.</summary>
    public class MalDescription : IMalDescriptionEx
    {
        public static MalDescription Shared { get; } = new MalDescription();

        public string Culture => "en-US";

        /// <summary>The host setting for the default GPG key file (empty when none is configured).</summary>
        public string DefaultGpgKeyFileName { get; set; } = string.Empty;

        /// <summary>The host setting for the no-value timeout of cyclic channels, in seconds (0: none).</summary>
        public double NoValueTimeout { get; set; }
    }
}
