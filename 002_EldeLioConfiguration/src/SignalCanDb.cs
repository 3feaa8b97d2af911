/*
 * Writes one CAN database signal into the datalog configuration as a "can" block. It does so only
 * when the node is a CAN database signal whose parent is a CAN database message or a PDU. DoExport
 * runs CanExport again and resolves the nearest Connector ancestor to reference the channel. It
 * then writes identity, bit layout, multiplexing, timeout, persistence, range, check and
 * conversion parameters between the open and close tags. Helpers such as DoExportTimeout,
 * Signal.DoExportPersistence and Signal.DoExportCompuMethod write into the same writer, so where
 * they are called decides where their parameters land inside the block.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.Properties;

namespace EldeLio
{
    public class SignalCanDb : SignalCanDbBase
    {
        public override bool CanExport()
        {
            // The cast to IMalSignalCanDb in DoExport relies on this type check having passed.
            if (!(MalNode is IMalSignalCanDb)) return false;
            var mcdb = MalNode.ParentMalNode as IMalMessageCanDb;
            var pdu = MalNode.ParentMalNode as IMalPdu;
            // Signals under any other kind of parent are never exported; base.CanExport then adds
            // the Connector-ancestor requirement from SignalCanDbBase.
            if (mcdb is null && pdu is null) return false;
            return base.CanExport();
        }

        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            // Nothing is written when export is not possible; the result is the empty string in
            // every case, so all output goes through iw.
            if (!CanExport()) return string.Empty;
            var signal = (IMalSignalCanDb) MalNode;

            // This is not null here, because CanExport already required a Connector ancestor; it
            // is dereferenced by both branches below.
            IMalNode connector = GetAncestorWithExtensionType(typeof(Connector));
            var pdu = MalNode.ParentMalNode as IMalPdu;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingCan);
            
            iw.WriteOpenTag("can");
            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", signal.PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("datatype", GetDataType(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("special", GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            iw.WriteParameter("source", Source, DatalogParameterType.String);
            // With alias referencing the connector's name is written, otherwise its numeric
            // channel number from the Connector extension.
            if (GetSystem().ReferenceViaAlias)
                iw.WriteParameter("canchalias", connector.Name, DatalogParameterType.String);
            else
                iw.WriteParameter("canch", ((Connector) connector.Extension).ChannelNumber, DatalogParameterType.Ushort);
            // Bit 31 of CanID flags an extended identifier: 0x80000123 gives canidext=1, and 0x123
            // gives 0.
            iw.WriteParameter("canidext", (signal.CanID & 0x80000000) == 0x80000000 ? 1 : 0, DatalogParameterType.Integer);
            iw.WriteParameter("canid", signal.CanID, DatalogParameterType.CanIdDec);
            // Only signals under a PDU get pduid parameters; signals directly under a message omit
            // them.
            if (!(pdu is null))
            {
                iw.WriteParameter("pduid", pdu.PduID, DatalogParameterType.Integer);
                iw.WriteParameter("pduid_byteorder", GetDatalogPduByteOrderName(pdu.ByteOrder), DatalogParameterType.StringWithoutInvComma);
            }
            iw.WriteParameter("canbitoffset", signal.StartBit, DatalogParameterType.Integer);
            iw.WriteParameter("canbitlength", signal.BitCount, DatalogParameterType.Integer);
            iw.WriteParameter("cansigned", signal.DataType, DatalogParameterType.DataType);
            iw.WriteParameter("canformat", GetDatalogByteOrderName(signal.ByteOrder), DatalogParameterType.StringWithoutInvComma);
            DoExportTimeout(iw, malNode);
            // Only signal-based multiplexing writes the multiplexer layout; every other type
            // writes multiplexed=0.
            switch (signal.MultiplexerType)
            {
                case MultiplexerType.SignalBased:
                    // With no explicit multiplexer values, the selector's start bit, length and
                    // value are derived from the filter list, and the format is fixed to intel.
                    if (signal.MultiplexerValues.Count == 0)
                    {
                        Signal.EvaluateMultiplexParameter(signal.FilterList, out int multiplexStartBit, out uint multiplexBitCount, out uint multiplexer);
                        iw.WriteParameter("multiplexed", 1, DatalogParameterType.Integer);
                        iw.WriteParameter("multiplexvalue", multiplexer, DatalogParameterType.Integer);
                        iw.WriteParameter("multiplexformat", "intel", DatalogParameterType.StringWithoutInvComma);
                        iw.WriteParameter("multiplexbitoffset", multiplexStartBit, DatalogParameterType.Integer);
                        iw.WriteParameter("multiplexbitlength", multiplexBitCount, DatalogParameterType.Integer);
                    }
                    else
                    {
                        iw.WriteParameter("multiplexed", 1, DatalogParameterType.Integer);
                        // One multiplexvalue parameter is written per listed value, so a signal
                        // valid under several selector values repeats this key.
                        foreach (uint multiplexerValue in signal.MultiplexerValues)
                        {
                            iw.WriteParameter("multiplexvalue", multiplexerValue, DatalogParameterType.Integer);
                        }
                        iw.WriteParameter("multiplexformat", GetDatalogByteOrderName(signal.MultiplexerByteOrder), DatalogParameterType.StringWithoutInvComma);
                        iw.WriteParameter("multiplexbitoffset", signal.MultiplexerStartBit, DatalogParameterType.Integer);
                        iw.WriteParameter("multiplexbitlength", signal.MultiplexerBitCount, DatalogParameterType.Integer);
                    }
                    break;
                case MultiplexerType.StandaloneMultiplexer:
                case MultiplexerType.None:
                default:
                    iw.WriteParameter("multiplexed", 0, DatalogParameterType.Integer);
                    break;
            }
            iw.WriteParameter("bitmask", signal.BitMask, DatalogParameterType.Ulong);
            // A negative UpdateBitPosition means the signal has no update bit, and the parameter
            // is left out.
            if (signal.UpdateBitPosition >= 0)
            {
                iw.WriteParameter("updatebitbitoffset", signal.UpdateBitPosition, DatalogParameterType.Integer);
            }
            Signal.DoExportPersistence(malNode, iw);
            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);
            // The expected update rate is written only when Cyclic is true.
            if (signal.Cyclic == true)
                iw.WriteParameter("expected_updaterate", MalNode.SampleRate, DatalogParameterType.Double);
            // Decimal places are written only when ShouldDecimalPlacesBeWritten allows them.
            if (ShouldDecimalPlacesBeWritten())
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
            DoExportValidRanges(iw);
            DoExportSignalCheckSettings(iw);
            Signal.DoExportCompuMethod(MalNode, iw);

            // The close tag must follow all helper calls so that their parameters stay inside this
            // can block.
            iw.WriteCloseTag("can");
            return string.Empty;
        }
    }
}
