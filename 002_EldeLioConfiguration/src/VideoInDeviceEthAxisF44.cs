/*
 * Upgrades the VideoInSignal children of a VideoInDeviceEthAxisF44 after a file is loaded, chosen
 * by the file's version. Versions in the first group get every signal reset to fixed defaults, and
 * versions in the second group get each signal's resolution recovered from its stored Url. Newer
 * versions are left as loaded, and PatchingDone is set in every case.
 */
using System;
using System.Linq;

namespace EldeLio
{
    public class VideoInDeviceEthAxisF44 : VideoInDeviceEth, IPatchAfterLoad
    {
        public bool PatchingDone { get; private set; }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // Tested before the second group, so these versions land here: below 17, 17.10 before
            // revision 3, 18.2.0, 18.10 before revision 3, and 19.2 or 19.6.
            if (major < 17 || (major == 17 && minor == 10 && revision < 3) || (major == 18 && minor == 2 && revision == 0) || (major == 18 && minor == 10 && revision < 3) || (major == 19 && (minor == 2 || minor == 6)))
            {
                foreach (VideoInSignal extension in this.MalNode.ChildExtensionList.OfType<VideoInSignal>())
                {
                    extension.Resolution = "4CIF";
                    extension.Rotation = (ushort) 0;
                    extension.Mirror = false;
                    extension.Compression = (ushort) 30;
                    extension.Framerate = 0.0;
                    // Setting Framerate to 0 already selects maximum; this call then rebuilds Url
                    // from the reset values.
                    extension.NotificationParameterFramerateMax(true);
                }
            }
            else if (major == 17 || (major == 18 && minor < 10) || (major == 18 && minor == 10 && revision < 6) || (major == 19 && minor < 10) || (major == 19 && minor == 10 && revision < 3) || (major == 20 && minor == 2 && revision < 2))
            {
                // Second group: other 17.x, 18.x below 18.10, 18.10 before revision 6, 19.x below
                // 19.10, 19.10 before revision 3, and 20.2 before revision 2.
                foreach (VideoInSignal extension in this.MalNode.ChildExtensionList.OfType<VideoInSignal>())
                {
                    // Recovers the value following resolution in the Url query: for
                    // ...&resolution=1280x720&compression=30 the text between the = and the next &
                    // is 1280x720, which the Resolution setter maps to its enum.
                    int resolutionIndex = extension.Url.IndexOf("resolution", StringComparison.Ordinal);
                    if (resolutionIndex != -1)
                    {
                        int equalsIndex = extension.Url.IndexOf("=", resolutionIndex, StringComparison.Ordinal);
                        int valueEnd = extension.Url.IndexOf("&", resolutionIndex, StringComparison.Ordinal);
                        // When resolution is the last query item, the value runs to the end of the
                        // Url.
                        if (valueEnd == -1)
                            valueEnd = extension.Url.Length;
                        if (equalsIndex != -1)
                            extension.Resolution = extension.Url.Substring(equalsIndex + 1, valueEnd - (equalsIndex + 1));
                    }
                }
            }
            this.PatchingDone = true;
        }
    }
}
