/*
 * Wraps a DLT-over-TCP station node so it can be named, validated and written into a datalog
 * configuration. The lifecycle overrides keep the node's DltStation custom links in step with it:
 * links are added after create and after load, removed before delete, and renamed or activated
 * through the notification methods. LogLevel and IpAddress read from the node when it implements
 * IMalProtocolDltTcp and fall back to "all" and 0 otherwise. Export runs in two levels:
 * DoExportStations picks the exportable stations and wraps them in a dlt element, then DoExport
 * writes each station with its trigger settings and a tcp_ip transport layer block.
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
    public class EcuProtocolDltTcp : TriggerConfigForEcuProtocol, ILicensedFeature, ISignalEngineStation, ITriggerConfiguration, ISupportSubConfig, IEthernetDeviceMember
    {
        /// <summary>
        /// Hands the parameter names for trigger mode, start and stop to the base trigger
        /// configuration, with the selectable trigger option.
        /// </summary>
        public EcuProtocolDltTcp() : base("triggerMode", "start", "stop", TriggerSelectionOptions.Selectable)
        {
        }

        #region ILicensedFeature

        public string LicenceIdentifier { get { return "SE_DLT"; } }

        #endregion

        #region ISignalEngineStation

        public string StationName { get { return MalNode.Name; } }

        public IMalNode StationNode { get { return MalNode; } }

        #endregion

        #region ILoggerObject members

        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            // Only the user-create path adjusts the name at station level; InitAfterLoad adds the
            // same links but does not call ModifyName.
            ModifyName(NodeSearchMode.Station);
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.DltStation);
        }

        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.DltStation);
        }

        public override void CleanupBeforeUserDelete()
        {
            // Links are removed before base cleanup runs, the reverse of the init paths, where
            // links are added after base init.
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.DltStation);
            base.CleanupBeforeUserDelete();
        }

        #endregion

        #region properties

        /// <summary>
        /// Values match the numeric level held by the node; the member name, not the number,
        /// becomes the exported text, e.g. 4 gives "info".
        /// </summary>
        public enum LogLevelType
        {
            all = -1,
            none = 0,
            fatal = 1,
            error = 2,
            warn = 3,
            info = 4,
            debug = 5,
            verbose = 6
        }

        public string LogLevel
        {
            get
            {
                var malNode = MalNode as IMalProtocolDltTcp;
                // Casts the node's number to the enum and returns its name, or "all" without a DLT
                // node; a number outside -1 to 6 has no member, so ToString yields its digits
                // instead.
                return ((malNode != null) ? ((LogLevelType)malNode.LogLevel) : LogLevelType.all).ToString();
            }
        }

        public uint IpAddress
        {
            get
            {
                var malNode = MalNode as IMalProtocolDltTcp;
                return malNode != null ? malNode.IpAddress : 0;
            }
        }

        public override string ValidationPropertyName(string newName)
        {
            // Takes every station node except this one whose station node is active, and rejects
            // the name if any of those that is itself active already uses it; inactive stations
            // may share a name.
            if (GetSystem().GetChildNodesByInterfaceType(typeof(ISignalEngineStation)).ToList().Where(x => x != MalNode && ((ISignalEngineStation)x.Extension).StationNode.Active).
                                       ToList().Any(x => x.Active && ((ISignalEngineStation)x.Extension).StationName == newName))
            {
                return Resources.ErrorNotAllowedEqualNames;
            }

            return base.ValidationPropertyName(newName);
        }

        public void NotificationPropertyName(string newName)
        {
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.DltStation);
        }

        public void NotificationPropertyActive(bool newActiveState)
        {
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.DltStation, newActiveState);
        }

        #endregion

        #region Ethernet

        public uint Address => IpAddress;

        /// <summary>
        /// Null when the parent extension is not a ConnectorEth, so NetworkProvider is null then as
        /// well.
        /// </summary>
        private ConnectorEth Connector => MalNode.ParentExtension as ConnectorEth;

        public IEthernetNetworkProvider NetworkProvider => Connector;

        #endregion

        #region export

        #region validation
        public override ConfigurationState CheckConfiguration()
        {
            // Bitwise or merges the base trigger check with the Ethernet membership check, called
            // with null; CanExport treats any result other than exactly Ok as blocking.
            return ConfigurationState.Ok |
                base.CheckConfiguration() |
                CheckEthernetDeviceMember(null);
        }

        /// <summary>
        /// Export needs this node and its parent node to be active and the configuration check to
        /// give Ok.
        /// </summary>
        public override bool CanExport()
        {
            if (!MalNode.Active)
                return false;

            if (!MalNode.ParentMalNode.Active)
                return false;

            if (CheckConfiguration() != ConfigurationState.Ok)
                return false;

            return true;
        }

        #endregion validation

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Repeats the export check so a direct call on a blocked station writes nothing and
            // returns an empty string.
            if (!CanExport()) return String.Empty;

            var  malNode = MalNode as IMalProtocolDltTcp;
            if (null == malNode)
                return String.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingDlt);

            iw.WriteOpenTag("station");
            iw.WriteParameter("name", StationName, DatalogParameterType.String);
            // The source parameter is always written empty for DLT stations.
            iw.WriteParameter("source", String.Empty, DatalogParameterType.String);
            iw.WriteParameter("loglevel", LogLevel, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("tracestatus", malNode.TraceStatus, DatalogParameterType.Bool);
            iw.WriteParameter("ecuid", malNode.EcuId, DatalogParameterType.String);
            // Trigger settings go inside the station element, ahead of the transport layer block.
            DoExportTriggerConfig(iw);
            iw.WriteOpenTag("transportlayer");
            iw.WriteParameter("type", "tcp_ip", DatalogParameterType.StringWithoutInvComma);
            // Written in IPv4 address form from the same value that Address exposes.
            iw.WriteParameter("ip", IpAddress, DatalogParameterType.IpV4Addr);
            iw.WriteParameter("port", malNode.PortNumber, DatalogParameterType.Ushort);
            iw.WriteCloseTag("transportlayer");
            iw.WriteCloseTag("station");

            return String.Empty;
        }

        public static void DoExportStations(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // Keeps only nodes whose extension is this class and passes CanExport; when none
            // remain, no dlt element is written at all.
            var cs = nodes.Where(x => x.Extension is EcuProtocolDltTcp && ((EcuProtocolDltTcp)x.Extension).CanExport()).ToList();
            if (cs.Count <= 0)
                return;

            iw.WriteOpenTag("dlt");

            foreach (var c in cs)
                ((EcuProtocolDltTcp)c.Extension).DoExport(iw);

            iw.WriteCloseTag("dlt");
        }

        #endregion export
    }
}
