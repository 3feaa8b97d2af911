// Host stand-in: the configuration node and the system node of the project tree.
using System;
using System.IO;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace CALVETIX.IPEmotion.Host
{
    public class MalConfiguration : MalNode, IMalConfiguration
    {
        /// <summary>The host version the project was saved with (passed to the PatchAfterLoad hooks).</summary>
        public Version Version { get; set; } = MalProject.HostVersion;
    }

    public class MalSystem : MalNode, IMalSystem
    {
        /// <summary>Writes the project file of the configuration the system belongs to.</summary>
        public void ExportSystem(string fileName, bool overwrite, bool interactive)
        {
            if (!overwrite && File.Exists(fileName))
            {
                throw new IOException($"{fileName} exists.");
            }
            var configuration = (MalConfiguration)MalConfiguration
                ?? throw new InvalidOperationException($"System '{Name}' belongs to no configuration.");
            MalProject.Save(configuration, fileName);
        }
    }
}
