using Lantavio.CsOmanager.Common;
using EldeLio.Configuration;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Errors;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
    /// <summary>
    /// Extension object for KWP on CAN protocol class.
    /// </summary>
    public class EcuProtocolKwpOnCan : EcuProtocolStationBase, ILicensedFeature, ISignalEngineStation
    {
        /// <summary>
        /// String for KWP node type names
        /// </summary>
        static readonly String[] StationTypeNames = new String[] { "ObdConnectorCan", "CanProtocolKwpOnCan" };

        public String LicenceIdentifier
        {
            get
            {
                return "PROT_KWP";
            }
        }

        /// <summary>
        /// Station name
        /// </summary>
        public virtual String StationName
        {
            get
            {
                // The station name and node come from the parent node, not from this protocol
                // node.
                return MalNode.ParentMalNode.Name;
            }
        }

        /// <summary>
        /// Node of CAN station
        /// </summary>
        public virtual IMalNode StationNode
        {
            get
            {
                return MalNode.ParentMalNode;
            }
        }

        /// <summary>
        /// Node of CAN connector
        /// </summary>
        public IMalNode ConnectorNode
        {
            get
            {
                // The bus block takes chalias or chnum from this nearest ConnectorCan ancestor.
                return GetAncestorWithExtensionType(typeof(ConnectorCan));
            }
        }

        /// <summary>
        /// Checks station addressing mode
        /// </summary>
        /// <returns>Configuration state describing, if the configuration is ok</returns>
        public ConfigurationState CheckStationAddressingMode()
        {
            ConfigurationState result = ConfigurationState.Ok;
            // The check spans every active KWP-on-CAN station in the system, so all of them report
            // the same result.
            List<IMalNode> stations = Connector.GetAllISignalEngineStationNodesOfSystem(MalNode.MalSystem).Where(station => station.Extension is EcuProtocolKwpOnCan && station.Active).ToList();
            if (stations.Count <= 0)
                return result;

            bool ecuProtocolMixedMode = false;
            List<IMalNode> kwpOnCanProtocols = stations.Where(x => x.TypeName == "CanProtocolKwpOnCan").ToList();
            if (kwpOnCanProtocols.Any())
            {
                // Any OBD connector fixes the reference mode at 0 (normal). Otherwise the first
                // protocol's mode is the reference, and any protocol that differs from it means
                // mixed mode.
                var obds = stations.Where(x => x.TypeName == "ObdConnectorCan");
                //ObdConnector is always normal mode
                //if we find at least one it will be normal mode for ALL kwp on can stations
                uint mode = obds.Any() ? (uint)0 : ((IMalProtcolKwpOnCan)kwpOnCanProtocols[0]).AddressingMode;
                //if we find none with this mode we have a mixed usage
                ecuProtocolMixedMode = kwpOnCanProtocols.Any(x => ((IMalProtcolKwpOnCan)x).AddressingMode != mode);
            }

            // The mixed-mode flag is passed as the condition for this error status.
            result |= ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorStationAddressingModeMustBeSame, Resources.ErrorStationAddressingModeMustBeSame, ecuProtocolMixedMode);

            return result;
        }

        /// <summary>
        /// Checks the configuration of the station including its addressing mode.
        /// </summary>
        /// <returns>Is configuration OK</returns>
        public override ConfigurationState CheckConfiguration()
        {
            // The states are combined with OR, so a problem found by either check appears in the
            // result.
            return ConfigurationState.Ok | base.CheckConfiguration() | CheckStationAddressingMode();
        }

        /// <summary>
        /// Performs the Export to the DataLog configuration.
        /// </summary>
        /// <param name="iw">DatalogConfigurationWriter instance to determine file format</param>
        /// <returns>String, containing error messages</returns>
        public override String DoExport(DatalogConfigurationWriter iw)
        {
            if (!CanExport())
                return String.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingObd);

            // Station
            iw.WriteOpenTag("station");
            iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
            IMalProtcolKwpOnCan kwpOnCan = MalNode as IMalProtcolKwpOnCan;
            if (kwpOnCan != null)
            {
                uint addrMode = kwpOnCan.AddressingMode;
                // Mode 0 writes both tester IDs and mode 1 writes only the ECU address. Any other
                // mode writes no ID.
                switch (addrMode)
                {
                    case 0: // Both IDs
                        iw.WriteParameter("request_id", kwpOnCan.TesterTxCanID, DatalogParameterType.CanIdDec);
                        iw.WriteParameter("response_id", kwpOnCan.TesterRxCanID, DatalogParameterType.CanIdDec);
                        break;
                    case 1: // Only ECU addr
                        iw.WriteParameter("ecu_address", kwpOnCan.EcuAddr, DatalogParameterType.CanIdDec);
                        break;
                    default:
                        break;
                }

                // extid is set if bit 31 is set in either the request ID or the response ID.
                iw.WriteParameter("extid", ((kwpOnCan.TesterTxCanID & 0x80000000) == 0x80000000) || ((kwpOnCan.TesterRxCanID & 0x80000000) == 0x80000000), DatalogParameterType.Bool);
            }
            else
            {
                iw.WriteParameter("request_id", MalNode, DatalogParameterType.Integer);
                iw.WriteParameter("response_id", MalNode, DatalogParameterType.Integer);
            }

            iw.WriteOpenTag("bus");
            iw.WriteParameter("bustype", "can", DatalogParameterType.StringWithoutInvComma);

            // The bus is referenced either by the connector's name as an alias or by its channel
            // number.
            if (GetSystem().ReferenceViaAlias)
                iw.WriteParameter("chalias", ConnectorNode.Name, DatalogParameterType.String);
            else
                iw.WriteParameter("chnum", ((Connector)ConnectorNode.Extension).ChannelNumber, DatalogParameterType.Ushort);

            iw.WriteCloseTag("bus");
            iw.WriteCloseTag("station");
            return String.Empty;
        }

        /// <summary>
        /// Exports all DataLog config settings
        /// </summary>
        /// <param name="iw">DatalogConfigurationWriter instance to determine file format</param>
        /// <param name="nodes">List with CAN Protocol Node instances</param>
        public static void DoExportStations(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            // A station is exported only if it is active, its connector node is active, and its
            // type name is one of StationTypeNames.
            List<IMalNode> stations = nodes.Where(x => x.Active &&
                x.Extension is EcuProtocolKwpOnCan && ((EcuProtocolKwpOnCan)x.Extension).ConnectorNode.Active &&
                StationTypeNames.Contains(x.TypeName)).ToList();
            if (stations.Count <= 0)
                return;

            bool ecuProtocolMixedMode = false;
            List<IMalNode> kwpOnCanProtocols = stations.Where(x => x.TypeName == "CanProtocolKwpOnCan").ToList();
            // This repeats the mixed-mode rule of CheckStationAddressingMode over the stations
            // chosen for export. The error is only flagged; the export still goes ahead.
            if (kwpOnCanProtocols.Any())
            {
                var obds = stations.Where(x => x.TypeName == "ObdConnectorCan");
                //ObdConnector is always normal mode
                //if we find at least one it will be normal mode for ALL kwp on can stations
                uint mode = obds.Any() ? (uint)0 : ((IMalProtcolKwpOnCan)kwpOnCanProtocols[0]).AddressingMode;
                //if we find none with this mode we have a mixed usage
                ecuProtocolMixedMode = kwpOnCanProtocols.Any(x => ((IMalProtcolKwpOnCan)x).AddressingMode != mode);
            }
            ((LoggerObject)stations[0].Extension).GetSystem().ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorStationAddressingModeMustBeSame, Resources.ErrorStationAddressingModeMustBeSame, ecuProtocolMixedMode);

            iw.WriteOpenTag("kwp");
            iw.WriteParameter("transport_protocol", "isotp", DatalogParameterType.StringWithoutInvComma);
            // The addressing written for the whole kwp block comes from the first protocol node
            // found. If only OBD connectors are present, no addressing parameter is written.
            var protocol = stations.Find(x => x is IMalProtcolKwpOnCan);
            if (protocol is IMalProtcolKwpOnCan protocolKwpOnCan)
            {
                switch (protocolKwpOnCan.AddressingMode)
                {
                    case 0: // Normal
                        iw.WriteParameter("addressing", "normal", DatalogParameterType.StringWithoutInvComma);
                        break;
                    case 1: // Extended
                        iw.WriteParameter("addressing", "extended", DatalogParameterType.StringWithoutInvComma);
                        // Both values are masked to 29 bits, which drops the extended flag in bit
                        // 31, e.g. TesterTxCanID 0x80000700 and TesterAddr 0xF1 give 0x700 - 0xF1
                        // = 0x60F.
                        iw.WriteParameter("base_address", (protocolKwpOnCan.TesterTxCanID & 0x1FFFFFFF) - (protocolKwpOnCan.TesterAddr & 0x1FFFFFFF), DatalogParameterType.IntegerHex);
                        iw.WriteParameter("tester_address", protocolKwpOnCan.TesterAddr, DatalogParameterType.CanId);
                        break;
                }
            }
            // Each station writes its own station block nested inside the kwp tag.
            foreach (var item in stations)
                ((LoggerObject)item.Extension).DoExport(iw);
            iw.WriteCloseTag("kwp");
        }
    }
}
