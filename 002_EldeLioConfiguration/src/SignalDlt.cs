/*
 * Describes a signal of a DLT message for the datalog configuration. Static helpers walk up the
 * node tree to find the station (a DLT TCP or UDP signal group) and the bus connector, and
 * NamespacePath joins the connector, station and message names. DoExport, guarded by CanExport,
 * writes a dlt element. It gives the signal's place in the message as a message element index when
 * FindMessageElementIndex finds one, and otherwise as bit offset and length; when StartBit is
 * int.MinValue it writes a constant value instead. CheckConfiguration adds a warning for string
 * encodings other than ASCII or none.
 */
using System;
using System.Text;

using CALVETIX;
using CALVETIX.Shared.Model;
using CALVETIX.Visual.Dialogs;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Base.ErrorHandling;

using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.IPEmotion.Acquisition.MalApiEx;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    public class SignalDlt : TriggerConfigForSignal
    {
        public SignalDlt()
            : base("triggerMode", "start", "stop", "posttime", TriggerSelectionOptions.Selectable)
        {
        }

        public static IMalNode GetStationNode(IMalNode malNode)
        {
            // The TCP signal group ancestor is preferred; the UDP one is looked up only when no
            // TCP ancestor exists, and the result is null when neither does.
            return malNode.GetAncestorOfType("EthProtocolDltTcpSignals") ?? malNode.GetAncestorOfType("EthProtocolDltUdpSignals");
        }

        public static IMalNode GetConnectorNode(IMalNode malNode)
        {
            IMalNode connectorNode = null;

            // Climbs while the parent's extension is a LoggerObject and stops at the first
            // ancestor whose extension is a ConnectorBusCore, returning that ancestor; reaching a
            // non-LoggerObject parent or the root first yields null.
            while (malNode.ParentExtension != null && malNode.ParentExtension is LoggerObject && connectorNode == null)
            {
                if (malNode.ParentExtension is ConnectorBusCore)
                {
                    connectorNode = malNode.ParentMalNode;
                }
                malNode = malNode.ParentMalNode;
            }

            return connectorNode;
        }


        public override void InitializeSignalAfterImport()
        {
            this.CalculateDataType();
        }

        public override string NamespacePath
        {
            get
            {
                // Empty when the namespace option is off or the node lacks a grandparent; a
                // connector found further up is also required.
                if (!Option_UseNamespace || MalNode.ParentMalNode == null || MalNode.ParentMalNode.ParentMalNode == null)
                {
                    return string.Empty;
                }

                IMalNode stationNode = SignalDlt.GetStationNode(MalNode);
                IMalMessageDlt messageNode = (IMalMessageDlt)MalNode.ParentMalNode;
                IMalNode connectorNode = SignalDlt.GetConnectorNode(MalNode);

                if (connectorNode == null)
                {
                    return string.Empty;
                }

                // With connector Eth1, station S and message M this yields 'Eth1'::'S'::'M'.
                return string.Format("'{0}'::'{1}'::'{2}'", connectorNode.Name, stationNode.Name, messageNode.Name);
            }
        }

        public ConfigurationState CheckStringEncoding()
        {
            // Starts at Ok and ORs in the flags from ManageWarningStatus, which gets showWarning
            // true for any encoding besides Ascii and None.
            int state = (int)ConfigurationState.Ok;

            IMalSignalDlt malSignal = (IMalSignalDlt)MalNode;
            bool showWarning = malSignal.StringEncoding != StringEncodingType.Ascii && malSignal.StringEncoding != StringEncodingType.None;
            state |= (int)ManageWarningStatus(UniqueStatusId.WarningStringEncodingNotSupported, Configuration.Properties.Resources.WarningStringEncodingNotSupported, showWarning);

            return (ConfigurationState)state;
        }

        public override ConfigurationState CheckConfiguration()
        {
            // Flags are combined by bitwise OR, so any warning or error from either check stays
            // set in the result.
            return ConfigurationState.Ok | CheckStringEncoding() | base.CheckConfiguration();
        }

        /// <summary>
        /// Finds the index of MalElement in the DLT-message that belongs to the IMalSignal
        /// </summary>
        public static int FindMessageElementIndex(IMalMessageDlt malMessage, IMalSignalDlt malChannel)
        {
            // A negative StartBit holds the element index negated: StartBit -3 gives element 3.
            // DoExport never calls this for constants, whose StartBit is int.MinValue.
            if (malChannel.StartBit < 0)
            {
                // new signal detection: binary form -startbit -> element
                return -malChannel.StartBit;
            }
            else
            {

                // new signal detection: is it defined as a message element?
                if (malMessage.SignalSizeDefinitionCount > 0)
                {
                    // Only string signals, with termination or length info, can match; the first
                    // size definition that also has one of these gives the index.
                    if (malChannel.StringTermination != StringTerminationType.None || malChannel.StringLengthInfo != StringLengthInfoType.None)
                    {
                        for (int i = 0; i < malMessage.SignalSizeDefinitionCount; i++)
                        {
                            IMalDltSignalSizeDefinition elementSignal = malMessage.GetSignalSizeDefinition(i);
                            if (elementSignal.StringTermination != StringTerminationType.None || elementSignal.StringLengthInfo != StringLengthInfoType.None)
                            {
                                return i;
                            }
                        }
                    }
                }
            }

            // -1 tells DoExport to write bitoffset and bitlength instead of message_element.
            return -1;
        }

        public override bool CanExport()
        {
            // There must be a station parent node
            if (!(MalNode is IMalSignalDlt))
            {
                return false;
            }

            if (SignalDlt.GetStationNode(MalNode) == null)
            {
                return false;
            }
            if (!(MalNode.ParentMalNode is IMalMessageDlt))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Name, description, special task, timeout, persistence and signal number come from the
        /// malNode argument, while station, message, position and data types come from this
        /// object's own MalNode.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            if (!this.CanExport())
            {
                return string.Empty;
            }

            IMalNode stationNode = SignalDlt.GetStationNode(MalNode);
            IMalMessageDlt messageNode = (IMalMessageDlt)MalNode.ParentMalNode;
            IMalSignalDlt malSignal = (IMalSignalDlt)MalNode;

            iw.WriteOpenTag("dlt");

            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);

            // Parameter namespace
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);

            iw.WriteParameter("desc", malNode.Comment,
                DatalogParameterType.String);
            iw.WriteParameter("unit",  ((IMalChannel)malSignal).PhysicalUnit, DatalogParameterType.String);

            iw.WriteParameter("datatype", GetDataType(), DatalogParameterType.StringWithoutInvComma);
           
            iw.WriteParameter("special", GetSpecialTaskAsString(malNode), DatalogParameterType.String);

            iw.WriteParameter("source", Source, DatalogParameterType.String);

            iw.WriteParameter("station", stationNode.Name, DatalogParameterType.String);

            iw.WriteParameter("message_id", messageNode.MessageId, DatalogParameterType.Uint);
            // A StartBit equal to int.MinValue marks a constant signal, which gets no position,
            // sign, format, bit mask or compu method and exports its value instead.
            bool constant = malSignal.StartBit == int.MinValue;

            Signal.SignalDataTypes dataType = GetDataTypeEnum();

            if (!constant)
            {
                int messageElementIndex = SignalDlt.FindMessageElementIndex(messageNode, malSignal);
                if (messageElementIndex >= 0)
                {
                    iw.WriteParameter("message_element", messageElementIndex, DatalogParameterType.Uint);
                }
                else
                {
                    iw.WriteParameter("bitoffset", malSignal.StartBit, DatalogParameterType.Integer);
                    iw.WriteParameter("bitlength", malSignal.BitCount, DatalogParameterType.Integer);
                }

                // Signedness and byte order are written only for numeric data types.
                if (dataType == Signal.SignalDataTypes.Numeric)
                {
                    // Parameter signed
                    iw.WriteParameter("signed",  ((IMalChannel)malSignal).DataType, DatalogParameterType.DataType);

                    // Parameter format
                    iw.WriteParameter("format", GetDatalogByteOrderName(malSignal.ByteOrder), DatalogParameterType.StringWithoutInvComma);
                }
            }
            // Timeout is written for every signal, constant or not.
            this.DoExportTimeout(iw, malNode);

            if (!constant && dataType == Signal.SignalDataTypes.Numeric)
            {
                iw.WriteParameter("bitmask", malSignal.BitMask, DatalogParameterType.Ulong);
            }

            if (constant)
            {
                // Constant values are written with ASCII encoding, whatever StringEncoding the
                // signal has.
                Signal.DoExportConstantValue(malSignal, iw, StringEncodingType.Ascii);
            }

            Signal.DoExportPersistence(malNode, iw);

            // write signalnumber
            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);

            // The expected update rate is written only for cyclic signals, taken from the node's
            // SampleRate.
            if (malSignal.Cyclic)
            {
                iw.WriteParameter("expected_updaterate", MalNode.SampleRate, DatalogParameterType.Double);
            }

            if (this.ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            this.DoExportValidRanges(iw);
            this.DoExportSignalCheckSettings(iw);

            if (!constant)
            {
                Signal.DoExportCompuMethod(MalNode, iw);
            }

            iw.WriteCloseTag("dlt");

            return string.Empty;
        }
    }
}
