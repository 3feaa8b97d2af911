/*
 * Exports a signal read over CAN with a KWP protocol as a datalog "obd" element of type "custom".
 * The namespace comes from the Ecu ancestor and, when the combined-namespace option holds, the
 * Connector ancestor. CanExport requires the node, its parent and its grandparent to be active and
 * the grandparent's Ecu and the signal's own configuration checks to pass. DoExport then writes
 * the signal layout directly from the node's IMalSignalKwpOnCan properties, including a fixed sid
 * and a pid built from the address and the byte length.
 */
namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.Shared.Types;

    /// <summary>
    /// kompletter Signalknoten fuer Signale, die auf einer Kommunikation ueber CAN mit einem KWP Protokoll basieren.
    /// </summary>
    public class SignalKwpOnCan : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SignalKwpOnCan"/> class.
        /// </summary>
        public SignalKwpOnCan()
            : base("triggerMode", "start", "stop", "posttime", TriggerSelectionOptions.Selectable)
        {
        }

        /// <summary>
        /// Gets the namespace path, that will be set as an attribute while exporting.
        /// </summary>
        public override string NamespacePath
        {
            get
            {
                // Namespaces are written only when the option is on and an Ecu ancestor is found.
                if (!this.Option_UseNamespace)
                {
                    return string.Empty;
                }

                var ecuNode = this.GetAncestorWithExtensionType(typeof(Ecu));
                if (ecuNode == null)
                {
                    return string.Empty;
                }

                var connectorNode = this.GetAncestorWithExtensionType(typeof(Connector));
                // Example: connector "C1" and ECU "Motor" give 'C1'::'Motor'; without the
                // connector part the result is 'Motor'.
                if (this.CombinedExtendedConnectorNamespace(this.MalNode) && connectorNode != null)
                {
                    return string.Format("'{0}'::'{1}'", connectorNode.Name, ecuNode.Name);
                }

                return string.Format("'{0}'", ecuNode.Name);
            }
        }

        /// <summary>
        /// gibt die Byteorder für den Datalog Export zurück.
        /// </summary>
        /// <param name="byteOrder">Byteorder</param>
        /// <returns>Datalog Byteorder</returns>
        public override string GetDatalogByteOrderName(ByteOrder byteOrder)
        {
            // Only the two plain orders have datalog names; any other value returns an empty
            // string without a status.
            switch (byteOrder)
            {
                case ByteOrder.IncreasingValues:
                    return "intel";
                case ByteOrder.DecreasingValues:
                    return "motorola";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// prüft, ob der Export auf dieses Signal angewandt werden kann.
        /// </summary>
        /// <returns>wurde geprüft.</returns>
        public override bool CanExport()
        {
            // Conditions short-circuit from left to right. The grandparent's Extension is cast to
            // Ecu only after the grandparent's Active test, and the signal's own
            // CheckConfiguration runs last, only when everything before it holds.
            return this.MalNode.Active && (this.MalNode is IMalSignalKwpOnCan)
                   && this.MalNode.ParentMalNode.Active
                   && this.MalNode.ParentMalNode.ParentMalNode.Active
                   && ((Ecu)this.MalNode.ParentMalNode.ParentMalNode.Extension).CheckConfiguration() == ConfigurationState.Ok
                   && this.CheckConfiguration() == ConfigurationState.Ok;
        }

        /// <summary>
        /// muss überschrieben werden für Node Typ spezifischen Export.
        /// </summary>
        /// <param name="iw">Datalog Schreibklasse.</param>
        /// <param name="malNode">mal node.</param>
        /// <returns>leerer String.</returns>
        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            if (!this.CanExport())
            {
                return string.Empty;
            }

            // The cast succeeds because CanExport has just tested the node's type.
            var malChannel = (IMalSignalKwpOnCan)this.MalNode;

            iw.WriteOpenTag("obd");

            this.MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingObd);

            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            // The type is always "custom", so every KWP signal writes the full layout below.
            iw.WriteParameter("type", "custom", DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", malChannel.PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);
            // The station is the grandparent's name, one level higher than in ObdSignal.
            iw.WriteParameter("station", this.MalNode.ParentMalNode.ParentMalNode.Name, DatalogParameterType.String);
            iw.WriteParameter("updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);

            // The sid is always the constant 0x23, written in hex.
            iw.WriteParameter("sid", 0x23, DatalogParameterType.IntegerHex);
            // The address is shifted into the upper bits and the byte count is added. Example:
            // Address 0x1234 with BitCount 16 gives 0x123400 + 2 = 0x123402.
            iw.WriteParameter("pid", (malChannel.Address << 8) + (malChannel.BitCount / 8), DatalogParameterType.IntegerHex);

            iw.WriteParameter("signed", malChannel.DataType, DatalogParameterType.DataType);
            // Integer division truncates to whole bytes; StartBit 12 gives byteoffset 1.
            iw.WriteParameter("byteoffset", malChannel.StartBit / 8, DatalogParameterType.Integer);
            iw.WriteParameter("bytelength", malChannel.BitCount / 8, DatalogParameterType.Integer);
            // Unlike ObdSignal, the byte order comes from the node's own ByteOrder.
            iw.WriteParameter("byteorder", this.GetDatalogByteOrderName(malChannel.ByteOrder), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("datatype", this.GetDataType(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            this.DoExportTimeout(iw, malNode);
            this.DoExportTriggerConfig(iw);
            Signal.DoExportPersistence(malNode, iw);
            if (this.ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);
            this.DoExportValidRanges(iw);
            this.DoExportSignalCheckSettings(iw);

            Signal.DoExportCompuMethod(this.MalNode, iw);
            // The element is closed and an empty string is returned, as in every export path.
            iw.WriteCloseTag("obd");

            return string.Empty;
        }
    }
}
