/*
 * Base class for trace channels linked to connectors. It adds a mapped channel number,
 * "chnum_mapped", which applies only when the parent extension is a BusTrace. When the connector's
 * number changes, the mapped number follows if it was unset or equal to the old number. Validation
 * flags a channel whose mapped number and bus type duplicate those of an active sibling. Resetting
 * to default sets the mapped number equal to chnum.
 */
using System;
using EldeLio.Configuration;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;

namespace EldeLio
{
    public class TraceChannelBase : ConnectorLink, ISupportSubConfig
    {
        public UInt16 ChannelNumberMapped
        {
            // A missing parameter reads as 0, which SyncChannelNumber treats as unset.
            get { return (UInt16)MalNode.ReadParameterValue("chnum_mapped", (UInt16)0); }
            set { MalNode.SetParameter("chnum_mapped", value); }
        }

        protected override String ParameterNameLinkActive { get { return "TraceChannel"; } }

        protected override void SyncChannelNumber(UInt16 oldNum, UInt16 newNum)
        {
            base.SyncChannelNumber(oldNum, newNum);

            if (SupportsAlternativeChannelNumber)
            {
                // For example, with mapped 2 and the connector moving from 2 to 5, mapped becomes
                // 5. With mapped 7 it stays 7, and with mapped 0 it becomes 5.
                if (oldNum == ChannelNumberMapped || ChannelNumberMapped == 0)
                    ChannelNumberMapped = newNum;
            }
        }

        public bool SupportsAlternativeChannelNumber
        {
            get { return MalNode.ParentExtension is BusTrace; }
        }

        protected virtual string[] ConnectorTypeNames
        {
            // The base returns an empty list; subclasses name the connector types they accept.
            get { return new string[] {}; }
        }

        #region validation
        public ConfigurationState CheckAlternativeChannelNumbers()
        {
            var state = ConfigurationState.Ok;

            var exists = false;
            
            // Checked only when this channel's link is active and its target exists and is active;
            // otherwise no duplicate is reported.
            if (SupportsAlternativeChannelNumber && LinkTargetNode != null && LinkTargetNode.Active && LinkActive)
            {
                var bus = LinkTargetNode.Extension as IBusType;
                // A target without IBusType yields an empty bus type, which matches only siblings
                // whose bus type is also empty.
                var connectorTypeName = bus != null ? bus.BusType : String.Empty;

                var channelNumberMapped = ChannelNumberMapped;

                foreach (var node in MalNode.ParentMalNode.ChildMalNodeList)
                {
                    var channelBase = node.Extension as TraceChannelBase;
                    // Skips this channel itself and siblings whose link is inactive or whose
                    // target is missing or inactive.
                    if (channelBase == null || channelBase == this ||
                        channelBase.LinkTargetNode == null || !channelBase.LinkTargetNode.Active || !channelBase.LinkActive)
                        continue;

                    // A duplicate needs the same bus type string and the same mapped number. Two
                    // CAN channels both mapped to 1 each report the error, since each finds the
                    // other.
                    exists |= channelBase.LinkTargetNode != null &&
                              channelBase.LinkTargetNode.Extension is IBusType &&
                              ((IBusType)channelBase.LinkTargetNode.Extension).BusType == connectorTypeName &&
                              channelBase.ChannelNumberMapped == channelNumberMapped;
                }
            }

            // Called with false when no duplicate exists, so the error status is managed on every
            // check.
            state |= ManageErrorStatus(UniqueStatusId.ErrorChannelNumberAlreadyAssigned, Resources.ErrorChannelNumberAlreadyAssigned, exists);

            return state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok
                | CheckAlternativeChannelNumbers();
        }

        #endregion

        public override void GetDefaultNodeState(IMalNode resettedNode)
        {
            base.GetDefaultNodeState(resettedNode);
            // Runs after the base writes chnum, so a reset node starts with the mapped number
            // equal to its channel number.
            resettedNode.SetParameter("chnum_mapped", ChannelNumber);
        }
    }
}
