/*
 * Base for video input devices: it reports the VIDEO licence identifier, maps the device's type
 * name to a camera-type string, and sets up and tears down its VideoInSignal children. On user
 * creation it renames itself, then initializes its children while InitVideoSignalName is false so
 * the signals skip their own renaming. After that it numbers each own signal after the highest
 * trailing number found on other devices' signals. On user deletion it removes display-page
 * entries linked to its child channels.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace EldeLio
{
    public abstract class VideoInDevice : LoggerObject, ILicensedFeature, ISupportSubConfig
    {
        /// <summary>
        /// Read by VideoInSignal.InitAfterUserCreate; while false, a newly created signal keeps its
        /// name so InitVideoInSignalChildNodes can number it instead.
        /// </summary>
        public bool InitVideoSignalName = true;
        public string LicenceIdentifier
        {
            get
            {
                return "VIDEO";
            }
        }
        public override void InitAfterUserCreate()
        {
            ModifyName(NodeSearchMode.EthernetCameras);
            // Cleared only around child initialization and set back before numbering, so a signal
            // created later under this device renames itself as usual.
            InitVideoSignalName = false;
            InitAfterUserCreateForChildren();
            InitVideoSignalName = true;
            // Runs after the children exist, so the signals it renames and numbers are the ones
            // just initialized.
            InitVideoInSignalChildNodes();
        }

        public override void CleanupBeforeUserDelete()
        {
            base.CleanupBeforeUserDelete();
            // Looks for the Displays node directly under the system root; without one there is
            // nothing to unlink.
            IMalNode node = ((IMalNode) MalNode.MalSystem).ChildMalNodeList.Find(x => x.Extension is Displays);
            if (node == null)
                return;
            List<IMalNode> displays = node.ChildMalNodeList.Where(x => x.Extension is DisplayBase).ToList();
            if (displays.Count == 0)
                return;
            // Gathers the pages of every display; entries are looked for only on these pages.
            List<IMalNode> pages = displays.SelectMany(display => display.ChildMalNodeList).Where(displayChild => displayChild.Extension is DisplayPageBase).ToList();
            if (pages.Count == 0)
                return;
            foreach (var page in pages)
            {
                // A page entry is removed when the channel it links to is one of this device's
                // child nodes; each page child is cast to IMalChannelLink, so pages are expected
                // to hold only linked entries.
                foreach (var video in page.ChildMalNodeList.FindAll(x => MalNode.ChildMalNodeList.Contains(((IMalChannelLink)x).LinkedChannel)))
                    page.RemoveComponent(video, false);
            }
        }

        public string CamType
        {
            get
            {
                // Type names not listed yield an empty string; the AxisF44 type name maps to
                // custom, the same as the Custom one.
                switch (this.MalNode.TypeName)
                {
                    case "VideoInDevice AxisF44":
                        return "custom";
                    case "VideoInDevice Basler":
                        return "basler";
                    case "VideoInDevice Custom":
                        return "custom";
                    case "VideoInDevice Linksys":
                        return "linksys";
                    case "VideoInDevice USB":
                        return "usb";
                    default:
                        return string.Empty;
                }
            }
        }

        private void InitVideoInSignalChildNodes()
        {
            // Signals of other devices, searched from the system root; this device's own signals
            // are excluded so their names do not count.
            List<IMalNode> otherVideoSignals = ((IMalNode) this.MalNode.MalSystem).GetChildListOfType("VideoInSignal", true).Where<IMalNode>((Func<IMalNode, bool>) (x => x.ParentExtension != this)).ToList<IMalNode>();
            // Highest trailing number among those names, with 0 added so the result is 0 when none
            // match; for example, names ending in 03 and 7 give 7.
            int lastNumber = ((IEnumerable<int>) (otherVideoSignals.Select<IMalNode, Match>((Func<IMalNode, Match>) (o => Regex.Match(o.Name, "(\\d+)$"))).Where<Match>((Func<Match, bool>) (match => match.Success)).Select<Match, int>((Func<Match, int>) (match => int.Parse(match.ToString()))).Concat<int>((IEnumerable<int>) new int[1] { 0 }).ToArray<int>())).Max();
            List<IMalNode> ownVideoSignals = this.MalNode.GetChildListOfType("VideoInSignal", true);
            for (int index = 0; index < ownVideoSignals.Count; ++index)
            {
                int camera = index + 1;
                IMalNode malNode = ownVideoSignals[index];
                // Appends the next number with at least two digits: continuing the example, two
                // own signals named Video become Video 08 and Video 09, and camera gets 1 and 2.
                malNode.Name = string.Format(malNode.Name + " {0:00}", (object) ++lastNumber);
                malNode.SetParameter("camera", (object) camera);
                // Only VideoInDeviceEthAxisF44 rebuilds each signal's Url so the new camera value
                // appears in it.
                if (this is VideoInDeviceEthAxisF44)
                    ((VideoInSignal) malNode.Extension).UpdateUrl();
            }
        }
    }
}
