/*
 * Wraps a CAN database message node, exposing its CAN ID and data length as loosely typed
 * properties and validating them. On user creation, a manual message gets the lowest CAN ID not
 * used by sibling messages and a length of 8 before its children are initialised. The allowed
 * length runs from the largest minimum length its manual CAN signals need up to 8, or 64 when an
 * ancestor CAN-FD connector has FD switched on. The configuration check tests signal overlap only
 * for manual messages.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using EldeLio.Configuration;
using EldeLio.Configuration.HelperClasses;
using EldeLio.Configuration.Properties;
using CALVETIX;
using CALVETIX.IPEmotion.Acquisition;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace EldeLio
{
    public class MessageCanDb : LoggerObject
    {
        public override void InitAfterUserCreate()
        {
            // Only manual messages get these defaults; other message types keep the ID and length
            // already on the node.
            if (this.MalNode.TypeName == "ManualMessageCanDb")
            {
                this.canId = this.GetDefaultCanId();
                this.dlc = 8;
            }

            this.InitAfterUserCreateForChildren();
            base.InitAfterUserCreate();
        }

        public override void CleanupBeforeUserDelete()
        {
            this.CleanupBeforeUserDeleteForChildren();
        }

        private uint GetDefaultCanId()
        {
            // Sibling CAN DB messages, excluding this node so that its own current ID does not
            // count as taken.
            var messageList = this.MalNode.ParentMalNode.ChildMalNodeList
                .Where(x => (x != this.MalNode) && (x is IMalMessageCanDb))
                .ToList();

            uint result = 0;

            // Linear search for the first free ID, e.g. siblings using 0, 1 and 3 give 2; if every
            // value below uint.MaxValue is taken, the result stays 0.
            for (uint i = 0; i < uint.MaxValue; i++)
            {
                if (!messageList.Any(x => ((IMalMessageCanDb)x).CanID == i))
                {
                    result = i;
                    break;
                }
            }

            return result;
        }

        public UInt16 DlcMax
        {
            get
            {
                bool canFdActive = false;
                // Without a CAN-FD connector ancestor, FD counts as off and the limit is the
                // classic 8 bytes.
                var connectorCanFd = this.MalNode.GetAncestorOfType("ConnectorCanFd");
                if (connectorCanFd != null)
                {
                    canFdActive = ((IMalConnectorCanFd)connectorCanFd).UseFd;
                }

                // If CAN-FD is not used, use the standard CAN length
                if (!canFdActive)
                {
                    return 8;
                }

                return 64;
            }
        }

        public object canId
        {
            get
            {
                return ((IMalMessageCanDb)MalNode).CanID;
            }
            set
            {
                uint result;
                // Input that does not parse as a uint, such as "-1" or "abc", is ignored and the
                // node keeps its current ID.
                if (!uint.TryParse(value.ToString(), out result))
                {
                    return;
                }

                ((IMalMessageCanDb)MalNode).CanID = result;
            }
        }

        public object dlc
        {
            get
            {
                return ((IMalMessageCanDb)MalNode).Length;
            }
            set
            {
                UInt16 result;
                // Input that does not parse as a UInt16 is ignored, leaving the stored length
                // unchanged.
                if (!UInt16.TryParse(value.ToString(), out result))
                {
                    return;
                }

                ((IMalMessageCanDb)MalNode).Length = result;
            }
        }

        public string ValidationParameterDlc(object newValue)
        {
            try
            {
                // Lower bound is the largest MinMessageDlc among manual CAN signal children, 0
                // with none; e.g. signals needing 4 and 6 with FD off give an allowed range of 6
                // to 8.
                UInt16 maxSignalDlc = 0;
                foreach (var signal in this.MalNode.ChildMalNodeList)
                {
                    if ((signal.Extension is SignalCanManual signalDb))
                    {
                        maxSignalDlc = Math.Max(maxSignalDlc, signalDb.MinMessageDlc);
                    }
                }

                UInt16 newDlc = Convert.ToUInt16(newValue);

                if (newDlc < maxSignalDlc || newDlc > this.DlcMax)
                {
                    return string.Format(Resources.ErrorValueOutOfRange, maxSignalDlc, this.DlcMax);
                }
            }
            catch (Exception)
            {
                // A value that cannot be converted, e.g. non-numeric or negative, reports the
                // range from 0 instead of the signal-derived minimum.
                return string.Format(Resources.ErrorValueOutOfRange, 0, this.DlcMax);
            }

            return string.Empty;
        }

        /// <summary>
        /// Checks if the message is valid.
        /// </summary>
        /// <returns>ConfigurationState value indicating the status of the configuration.</returns>
        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState state = ConfigurationState.Ok;

            //Do this only for manual CANdb messages
            if (this.MalNode.TypeName == "ManualMessageCanDb")
            {
                // Signal overlap is checked against the current length and OR-ed into the state.
                state |= Helper.CheckSignalSuperimposition(this.MalNode.ChildMalNodeList, (UInt16)this.dlc);
            }

            return state;
        }
    }
}
