/*
 * Exports a UDS signal as a datalog "uds" element, with a namespace built from the Ecu ancestor,
 * the optional Connector ancestor and the signal's address. ByteOffset and ByteLength convert the
 * node's bit position into bytes, allowing for byte order. CheckConfiguration adds a read-service
 * check on top of the base checks, and CanExport requires that result together with active
 * ancestors and a parent whose extension is EcuProtocolUds. DoExport writes a DDDI signal as
 * "grouped" when the parent ECU supplies a local id, and otherwise as "individual" with its own
 * trigger and update rate.
 */
namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.Shared.Types;

    /// <summary>
    /// Stellt einen UDS Signal Kanal da
    /// </summary>
    public class UdsChannel : TriggerConfigForSignal, ISignalCheckConfiguration, ITriggerConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UdsChannel"/> class.
        /// </summary>
        public UdsChannel()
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
                // An empty namespace is returned when the option is off or no Ecu ancestor exists.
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
                // The signal's address is always the last segment. Example: connector "C1", ECU
                // "Motor" and address 5 give 'C1'::'Motor'::'5'.
                if (this.CombinedExtendedConnectorNamespace(this.MalNode) && connectorNode != null)
                {
                    return string.Format("'{0}'::'{1}'::'{2}'", connectorNode.Name, ecuNode.Name, ((IMalSignalUds)this.MalNode).Address);
                }
                else
                {
                    return string.Format("'{0}'::'{1}'", ecuNode.Name, ((IMalSignalUds)this.MalNode).Address);
                }
            }
        }

        /// <summary>
        /// gibt die Byteorder für den Datalog Export zurück.
        /// </summary>
        /// <param name="byteOrder">Byteorder</param>
        /// <returns>Datalog Byteorder</returns>
        public override string GetDatalogByteOrderName(ByteOrder byteOrder)
        {
            // DecreasingValuesContiguous is also written as "motorola".
            switch (byteOrder)
            {
                case ByteOrder.IncreasingValues:
                    return "intel";
                case ByteOrder.DecreasingValues:
                case ByteOrder.DecreasingValuesContiguous:
                    return "motorola";
                default:
                    // Unsupported orders add an exclamation status to the node each time they are
                    // exported and write an empty byte order.
                    this.MalNode.AddStatusExclamation(Configuration.Properties.Resources.ByteOrderNotSupported);
                    return string.Empty;
            }
        }

        /// <inheritdoc />
        public override void InitializeSignalAfterImport()
        {
            // After an import the data type is recalculated; the base behaviour is not called
            // here.
            this.CalculateDataType();
        }

        /// <summary>
        /// Liefert das Byteoffset des Signals in der Message zurück.
        /// </summary>
        public int ByteOffset
        {
            get
            {
                // For Intel order the offset is simply the byte that contains StartBit.
                if (((IMalSignal)this.MalNode).ByteOrder == ByteOrder.IncreasingValues)
                {
                    return ((IMalSignal)this.MalNode).StartBit / 8;
                }

                // For Motorola order StartBit points into the last byte, so the length minus one
                // is subtracted. Example: StartBit 31 and BitCount 16 give 31 / 8 = 3, then 3 - (2
                // - 1) = 2.
                return (((IMalSignal)this.MalNode).StartBit / 8) - (this.ByteLength - 1);
            }
        }

        /// <summary>
        /// Liefert die Länge des Signals in der Message in Byte zurück.
        /// </summary>
        public int ByteLength
        {
            // This rounds the bit count up to whole bytes: 8 bits give 1, 9 give 2, and 0 gives 0
            // because -1 >> 3 stays -1.
            get { return ((((IMalSignal)this.MalNode).BitCount - 1) >> 3) + 1; }
        }

        /// <summary>
        /// Gibt an, ob das Signal ein DDDI Signal ist.
        /// </summary>
        public bool IsDddiSignal
        {
            // The signal counts as DDDI only when its read service is
            // DynamicallyDefineDataIdentifier.
            get { return ((IMalSignalUds)this.MalNode).ReadService == ServiceJobType.DynamicallyDefineDataIdentifier; }
        }

        /// <inheritdoc />
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1119:StatementMustNotUseUnnecessaryParenthesis", Justification = "Reviewed. Suppression is OK here.")]
        public ConfigurationState CheckReadService()
        {
            // Only DDDI and ReadByDataIdentifier are accepted as read services.
            bool state = this.IsDddiSignal || (((IMalSignalUds)this.MalNode).ReadService == ServiceJobType.ReadByDataIdentifier);

            // The warning is set when the service is not accepted and managed again when it is.
            // The message shows the service as a byte value.
            return this.ManageWarningStatus(LoggerObject.UniqueStatusId.WarningUdsReadServiceXNotSupported, string.Format(Configuration.Properties.Resources.WarningUdsReadServiceXNotSupported, (byte)((IMalSignalUds)this.MalNode).ReadService), !state);
        }

        /// <inheritdoc />
        public override ConfigurationState CheckConfiguration()
        {
            // The non-short-circuit | always runs both checks, so the read-service warning is kept
            // up to date even when the base check already fails, and the results are combined
            // bitwise.
            return ConfigurationState.Ok | base.CheckConfiguration() | this.CheckReadService();
        }

        /// <summary>
        /// prüft, ob der Export auf dieses Signal angewandt werden kann.
        /// </summary>
        /// <returns>wurde geprüft.</returns>
        public override bool CanExport()
        {
            // Besides activity and configuration, the parent's extension must be EcuProtocolUds,
            // because DoExport casts it to call TryGetLocalId.
            return this.MalNode.Active
                   && (this.MalNode is IMalSignalUds)
                   && this.MalNode.ParentMalNode.Active
                   && (this.MalNode.ParentMalNode.Extension is EcuProtocolUds)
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

            var udsChannel = (IMalSignalUds)this.MalNode;
            // This cast relies on the EcuProtocolUds test in CanExport.
            var udsEcu = (EcuProtocolUds)this.MalNode.ParentMalNode.Extension;

            this.MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingUds);

            iw.WriteOpenTag("uds");
            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
            iw.WriteParameter("unit", udsChannel.PhysicalUnit, DatalogParameterType.String);
            iw.WriteParameter("source", this.Source, DatalogParameterType.String);
            iw.WriteParameter("datatype", this.GetDataType(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("special", this.GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            iw.WriteParameter("station", this.MalNode.ParentMalNode.ParentMalNode.Name, DatalogParameterType.String);

            // ReadByDataIdentifier always exports individually. DDDI does so only as a fallback,
            // and any other service is already rejected by CheckConfiguration.
            bool exportIndividually = udsChannel.ReadService == ServiceJobType.ReadByDataIdentifier;
            if (udsChannel.ReadService == ServiceJobType.DynamicallyDefineDataIdentifier)
            {
                // A DDDI signal is grouped only when the ECU returns a local id, which is written
                // as dddi_identifier next to the address.
                if (udsEcu.TryGetLocalId(this.MalNode, out uint localId))
                {
                    iw.WriteParameter("request_mode", "grouped", DatalogParameterType.StringWithoutInvComma);
                    iw.WriteParameter("identifier", udsChannel.Address, DatalogParameterType.CanId);
                    iw.WriteParameter("dddi_identifier", localId, DatalogParameterType.Uint);
                }
                else
                {
                    // Without a local id, the signal gets an information status and is exported as
                    // an individual request instead.
                    this.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationUdsSignalNotExportedAsDddi);
                    exportIndividually = true;
                }
            }

            // Only individual requests write trigger settings and updaterate; grouped signals
            // write neither.
            if (exportIndividually)
            {
                iw.WriteParameter("request_mode", "individual", DatalogParameterType.StringWithoutInvComma);
                iw.WriteParameter("identifier", udsChannel.Address, DatalogParameterType.CanId);
                this.DoExportTriggerConfig(iw);
                iw.WriteParameter("updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);
            }

            iw.WriteParameter("signed", udsChannel.DataType, DatalogParameterType.DataType);
            // ByteOffset and ByteLength take the byte order into account, unlike the plain
            // StartBit / 8 used for OBD and KWP signals.
            iw.WriteParameter("byteoffset", this.ByteOffset, DatalogParameterType.Integer);
            iw.WriteParameter("bytelength", this.ByteLength, DatalogParameterType.Integer);
            iw.WriteParameter("byteorder", this.GetDatalogByteOrderName(udsChannel.ByteOrder), DatalogParameterType.StringWithoutInvComma);
            // The timeout is written for both request modes.
            this.DoExportTimeout(iw, malNode);

            Signal.DoExportPersistence(malNode, iw);
            if (this.ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            this.DoExportValidRanges(iw);
            this.DoExportSignalCheckSettings(iw);

            // The compu method is written last, just before the element is closed; the method
            // always returns an empty string.
            Signal.DoExportCompuMethod(this.MalNode, iw);
            iw.WriteCloseTag("uds");

            return string.Empty;
        }
    }
}
