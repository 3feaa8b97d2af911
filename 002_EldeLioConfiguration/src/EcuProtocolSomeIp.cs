/*
 * Exports SOME/IP transport layers as datalog stations and checks that their station names are
 * unique. EcuTransportLayerSomeIp builds a station name from ancestor node names, the IPv4 address
 * and the port, uses it in the duplicate check, and writes each station with its Ethernet channel,
 * address, port and a source built from the ECU's A2L file. EcuProtocolSomeIp sits at protocol
 * level: its name check merges the checks of all its child transport layers, and its static
 * DoExportStations collects the exportable transport layers under every protocol node into one
 * someip element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Visual.Controls;

namespace EldeLio
{
    /// <summary>
    /// Each instance is one station, yet the station node it reports is its parent protocol node,
    /// not its own node.
    /// </summary>
    public class EcuTransportLayerSomeIp : LoggerObject, ISignalEngineStation, IEthernetDeviceMember
    {
        public string StationName
        {
            get
            {
                var addr = ((IMalTransportLayerSomeIp)MalNode).Ip4Address;

                // Splits the 32-bit address into bytes, lowest first, then prints them highest
                // first: 0xC0A80001 gives 192_168_0_1; the name is led by the fourth and second
                // ancestors' names and ends in _UDP and the port, e.g. A_B_192_168_0_1_UDP30490.
                var ipv4 = new byte[4];
                ipv4[0] = System.Convert.ToByte(addr & 0x000000FF);
                ipv4[1] = System.Convert.ToByte((addr & 0x0000FF00) >> 8);
                ipv4[2] = System.Convert.ToByte((addr & 0x00FF0000) >> 16);
                ipv4[3] = System.Convert.ToByte((addr & 0xFF000000) >> 24);

                // concat node names to ensure uniqueness
                return $"{MalNode.ParentMalNode.ParentMalNode.ParentMalNode.ParentMalNode.Name}_{MalNode.ParentMalNode.ParentMalNode.Name}_{ipv4[3]}_{ipv4[2]}_{ipv4[1]}_{ipv4[0]}_UDP{((IMalTransportLayerSomeIpBase)(IMalTransportLayerSomeIp)MalNode).PortNumber}";
            }
        }

        public IMalNode StationNode => MalNode.ParentMalNode;

        /// <summary>
        /// The raw 32-bit value, unlike the text forms built by StationName and NamespacePrefix.
        /// </summary>
        public uint Address => ((IMalTransportLayerSomeIp)MalNode).Ip4Address;

        /// <summary>
        /// Null when the IMalConnectorEth ancestor's extension is not a ConnectorEth.
        /// </summary>
        public IEthernetNetworkProvider NetworkProvider => MalNode.GetAncestorOfType(typeof(IMalConnectorEth)).Extension as ConnectorEth;

        public string NamespacePrefix
        {
            get
            {
                var addr = ((IMalTransportLayerSomeIp)MalNode).Ip4Address;

                var ipv4 = new byte[4];
                ipv4[0] = System.Convert.ToByte(addr & 0x000000FF);
                ipv4[1] = System.Convert.ToByte((addr & 0x0000FF00) >> 8);
                ipv4[2] = System.Convert.ToByte((addr & 0x00FF0000) >> 16);
                ipv4[3] = System.Convert.ToByte((addr & 0xFF000000) >> 24);

                return $"'{MalNode.ParentMalNode.ParentMalNode.Name}'::'{ipv4[3]}.{ipv4[2]}.{ipv4[1]}.{ipv4[0]}'::'{((IMalTransportLayerSomeIpBase)(IMalTransportLayerSomeIp)MalNode).PortNumber}'";
            }
        }

        public ConfigurationState CheckStationName()
        {
            // An inactive layer passes without any comparison.
            if (IsInactive())
                return ConfigurationState.Ok;

            // StationName must be unique
            var dupName = Connector.GetAllISignalEngineStationNodesOfSystem(MalNode.MalSystem).Where(
                                                                                                     x => x != MalNode && ((ISignalEngineStation)x.Extension).StationNode.Active &&
                                                                                                          !LoggerObject.IsAnyAncestorInactive(x)).ToList().Any(
                                                                                                                                                              x => x.Active &&
                                                                                                                                                                   ((ISignalEngineStation)x.Extension).
                                                                                                                                                                   StationName ==
                                                                                                                                                                   ((ISignalEngineStation)MalNode.Extension)
                                                                                                                                                                   .StationName);

            // dupName is true when another active station, with an active station node and no
            // inactive ancestor, has the same name; the status is managed on the station node,
            // which is the parent protocol node, so the error is tied to the protocol rather than
            // to this layer.
            return
                ((LoggerObject)((ISignalEngineStation)MalNode.Extension).StationNode.Extension).ManageErrorStatus(
                                                                                                                  UniqueStatusId.ErrorNotAllowedEqualNames,
                                                                                                                  Resources.ErrorNotAllowedEqualNames,
                                                                                                                  dupName);
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok |
                CheckStationName();
        }

        /// <summary>
        /// Doubled braces are literal braces for String.Format, so a file a.a2l gives
        /// {"filename":"a.a2l","filetype":"xml/fbx"}.
        /// </summary>
        const string SourceScheme = "{{\"filename\":\"{0}\",\"filetype\":\"xml/fbx\"}}";


        /// <summary>
        /// Only the inactive state and the name uniqueness check decide whether this layer exports.
        /// </summary>
        public override bool CanExport()
        {
            if (IsInactive())
                return false;

            return CheckConfiguration() == ConfigurationState.Ok;
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport()) return string.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingSomeIp);

            // Without a ConnectorEth extension on the Ethernet ancestor, nothing is written,
            // though the progress text was already set.
            var ethch = MalNode.GetAncestorOfType(typeof(IMalConnectorEth)).Extension as ConnectorEth;

            if (ethch == null)
                return string.Empty;

            iw.WriteOpenTag("station");
            iw.WriteParameter("name", StationName, DatalogParameterType.String);
            var ecu = MalNode.GetAncestorOfType(typeof(IMalEcu)) as IMalEcu;
            // Uses the A2L file of an IMalEcu ancestor, or an empty source when there is none.
            var source = (ecu != null) ? String.Format(SourceScheme, ecu.A2LFile) : String.Empty;
            iw.WriteParameter("source", source, DatalogParameterType.String);
            iw.WriteParameter("ethernetch", ethch.ChannelNumber, DatalogParameterType.Ushort);
            iw.WriteParameter("ip", ((IMalTransportLayerSomeIp)MalNode).Ip4Address, DatalogParameterType.IpV4Addr);
            iw.WriteParameter("port", ((IMalTransportLayerSomeIpBase)(IMalTransportLayerSomeIp)MalNode).PortNumber, DatalogParameterType.Ushort);
            iw.WriteCloseTag("station");

            return string.Empty;
        }
    }

    public class EcuProtocolSomeIp : EcuProtocolStationBase
    {
        /// <summary>
        /// Inactive protocols report Ok; otherwise the name checks of all children are or-ed
        /// together, and each child's extension is cast to EcuTransportLayerSomeIp, so every child
        /// must be a transport layer.
        /// </summary>
        public override ConfigurationState CheckStationName()
        {
            return IsInactive() ? ConfigurationState.Ok : MalNode.ChildMalNodeList.Aggregate(ConfigurationState.Ok, (current, t) => current | ((EcuTransportLayerSomeIp)t.Extension).CheckStationName());
        }

        public override ConfigurationState CheckConfiguration()
        {
            return ConfigurationState.Ok |
                CheckStationName();
        }

        public static void DoExportStations(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Flattens the children of every SOME/IP protocol node and keeps transport layers that
            // pass CanExport; an empty result writes no someip element.
            var cs = nodes.Where(x => x.Extension is EcuProtocolSomeIp).SelectMany(prot => prot.ChildMalNodeList).Where(child => child.Extension is EcuTransportLayerSomeIp && ((EcuTransportLayerSomeIp)child.Extension).CanExport()).ToList();
            if (cs.Count <= 0)
                return;

            iw.WriteOpenTag("someip");

            foreach (var c in cs)
                ((EcuTransportLayerSomeIp)c.Extension).DoExport(iw);

            iw.WriteCloseTag("someip");
        }
    }
}
