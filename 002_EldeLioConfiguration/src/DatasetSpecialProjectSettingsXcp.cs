/*
 * Special settings for XCP station comments, using the all-key "all_stations". The XCP stations of
 * the system are offered as link targets, and each new link node takes its station's name. The XML
 * tag is chosen from the node's type name on every export, just before the base class writes it.
 */
using EcuCommBase;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApi.Export;
using CALVETIX.Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class DatasetSpecialProjectSettingsXcp : DatasetSpecialProjectSettings, IXcpStationLinkContainer, ICustomLinkContainer
    {
        public DatasetSpecialProjectSettingsXcp() : base("all_stations") { }

        #region ICustomLink implementation

        /// <summary>
        /// Maps the three XCP type names to their comment tags. Any other type name gives an empty
        /// tag.
        /// </summary>
        string GetMainCfgTag()
        {
            if (MalNode.TypeName == "DatasetSpecialSettings XCP Version")
            {
                return "xcp_version_comments";
            }
            else if (MalNode.TypeName == "DatasetSpecialSettings XCP A2L")
            {
                return "xcp_a2l_comments";
            }
            else if (MalNode.TypeName == "DatasetSpecialSettings XCP Transportlayer")
            {
                return "xcp_transportlayer_comments";
            }
            else
            {
                return string.Empty;
            }
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Must run before base.DoExport, which writes _cfgSpecialType as the opening and
            // closing tag.
            SetCfgSpecialType(GetMainCfgTag());
            return base.DoExport(iw);
        }

        public string GetLinkTypeName(IMalNode linkTargetNode)
        {
            return "DatasetSpecialParameter XCP";
        }

        public List<IMalNode> GetLinkTargetNodes()
        {
            // Keeps only the signal engine stations whose extension is EcuProtocolXcp.
            return (Connector.GetAllISignalEngineStationNodesOfSystem(MalNode.MalSystem).Where(station
                => station.Extension is EcuProtocolXcp)).ToList();
        }

        public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
        {
            // Copies the station name onto the link node, which DatasetXcpProjectParameter exports
            // as the station name.
            linkNode.Name = linkTargetNode.Name;
        }

        public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
        {
            return -1;
        }

        public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
        {
            return "LinkedStationTypeName";
        }
        #endregion

        #region IWarningInformation implementation

        protected override string WarningStringForNoParameterSelected()
        {
            return Resources.WarningNoStationParameterSelected;
        }

        public ConfigurationState CheckStateOfCustomLinks()
        {
            return base.CheckStateOfCustomLinks();
        }
        #endregion

    }
}
