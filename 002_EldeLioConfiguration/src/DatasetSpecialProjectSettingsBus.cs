/*
 * Special settings for channel alias comments. The tag is fixed to "channel_alias_comments" and
 * the all-key to "all_channels". Every connector of the system is offered as a link target, and
 * each new link node receives the connector's number and bus type.
 */
using EcuCommBase;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class DatasetSpecialProjectSettingsBus : DatasetSpecialProjectSettings,
        IConnectorBusLinkContainer,
        ICustomLinkContainer,
        IConnectorEthLinkContainer
    {
        public DatasetSpecialProjectSettingsBus() : base("channel_alias_comments", "all_channels") { }

        #region ICustomLink implementation / all linked child nodes

        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            return "DatasetSpecialParameter Bus";
        }

        public List<IMalNode> GetLinkTargetNodes()
        {
            return Connector.GetAllConnectorNodesOfSystem(MalNode.MalSystem);
        }

        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // Reads the connector's "num", defaulting to 1. The same value is stored as both chnum
            // and chnum_mapped. The bus type comes from the connector extension cast to IBusType
            // and is refreshed again at export.
            ushort chnum = (ushort)linkTargetNode.ReadParameterValue("num", (ushort)1);
            linkNode.SetParameter("chnum", chnum);
            linkNode.SetParameter("chnum_mapped", chnum);
            linkNode.SetParameter("_BusType", ((IBusType)linkTargetNode.Extension).BusType);
        }

        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // Returns -1 for every link, whatever the target.
            return -1;
        }

        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return "LinkedConnectorTypeName";
        }
        #endregion

        #region IWarningInformation implementation

        protected override string WarningStringForNoParameterSelected()
        {
            return Resources.WarningNoChannelParameterSelected;
        }

        /// <summary>
        /// Public wrapper around the protected base check of whether any channel is selected.
        /// </summary>
        public ConfigurationState CheckStateOfCustomLinks()
        {
            return base.CheckStateOfCustomLinks();
        }

        #endregion
    }
}
