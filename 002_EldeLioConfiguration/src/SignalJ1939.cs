/*
 * Represents one J1939 signal under a message node and exports it as a j1939 element. The kind of
 * signal (ordinary PGN signal, FMI, OC, diagnostic status or DTC count) is worked out from the
 * node's interface or type name. That kind decides which editor features are enabled, how the
 * namespace path is built and which parameters the export writes. Ancestor nodes supply the
 * connector name, the station name and the message's source address and PGN.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using EldeLio.Configuration.Properties;
using System.Windows.Forms;

namespace EldeLio
{
    /// <summary>
    /// Sub-element of CanMessageJ1939, represents a signal.
    /// </summary>
    public class SignalJ1939 : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration
    {
        /// <summary>
        /// A message whose source address equals this value is exported without an ecuid parameter.
        /// </summary>
        public const int BroadcastAddress = 255;

        public SignalJ1939()
            : base(null, null, null, null, TriggerSelectionOptions.Selectable)
        {
        }

        public override string NamespacePath
        {
            get
            {
                // A local copy, because the DTC-count case swaps in a different message node.
                var messageNode = MessageNode;

                if (!this.Option_UseNamespace || messageNode == null || ConnectorNode == null)
                    return string.Empty;

                if (this.GetSubtype() == Subtype.dtccount)
                {
                    // DTC-count signals take their sender and name from the first
                    // CanMessageJ1939Diagnostic child of the station, not from their own parent
                    // message. If the station has no such child, the path is empty.
                    messageNode = this.MalNode.ParentMalNode.ParentMalNode.GetFirstChildOfType("CanMessageJ1939Diagnostic", false);
                    if (messageNode == null)
                        return string.Empty;
                }

                // A non-empty Sender wins; otherwise the numeric source address is used. For
                // example, connector "CAN1", an empty sender, source address 0 and message "Msg"
                // give 'CAN1'::'0'::'Msg'.
                var sender = string.IsNullOrEmpty(((IMalMessageJ1939)messageNode).Sender) ?
                    ((EcuMessageJ1939)messageNode.Extension).SourceAddress.ToString() : ((IMalMessageJ1939)messageNode).Sender;

                return string.Format("'{0}'::'{1}'::'{2}'", ConnectorNode.Name, sender, messageNode.Name);
            }
        }

        public string BaseName
        {
            get
            {
                // Only the DTC-count type name maps to a base name; every other signal type yields
                // an empty string.
                var typeName = this.MalNode.TypeName;

                if (typeName == "J1939SignalDtcCount")
                    return SignalBaseNames.J1939SignalDtcCount;

                return string.Empty;
            }
        }

        public override bool SupportsSpecialTask
        {
            // Special tasks, the limit tab and the signal check are all offered only for ordinary
            // PGN signals.
            get { return this.GetSubtype() == Subtype.pgn; }
        }

        public override bool enableLimitTab
        {
            get { return this.GetSubtype() == Subtype.pgn; }
        }
        public virtual bool enableSignalCheck
        {
            get { return this.GetSubtype() == Subtype.pgn; }
        }

        /// <summary>
        /// Member names are written verbatim as the exported "subtype" value, so renaming one
        /// changes the output.
        /// </summary>
        private enum Subtype
        {
            pgn,
            fmi,
            oc,
            status,
            dtccount
        }

        private Subtype GetSubtype()
        {
            // The three diagnostic interfaces are tested before the type name. Anything that
            // matches none of them is treated as an ordinary PGN signal.
            if (this.MalNode is IMalSignalJ1939DiagnosticStatus)
                return Subtype.status;
            else if (this.MalNode is IMalSignalJ1939DiagnosticFmi)
                return Subtype.fmi;
            else if (this.MalNode is IMalSignalJ1939DiagnosticOc)
                return Subtype.oc;
            else if (this.MalNode.TypeName == "J1939SignalDtcCount")
                return Subtype.dtccount;
            else
                return Subtype.pgn;
        }

        public IMalNode ConnectorNode
        {
            get { return this.GetAncestorWithExtensionType(typeof(ConnectorCan)); }
        }

        public IMalNode StationNode
        {
            // The message's parent. This is the same node NamespacePath reaches through
            // ParentMalNode twice.
            get { return this.MessageNode.ParentMalNode; }
        }

        public IMalNode MessageNode
        {
            get { return this.MalNode.ParentMalNode; }
        }

        public EcuMessageJ1939 MessageExtension
        {
            // A direct cast, so a message whose extension is not an EcuMessageJ1939 throws
            // InvalidCastException.
            get { return (EcuMessageJ1939)this.MessageNode.Extension; }
        }

        public override bool CanExport()
        {
            // A status signal whose SPN is -1 is never exported, whatever the base checks say.
            if (GetSubtype() == Subtype.status && ((IMalSignalJ1939)MalNode).SPN == -1)
                return false;

            return base.CanExport();
        }

        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            // Nothing is written when export is not allowed. Every path returns an empty string,
            // so the output goes only through the writer.
            if (!CanExport())
                return string.Empty;

            MalNode.SetCurrentOperation(EldeLio.Configuration.Properties.Resources.CurrentOperationExportingJ1939);

            iw.WriteOpenTag("j1939");
            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);

            var subtype = GetSubtype();
            iw.WriteParameter("subtype", subtype.ToString(), DatalogParameterType.StringWithoutInvComma);

            // DTC-count signals never carry an ecuid, and other subtypes omit it when the source
            // address is the broadcast value.
            if (subtype != Subtype.dtccount && MessageExtension.SourceAddress != BroadcastAddress)
                iw.WriteParameter("ecuid", MessageExtension.SourceAddress, DatalogParameterType.Integer);

            switch (subtype)
            {
                case Subtype.pgn:
                    // PGN signals get the full set of parameters: bit layout, byte order, data
                    // type, special task, timeout, signal-check settings and valid ranges.
                    iw.WriteParameter("pgn", MessageExtension.ParameterGroupNumber, DatalogParameterType.Integer);
                    iw.WriteParameter("unit", ((IMalSignalJ1939)this.MalNode).PhysicalUnit, DatalogParameterType.String);
                    iw.WriteParameter("source", this.Source, DatalogParameterType.String);
                    iw.WriteParameter("special", GetSpecialTaskAsString(malNode), DatalogParameterType.String);
                    this.DoExportTimeout(iw, malNode);
                    Signal.DoExportPersistence(malNode, iw);

                    iw.WriteParameter("station", this.StationNode.Name, DatalogParameterType.String);
                    iw.WriteParameter("bitoffset", ((IMalSignal)this.MalNode).StartBit, DatalogParameterType.Integer);
                    iw.WriteParameter("bitlength", ((IMalSignal)this.MalNode).BitCount, DatalogParameterType.Integer);
                    iw.WriteParameter("byteorder", GetDatalogByteOrderName(((IMalSignal)this.MalNode).ByteOrder), DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("signed", ((IMalSignalJ1939)this.MalNode).DataType, DatalogParameterType.DataType);
                    // An expected update rate is written only for cyclic channels.
                    if (((IMalChannel)this.MalNode).Cyclic)
                        iw.WriteParameter("expected_updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);

                    if (this.ShouldDecimalPlacesBeWritten())
                        iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);

                    iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);

                    DoExportSignalCheckSettings(iw);

                    DoExportValidRanges(iw);

                    break;

                case Subtype.fmi:
                case Subtype.oc:
                case Subtype.status:
                    // FMI, OC and status signals are identified by SPN rather than PGN and carry
                    // no bit layout.
                    iw.WriteParameter("spn", ((IMalSignalJ1939)this.MalNode).SPN, DatalogParameterType.Integer);
                    iw.WriteParameter("source", this.Source, DatalogParameterType.String);
                    Signal.DoExportPersistence(malNode, iw);

                    iw.WriteParameter("station", this.StationNode.Name, DatalogParameterType.String);

                    if (this.ShouldDecimalPlacesBeWritten())
                        iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);

                    iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);

                    break;
                case Subtype.dtccount:
                    // DTC-count signals write neither a PGN nor an SPN, only source, persistence,
                    // station and signal number.
                    iw.WriteParameter("source", this.Source, DatalogParameterType.String);
                    Signal.DoExportPersistence(malNode, iw);

                    iw.WriteParameter("station", this.StationNode.Name, DatalogParameterType.String);

                    if (this.ShouldDecimalPlacesBeWritten())
                        iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);

                    iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);

                    break;
            }

            // The conversion method and the closing tag are written after every subtype's
            // parameters, so each j1939 element is closed.
            Signal.DoExportCompuMethod(MalNode, iw);

            iw.WriteCloseTag("j1939");

            return string.Empty;
        }
    }
}
