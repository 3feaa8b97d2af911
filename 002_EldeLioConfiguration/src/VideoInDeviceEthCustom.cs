/*
 * After loading, moves a non-empty device-level url parameter onto the first VideoInSignal child
 * and clears the device copy. This leaves the URL on the signal, where export and the signal's URL
 * checks read it.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class VideoInDeviceEthCustom : VideoInDeviceEth, IPatchAfterLoad
    {
        public bool PatchingDone { get; private set; }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            if (!string.IsNullOrEmpty(this.Url))
            {
                // If there is no such child, the device URL is left in place.
                IMalNode malNode = this.MalNode.GetFirstChildOfType("VideoInSignal", false);
                if (malNode != null && malNode.Extension is VideoInSignal)
                {
                    ((VideoInSignal) malNode.Extension).Url = this.Url;
                    this.Url = string.Empty;
                }
            }
            this.PatchingDone = true;
        }

        public string Url
        {
            get
            {
                return ((object) this.MalNode.ReadParameterValue("url", (object) string.Empty)).ToString();
            }
            set
            {
                this.MalNode.WriteParameterValue("url", (object) value);
            }
        }
    }
}
