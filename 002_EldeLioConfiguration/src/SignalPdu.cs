/*
 * Exports one PDU signal carried over Ethernet as a "udp" element of the datalog configuration.
 * The private properties find the signal's ancestors in the node tree by type name: message PDU,
 * IP transport layer, protocol PDU, ECU and Ethernet connector. Both the namespace path and the
 * export read from these ancestors. DoExport first calls CanExport, which requires each ancestor
 * to exist and be active and the signal's own configuration check to pass, so the writer calls
 * that follow can dereference them without further checks. The namespace path is built from the
 * ECU name, the socket's dotted IPv4 address and port, and the PDU name.
 */
using System;

using CALVETIX.IPEmotion.Acquisition.MalApi;

using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class SignalPdu : TriggerConfigForSignal, ISignalCheckConfiguration
    {
        public SignalPdu()
            : base(null, null, null, null, TriggerSelectionOptions.Selectable)
        {
        }

        public override string NamespacePath
        {
            get
            {
                // Used for Gateway Export. Checks if the Gateway options: "Option_UseNamespace" and "Option_FinalUseNamespace"
                // is false. In case it's false, we don´t need to return the namespace path. The same happens if you dont have
                // a ConnectorEth node as parent, that once you activate the check box: "Use Namespace for SOME/IP and SOME/IP-PduΣ"
                // in MIMOSA's general options, an error occurs.
                if (!Option_UseNamespace || Pdu == null || Socket == null || Ecu == null || ConnectorNode == null)
                {
                    return string.Empty;
                }

                // Socket.Ip4Address is a packed 32-bit value whose lowest byte is stored in
                // address[0].
                uint ipv4Address = Socket.Ip4Address;

                byte[] address = new byte[4]
                {
                    Convert.ToByte(ipv4Address & 0xFF),
                    Convert.ToByte((ipv4Address >> 8) & 0xFF),
                    Convert.ToByte((ipv4Address >> 16) & 0xFF),
                    Convert.ToByte((ipv4Address >> 24) & 0xFF)
                };
                
                string absolutePath = string.Format(@"'{0}'::'{1}.{2}.{3}.{4}'::'{5}'::'{6}'", Ecu.Name, address[3], address[2], address[1], address[0], Socket.PortNumber, Pdu.Name);

                // When the combined extended connector namespace applies to this node, the
                // connector's name is put in front as one more quoted level.
                if(CombinedExtendedConnectorNamespace(MalNode))
                {
                    return string.Format(@"'{0}'::{1}", ConnectorNode.Name, absolutePath);
                }

                return absolutePath;
            }
        }

        private IMalNode ConnectorNode
        {
            get
            {
                // Tries the four Ethernet connector node types in this order and returns the first
                // ancestor found, or null if none matches.
                return MalNode.GetAncestorOfType("ConnectorEthPlp")
                    ?? MalNode.GetAncestorOfType("ConnectorEthFront")
                    ?? MalNode.GetAncestorOfType("ConnectorEthManual")
                    ?? MalNode.GetAncestorOfType("ConnectorEthFrontBarros");
            }
        }

        /// <summary>
        /// Needs ConnectorNode to be non-null; DoExport only reaches it after CanExport has
        /// confirmed that the connector is an IMalConnectorEth.
        /// </summary>
        private ConnectorEth ConnectorEth { get { return ConnectorNode.Extension as ConnectorEth; } }

        private IMalNode EcuNode
        {
            get
            {
                // An ancestor of type EthPlpEcu is preferred over one of type EthEcu.
                return MalNode.GetAncestorOfType("EthPlpEcu")
                    ?? MalNode.GetAncestorOfType("EthEcu");
            }
        }

        /// <summary>
        /// Null when there is no ECU ancestor or the node found does not implement IMalEcu, and
        /// callers treat null as missing.
        /// </summary>
        private IMalEcu Ecu
        {
            get
            {
                return EcuNode as IMalEcu;
            }
        }

        private IMalNode ProtocolNode
        {
            get
            {
                return MalNode.GetAncestorOfType("EthProtocolPdu");
            }
        }

        private IMalProtocolPdu ProtocolPdu
        {
            get
            {
                return ProtocolNode as IMalProtocolPdu;
            }
        }

        private IMalNode TransportLayerNode
        {
            get
            {
                return MalNode.GetAncestorOfType("EthTransportLayerPduIp");
            }
        }

        private IMalTransportLayerPduIp Socket { get { return TransportLayerNode as IMalTransportLayerPduIp; } }

        private IMalNode MessageNode
        {
            get
            {
                return MalNode.GetAncestorOfType("EthMessagePdu");
            }
        }

        private IMalMessagePdu Pdu { get { return MessageNode as IMalMessagePdu; } }


        /// <summary>
        /// Checks run from the signal outwards through its PDU, socket, protocol PDU, ECU and
        /// connector; each must be present, of the expected interface and active, and the first
        /// failure returns false before CheckConfiguration is reached.
        /// </summary>
        public override bool CanExport()
        {
            if (!(MalNode is IMalSignalPdu))
            {
                return false;
            }

            if (!MalNode.Active)
            {
                return false;
            }

            if (Pdu == null)
            {
                return false;
            }

            if (!Pdu.Active)
            {
                return false;
            }

            if (Socket == null)
            {
                return false;
            }

            if (!Socket.Active)
            {
                return false;
            }

            if (ProtocolPdu == null)
            {
                return false;
            }

            if (!ProtocolPdu.Active)
            {
                return false;
            }

            if (Ecu == null)
            {
                return false;
            }

            if (!Ecu.Active)
            {
                return false;
            }

            if (!(ConnectorNode is IMalConnectorEth))
            {
                return false;
            }

            if (!ConnectorNode.Active)
            {
                return false;
            }

            // Only a configuration state of exactly Ok allows export; any other state suppresses
            // the signal.
            return CheckConfiguration() == ConfigurationState.Ok;
        }

        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            // Returning here writes nothing, so a signal that cannot be exported leaves no partial
            // udp element.
            if (!CanExport())
            {
                return string.Empty;
            }

            IMalSignalPdu malSignalPdu = ((IMalSignalPdu)MalNode);

            // Name, comment, signal number and persistence use the malNode argument, while unit,
            // bit layout and all ancestor data come from MalNode.
            iw.WriteOpenTag("udp");
            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", malSignalPdu.PhysicalUnit, DatalogParameterType.String);

            iw.WriteParameter("datatype", GetDataType(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("special", GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            iw.WriteParameter("source", Source, DatalogParameterType.String);
            // The system setting decides whether the connector is referenced by its node name as
            // an alias or by its numeric channel.
            if (GetSystem().ReferenceViaAlias)
            {
                iw.WriteParameter("ethernetchalias", ConnectorNode.Name, DatalogParameterType.String);
            }
            else
            {
                iw.WriteParameter("ethernetch", ConnectorEth.ChannelNumber, DatalogParameterType.Ushort);
            }
            iw.WriteParameter("ip", Socket.Ip4Address, DatalogParameterType.IpV4Addr);
            iw.WriteParameter("port", Socket.PortNumber, DatalogParameterType.Integer);
            iw.WriteParameter("pduid", Pdu.MessageID, DatalogParameterType.Integer);
            // The PDU byte order is always written as motorola; the signal's own byte order is
            // written separately as udpformat.
            iw.WriteParameter("pdu_byteorder", "motorola", DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("udpbitoffset", malSignalPdu.StartBit, DatalogParameterType.Integer);
            iw.WriteParameter("udpbitlength", malSignalPdu.BitCount, DatalogParameterType.Integer);
            iw.WriteParameter("udpsigned", malSignalPdu.DataType, DatalogParameterType.DataType);
            iw.WriteParameter("udpformat", GetDatalogByteOrderName(malSignalPdu.ByteOrder), DatalogParameterType.StringWithoutInvComma);
            DoExportTimeout(iw, malNode);

            iw.WriteParameter("bitmask", malSignalPdu.BitMask, DatalogParameterType.Ulong);

            // A negative UpdateBitPosition means the signal has no update bit, so the parameter is
            // omitted.
            if (malSignalPdu.UpdateBitPosition >= 0)
            {
                iw.WriteParameter("updatebitbitoffset", malSignalPdu.UpdateBitPosition, DatalogParameterType.Integer);
            }

            Signal.DoExportPersistence(malNode, iw);
            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);

            // The expected update rate is written only for cyclic signals and is taken from the
            // node's sample rate.
            if (malSignalPdu.Cyclic)
            {
                iw.WriteParameter("expected_updaterate", MalNode.SampleRate, DatalogParameterType.Double);
            }

            if (ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            DoExportValidRanges(iw);
            DoExportSignalCheckSettings(iw);
            Signal.DoExportCompuMethod(MalNode, iw);

            // The return value is always empty; all output goes through the writer.
            iw.WriteCloseTag("udp");

            return string.Empty;
        }
    }
}
