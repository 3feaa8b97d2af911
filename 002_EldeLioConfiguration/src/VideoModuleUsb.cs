/*
 * A USB video module whose channel number, kept in parameter num, must differ from those of its
 * sibling modules. On creation it renames itself and takes the lowest free number from 1 up to
 * 60000 before its children are set up. After a file with an older version is loaded, it moves a
 * number stored as usb_num into num. Its configuration check flags duplicate numbers as an error.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System;
using System.Linq;

namespace EldeLio
{
    public class VideoModuleUsb : VideoModule, IPatchAfterLoad
    {
        public override void InitAfterUserCreate()
        {
            this.ModifyName(LoggerObject.NodeSearchMode.Local);
            // Runs before base.InitAfterUserCreate, which initializes the children.
            this.AutoAssignChannelNumber();
            base.InitAfterUserCreate();
        }

        private void AutoAssignChannelNumber()
        {
            ushort channelNumber = 1;
            while (channelNumber <= (ushort) 60000)
            {
                // A number counts as taken when a sibling VideoModuleUsb holds it and that
                // sibling's InitializeChannelNumber is false; siblings still flagged are ignored.
                // For example, siblings on 1 and 3 give 2.
                if (!this.MalNode.ParentMalNode.ChildMalNodeList.Select<IMalNode, VideoModuleUsb>((System.Func<IMalNode, VideoModuleUsb>) (x => x.Extension as VideoModuleUsb)).Any<VideoModuleUsb>((System.Func<VideoModuleUsb, bool>) (y => y != null && y.ChannelNumber == channelNumber && !y.InitializeChannelNumber)))
                {
                    this.ChannelNumber = channelNumber;
                    // Clearing the flag makes this module's number count as taken for modules
                    // assigned later.
                    this.InitializeChannelNumber = false;
                    break;
                }
                // If every number up to 60000 is taken, the loop ends with nothing assigned and
                // the flag unchanged.
                channelNumber = (ushort) ((uint) channelNumber + 1U);
            }
        }

        public bool PatchingDone { get; private set; }

        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // Covers 17.10 before revision 2, 18.2.0 and 18.10.0; a missing usb_num reads as 1.
            if ((major == 17 && minor == 10 && revision < 2) || (major == 18 && minor == 2 && revision == 0) || (major == 18 && minor == 10 && revision < 1))
            {
                this.ChannelNumber = (ushort) this.MalNode.ReadParameterValue("usb_num", (object) (ushort) 1);
                this.MalNode.RemoveParameterValue("usb_num");
            }
            this.PatchingDone = true;
        }

        public bool InitializeChannelNumber
        {
            get
            {
                return (bool) this.MalNode.ReadParameterValue("InitializeChannelNumber", (object) false);
            }
            set
            {
                this.MalNode.WriteParameterValue("InitializeChannelNumber", (object) value);
            }
        }

        public ushort ChannelNumber
        {
            get
            {
                return (ushort) this.MalNode.ReadParameterValue("num", (object) (ushort) 1);
            }
            set
            {
                this.MalNode.SetParameter("num", value);
            }
        }

        public ConfigurationState CheckChannelNumberUnique()
        {
            // Counts the siblings with the same number, itself included, and casts each sibling to
            // VideoModuleUsb; a count above 1 passes true to ManageWarningStatus under the
            // ErrorChannelNumberAlreadyAssigned id, otherwise false.
            int num = this.MalNode.ParentMalNode.ChildMalNodeList.Count<IMalNode>((Func<IMalNode, bool>) (x => ((VideoModuleUsb) x.Extension).ChannelNumber == this.ChannelNumber)) <= 1 ? (int) this.ManageWarningStatus(LoggerObject.UniqueStatusId.ErrorChannelNumberAlreadyAssigned, EldeLio.Configuration.Properties.Resources.ErrorChannelNumberAlreadyAssigned, false) : (int) this.ManageWarningStatus(LoggerObject.UniqueStatusId.ErrorChannelNumberAlreadyAssigned, EldeLio.Configuration.Properties.Resources.ErrorChannelNumberAlreadyAssigned, true);
            return (ConfigurationState) num;
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok | this.CheckChannelNumberUnique();
        }
    }
}
