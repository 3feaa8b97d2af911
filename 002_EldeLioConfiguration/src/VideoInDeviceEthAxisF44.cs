using System;
using System.Linq;

namespace EldeLio
{
    public class VideoInDeviceEthAxisF44 : VideoInDeviceEth, IPatchAfterLoad
    {
        public bool PatchingDone { get; private set; }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            if (major < 17 || (major == 17 && minor == 10 && revision < 3) || (major == 18 && minor == 2 && revision == 0) || (major == 18 && minor == 10 && revision < 3) || (major == 19 && (minor == 2 || minor == 6)))
            {
                foreach (VideoInSignal extension in this.MalNode.ChildExtensionList.OfType<VideoInSignal>())
                {
                    extension.Resolution = "4CIF";
                    extension.Rotation = (ushort) 0;
                    extension.Mirror = false;
                    extension.Compression = (ushort) 30;
                    extension.Framerate = 0.0;
                    extension.NotificationParameterFramerateMax(true);
                }
            }
            else if (major == 17 || (major == 18 && minor < 10) || (major == 18 && minor == 10 && revision < 6) || (major == 19 && minor < 10) || (major == 19 && minor == 10 && revision < 3) || (major == 20 && minor == 2 && revision < 2))
            {
                foreach (VideoInSignal extension in this.MalNode.ChildExtensionList.OfType<VideoInSignal>())
                {
                    int num1 = extension.Url.IndexOf("resolution", StringComparison.Ordinal);
                    if (num1 != -1)
                    {
                        int num2 = extension.Url.IndexOf("=", num1, StringComparison.Ordinal);
                        int num3 = extension.Url.IndexOf("&", num1, StringComparison.Ordinal);
                        if (num3 == -1)
                            num3 = extension.Url.Length;
                        if (num2 != -1)
                            extension.Resolution = extension.Url.Substring(num2 + 1, num3 - (num2 + 1));
                    }
                }
            }
            this.PatchingDone = true;
        }
    }
}
