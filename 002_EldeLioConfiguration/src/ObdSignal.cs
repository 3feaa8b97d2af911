/*
 * Exports one OBD signal node as a datalog "obd" element and keeps the node's StartBit, BitCount,
 * PidSize and channel data type consistent with each other. The four change handlers read the
 * current parameters and write back adjusted ones through the property setters, and each setter
 * adds a status information to the node. While BitCountChanged or PidSizeChanged assign the
 * channel data type themselves, the _dataTypeChanging flag is set so DataTypeChanged returns at
 * once. At export, Type maps the node type name to a datalog type; listed names write a short
 * element, and anything else becomes "custom" with the full sid, pid and byte layout.
 */
namespace EldeLio
{
    using System.Diagnostics.CodeAnalysis;
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.Shared.Types;

    /// <summary>
    /// OBD signal
    /// </summary>
    public class ObdSignal : TriggerConfigForSignal, ITriggerConfiguration, ISignalCheckConfiguration
    {
        /// <summary>
        /// Da dieser Kanal beim Export rückwirkend auf den Takekanal seinen Datentyp ändert,
        /// dient dieses Flag als Merker, wenn der Takekanal beim Export seinen Datentyp ändert.
        /// </summary>
        private bool _dataTypeChanging;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObdSignal"/> class.
        /// </summary>
        public ObdSignal()
            : base("triggerMode", "start", "stop", "posttime", TriggerSelectionOptions.Selectable)
        {
        }

        /// <summary>
        /// Gets the namespace prefix
        /// </summary>
        public override string NamespacePath
        {
            get
            {
                // The namespace is empty unless the option is on and the node has both a parent
                // and a grandparent. The parent null test must come first, because the third
                // condition dereferences the parent.
                if (!this.Option_UseNamespace || this.MalNode.ParentMalNode == null || this.MalNode.ParentMalNode.ParentMalNode == null)
                {
                    return string.Empty;
                }

                // The path uses only the parent's name; the grandparent is only required to exist.
                string realPath = this.MalNode.ParentMalNode.Name;

                var connectorNode = this.GetAncestorWithExtensionType(typeof(Connector));
                // The connector prefix is added only when the combined-namespace option holds and
                // a Connector ancestor exists; for example connector "C1" and parent "Obd" give
                // 'C1'::'Obd', otherwise just 'Obd'.
                if (this.CombinedExtendedConnectorNamespace(this.MalNode) && connectorNode != null)
                {
                    return string.Format("'{0}'::'{1}'", connectorNode.Name, realPath);
                }
                else
                {
                    return string.Format("'{0}'", realPath);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Startbit einer Message dass man den Pid variabel machen will
        /// </summary>
        public int StartBit
        {
            // The value is read with a default of 0, so an unset StartBit counts as bit 0 in every
            // handler below.
            get { return (int)this.MalNode.ReadParameterValue("StartBit", 0); }

            set
            {
                // Every assignment writes the parameter and then adds a status information,
                // including assignments made by the change handlers. Because of this, handlers
                // compare values before they write.
                this.MalNode.WriteParameterValue("StartBit", value);
                this.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationObdStartBitHasBeenAdapted);
            }
        }

        /// <summary>
        /// Gets or sets Anzahl Bits dass vom Start Bit will man den Pid machen will
        /// </summary>
        public int BitCount
        {
            get { return (int)this.MalNode.ReadParameterValue("BitCount", 0); }

            set
            {
                this.MalNode.WriteParameterValue("BitCount", value);
                this.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationObdBitCountHasBeenAdapted);
            }
        }

        /// <summary>
        /// Gets or sets die Größe des Pids in Bytes
        /// </summary>
        public int PidSize
        {
            // The key is spelled "pidSize", unlike "StartBit" and "BitCount"; reads and writes
            // must use this exact spelling.
            get { return (int)this.MalNode.ReadParameterValue("pidSize", 0); }

            set
            {
                this.MalNode.WriteParameterValue("pidSize", value);
                this.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationObdPidSizeWasAdapted);
            }
        }

        /// <summary>
        /// Gets den Datalog Type eines benannten Kanals
        /// </summary>
        public string Type
        {
            get
            {
                // The switch is on the node's type name. A name with a "-01" (or "-02", "-03")
                // suffix is its own node type sharing a PID number and yields a second quantity,
                // e.g. "ObdPid20-01" is st_fuel_trim_b1s1 while "ObdPid20" is
                // oxygen_sens_voltage_b1s1.
                switch (this.MalNode.TypeName)
                {
                    /*ObdSid01Pid01*/
                    case "ObdPid03": return "fuel_system_status";
                    case "ObdPid04": return "engine_load";
                    case "ObdPid05": return "coolant_temp";
                    case "ObdPid06": return "st_fuel_trim_b1";
                    case "ObdPid07": return "lt_fuel_trim_b1";
                    case "ObdPid08": return "st_fuel_trim_b2";
                    case "ObdPid09": return "lt_fuel_trim_b2";
                    case "ObdPid10": return "fuel_pressure";
                    case "ObdPid11": return "intake_manifold_pressure";
                    case "ObdPid12": return "engine_rpm";
                    case "ObdPid13": return "vehicle_speed";
                    case "ObdPid14": return "timing_advance";
                    case "ObdPid15": return "intake_air_temp";
                    case "ObdPid16": return "maf_airflow_rate";
                    case "ObdPid17": return "throttle_pos";
                    case "ObdPid19": return "oxygen_sensors";
                    /*ObdSid01Pid20*/
                    case "ObdPid20-01": return "st_fuel_trim_b1s1";
                    case "ObdPid20": return "oxygen_sens_voltage_b1s1";
                    /*ObdSid01Pid21*/
                    case "ObdPid21-01": return "st_fuel_trim_b1s2";
                    case "ObdPid21": return "oxygen_sens_voltage_b1s2";
                    /*ObdSid01Pid22*/
                    case "ObdPid22-01": return "st_fuel_trim_b1s3";
                    case "ObdPid22": return "oxygen_sens_voltage_b1s3";
                    /*ObdSid01Pid23*/
                    case "ObdPid23-01": return "st_fuel_trim_b1s4";
                    case "ObdPid23": return "oxygen_sens_voltage_b1s4";
                    /*ObdSid01Pid24*/
                    case "ObdPid24-01": return "st_fuel_trim_b2s1";
                    case "ObdPid24": return "oxygen_sens_voltage_b2s1";
                    /*ObdSid01Pid25*/
                    case "ObdPid25-01": return "st_fuel_trim_b2s2";
                    case "ObdPid25": return "oxygen_sens_voltage_b2s2";
                    /*ObdSid01Pid26*/
                    case "ObdPid26-01": return "st_fuel_trim_b2s3";
                    case "ObdPid26": return "oxygen_sens_voltage_b2s3";
                    /*ObdSid01Pid27*/
                    case "ObdPid27-01": return "st_fuel_trim_b2s4";
                    case "ObdPid27": return "oxygen_sens_voltage_b2s4";
                    case "ObdPid28": return "obd_standards";
                    case "ObdPid30-01": return "aux_input_status";
                    case "ObdPid31": return "runtime_since_engine_start";
                    case "ObdPid33": return "distance_with_mil_on";
                    case "ObdPid34": return "fuel_rail_pressure_rel";
                    case "ObdPid35": return "fuel_rail_pressure_abs";
                    /*ObdSid01Pid36*/
                    case "ObdPid36-01": return "lambda_voltage_s1";
                    case "ObdPid36": return "lambda_equiv_ratio_s1_u";
                    /*ObdSid01Pid37*/
                    case "ObdPid37-01": return "lambda_voltage_s2";
                    case "ObdPid37": return "lambda_equiv_ratio_s2_u";
                    /*ObdSid01Pid38*/
                    case "ObdPid38-01": return "lambda_voltage_s3";
                    case "ObdPid38": return "lambda_equiv_ratio_s3_u";
                    /*ObdSid01Pid39*/
                    case "ObdPid39-01": return "lambda_voltage_s4";
                    case "ObdPid39": return "lambda_equiv_ratio_s4_u";
                    /*ObdSid01Pid40*/
                    case "ObdPid40-01": return "lambda_voltage_s5";
                    case "ObdPid40": return "lambda_equiv_ratio_s5_u";
                    /*ObdSid01Pid41*/
                    case "ObdPid41-01": return "lambda_voltage_s6";
                    case "ObdPid41": return "lambda_equiv_ratio_s6_u";
                    /*ObdSid01Pid42*/
                    case "ObdPid42-01": return "lambda_voltage_s7";
                    case "ObdPid42": return "lambda_equiv_ratio_s7_u";
                    /*ObdSid01Pid43*/
                    case "ObdPid43-01": return "lambda_voltage_s8";
                    case "ObdPid43": return "lambda_equiv_ratio_s8_u";
                    case "ObdPid44": return "lambda_voltage_s8";
                    case "ObdPid45": return "egr_error";
                    case "ObdPid46": return "comm_evap_purge";
                    case "ObdPid47": return "fuel_level_input";
                    case "ObdPid48": return "warmups_since_clear";
                    case "ObdPid49": return "distance_since_clear";
                    case "ObdPid50": return "evap_system_vapor_pressure";
                    case "ObdPid51": return "barometric_pressure";
                    /*ObdSid01Pid52*/
                    case "ObdPid52-01": return "lambda_current_s1";
                    case "ObdPid52": return "lambda_equiv_ratio_s1_i";
                    /*ObdSid01Pid53*/
                    case "ObdPid53-01": return "lambda_current_s2";
                    case "ObdPid53": return "lambda_equiv_ratio_s2_i";
                    /*ObdSid01Pid54*/
                    case "ObdPid54-01": return "lambda_current_s3";
                    case "ObdPid54": return "lambda_equiv_ratio_s3_i";
                    /*ObdSid01Pid55*/
                    case "ObdPid55-01": return "lambda_current_s4";
                    case "ObdPid55": return "lambda_equiv_ratio_s4_i";
                    /*ObdSid01Pid56*/
                    case "ObdPid56-01": return "lambda_current_s5";
                    case "ObdPid56": return "lambda_equiv_ratio_s5_i";
                    /*ObdSid01Pid57*/
                    case "ObdPid57-01": return "lambda_current_s6";
                    case "ObdPid57": return "lambda_equiv_ratio_s6_i";
                    /*ObdSid01Pid58*/
                    case "ObdPid58-01": return "lambda_current_s7";
                    case "ObdPid58": return "lambda_equiv_ratio_s7_i";
                    /*ObdSid01Pid59*/
                    case "ObdPid59-01": return "lambda_current_s8";
                    case "ObdPid59": return "lambda_equiv_ratio_s8_i";
                    case "ObdPid60": return "cat_temp_b1s1";
                    case "ObdPid61": return "cat_temp_b2s1";
                    case "ObdPid62": return "cat_temp_b1s2";
                    case "ObdPid63": return "cat_temp_b2s2";
                    case "ObdPid66": return "ctrl_module_voltage";
                    case "ObdPid67": return "abs_load";
                    case "ObdPid68": return "comm_equiv_ratio";
                    case "ObdPid69": return "rel_throttle_pos";
                    case "ObdPid70": return "ambient_air_temp";
                    case "ObdPid71": return "abs_throttle_pos_b";
                    case "ObdPid72": return "abs_throttle_pos_c";
                    case "ObdPid73": return "accel_pedal_pos_d";
                    case "ObdPid74": return "accel_pedal_pos_e";
                    case "ObdPid75": return "accel_pedal_pos_f";
                    case "ObdPid76": return "comm_throttle_actuator";
                    case "ObdPid77": return "time_run_with_mil";
                    case "ObdPid78": return "time_since_tc_clear";
                    /*ObdSid01Pid79*/
                    case "ObdPid79-01": return "oxygen_sens_voltage_max";
                    case "ObdPid79-02": return "oxygen_sens_current_max";
                    case "ObdPid79-03": return "intake_manifold_pressure_max";
                    case "ObdPid79": return "equiv_ratio_max";
                    case "ObdPid80": return "maf_airflow_rate_max";
                    case "ObdPid81": return "fuel_type";
                    case "ObdPid82": return "ethanol_fuel_percentage";
                    case "ObdPid83": return "abs_evap_system_vapor_pressure";
                    // Service 09 names are matched by their full "ObdSid09PidNN" form, separate
                    // from the service 01 "ObdPidNN" names.
                    case "ObdSid09Pid01": return "vin_length";
                    case "ObdSid09Pid02": return "vin";
                    // Any name not listed, including "ObdPidUserDefined", falls here.
                    // IsNamedSignal and the export branch depend on the exact string "custom".
                    default:
                        return "custom";
                }
            }
        }

        /// <summary>
        /// Gets an einem benannten Kanal
        /// </summary>
        public bool IsNamedSignal
        {
            // True for every listed type name. DoExport then writes only source, station,
            // updaterate and byteorder instead of the full custom layout.
            get { return this.Type != "custom"; }
        }

        /// <inheritdoc />
        public override void InitAfterUserCreate()
        {
            // Only user-defined PID nodes get ModifyName with local search mode, and this runs
            // before the base initialisation.
            if (this.MalNode.TypeName == "ObdPidUserDefined")
            {
                this.ModifyName(LoggerObject.NodeSearchMode.Local);
            }

            base.InitAfterUserCreate();
        }

        /// <summary>
        /// Handler für den Datentyp eines Kanals wenn er geändert wird.
        /// </summary>
        /// <param name="newValue">der neue Datentyp/Wert</param>
        public void DataTypeChanged(object newValue)
        {
            // Returns at once while this class is itself assigning the channel data type. The flag
            // is set around those assignments in BitCountChanged and PidSizeChanged, so BitCount
            // and PidSize are not recomputed from a type they just chose.
            if (this._dataTypeChanging)
            {
                return;
            }

            DataType newDataType = (DataType)newValue;
            // String types have no fixed bit width here, so the bit layout is left as it is.
            if (newDataType == DataType.String || newDataType == DataType.UnicodeString)
            {
                return;
            }

            // The size is multiplied by 8 to get the width of the new type in bits.
            var dataTypeSize = newDataType.GetDataSize() * 8;

            var localStartBit = this.StartBit;
            var localBitCount = this.BitCount;
            var localPidSize = this.PidSize;

            // freeBits is the number of bits from StartBit to the end of the type. For a 16-bit
            // type with StartBit 3, freeBits is 13.
            var freeBits = dataTypeSize - localStartBit;

            // BitCount is written only when it differs, since each write adds a status
            // information.
            if (freeBits != localBitCount)
            {
                this.BitCount = freeBits;
            }

            // StartBit + freeBits always equals the type width, so this tests whether the type
            // fits the PID. Example: StartBit 3, freeBits 13 give 16 bits; with PidSize 1 (8 bits)
            // the PID grows to (16 + 7) / 8 = 2 bytes, where the +7 rounds up to whole bytes.
            if (localStartBit + freeBits <= localPidSize * 8)
            {
                return;
            }

            // vergrößern des PIDs auf die nötige Größe
            this.PidSize = (localStartBit + freeBits + 7) / 8; // 7 für aufrunden auf ganzzahl
        }

        /// <summary>
        /// Handler wenn das Startbit geändert wird
        /// </summary>
        /// <param name="newStartBit">Neues von IPEmotion geändertes Startbit</param>
        public void StartBitChanged(int newStartBit)
        {
            // modulo 8 für immer korrektes Byte
            newStartBit %= 8;

            // The type width in bits is taken from the channel's current data type. The fit test
            // below uses the start bit reduced modulo 8 (e.g. 11 becomes 3), while the PID-size
            // tests read the stored StartBit property.
            var dataTypeSize = ((IMalChannel)this.MalNode).DataType.GetDataSize() * 8;
            var localBitCount = this.BitCount;
            var localPidSize = this.PidSize;

            // Signal breiter als PID und über das PID Ende reinreichend?
            if (newStartBit + localBitCount <= dataTypeSize)
            {
                // The signal still fits its data type, so at most the PID grows. Example: StartBit
                // 6, BitCount 8, PidSize 1 give 14 > 8 bits, so PidSize becomes (14 + 7) / 8 = 2.
                if (this.StartBit + localBitCount <= localPidSize * 8)
                {
                    return;
                }

                // vergrößern des PIDs auf die nötige Größe
                this.PidSize = (this.StartBit + localBitCount + 7) / 8; // 7 für runden auf ganzzahl
                // This return keeps the BitCount shrink below from running when the signal already
                // fits the type.
                return;
            }

            // Verkleinern des BitCounts und falls nötig PID erhöhen
            localBitCount = dataTypeSize - newStartBit;
            // BitCount is cut to what remains of the type. Example: a 16-bit type, start bit 12
            // reduced to 4 and BitCount 16 give 20 > 16, so BitCount becomes 12.
            this.BitCount = localBitCount;

            // The shrunk signal may still overrun the PID, so the same grow-to-whole-bytes rule
            // applies as above.
            if (this.StartBit + localBitCount <= localPidSize * 8)
            {
                return;
            }

            // vergrößern des PIDs auf die nötige Größe
            this.PidSize = (this.StartBit + localBitCount + 7) / 8; // 7 für runden auf ganzzahl
        }

        /// <summary>
        /// Handler wenn die Anzahl der Bits geändert wird
        /// </summary>
        /// <param name="newBitCount">Neue Anzahl von IPEmotion geänderte Anzahl von Bits</param>
        public void BitCountChanged(int newBitCount)
        {
            // The old type is captured first, so it can be compared with the type chosen for the
            // new bit count.
            var oldDataType = ((IMalChannel)this.MalNode).DataType;

            // Example: StartBit 4, new BitCount 16 and PidSize 2 need 20 bits, which is more than
            // 16, so PidSize becomes (20 + 7) / 8 = 3.
            var newpidbits = this.StartBit + newBitCount;

            var localPidSize = this.PidSize;

            // Länger als adressierbare Bereich?
            if (newpidbits > localPidSize * 8)
            {
                // vergrößern des PIDs auf die nötige Größe
                this.PidSize = (this.StartBit + newBitCount + 7) / 8; // 7 für runden auf ganzzahl
            }

            DataType newDataType;

            // Only 8, 16, 24 and 32 bits map to numeric types; 24 shares FloatingPoint32 with 32.
            // Any other count, e.g. 12, yields DataType.String, which DataTypeChanged also
            // ignores.
            switch (newBitCount)
            {
                case 8: newDataType = DataType.UnsignedInt8; break;
                case 16: newDataType = DataType.UnsignedInt16; break;
                case 24:
                case 32: newDataType = DataType.FloatingPoint32; break;
                default: newDataType = DataType.String; break;
            }

            // An unchanged type returns without writing anything and without a status message.
            if (oldDataType == newDataType)
            {
                return;
            }

            // The flag stays set only for the assignment, so a DataTypeChanged call made during it
            // returns without touching the bit layout.
            this._dataTypeChanging = true;
            ((IMalChannel)this.MalNode).DataType = newDataType;
            this._dataTypeChanging = false;

            // The status information is added only when the type actually changed.
            this.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationObdDataTypeHasBeenAdapted);
        }

        /// <summary>
        /// Handler wenn die Message Länge geändert wird
        /// </summary>
        /// <param name="newPidSize">Neue Message Länge von IPEmotion geänderte Länge</param>
        [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1101:PrefixLocalCallsWithThis", Justification = "Reviewed. Suppression is OK here.")]
        public void PidSizeChanged(int newPidSize)
        {
            // The new PID size is converted to bits, e.g. 2 bytes give 16.
            int pidbits = newPidSize * 8;

            var localBitCount = this.BitCount;
            var localStartBit = this.StartBit;

            // If the current signal still fits the new size, nothing changes.
            if (localStartBit + localBitCount <= pidbits)
            {
                return;
            }

            // zerkleinern des Startbits auf Normalwert
            localStartBit = 0;
            // The first remedy is moving the signal to bit 0. Example: PidSize 1, StartBit 4 and
            // BitCount 8 need 12 bits; after the reset they need 8, which fits.
            this.StartBit = localStartBit;
            // If the signal is still too long at bit 0, e.g. BitCount 16 in a 1-byte PID, it falls
            // back to one unsigned byte.
            if (localStartBit + localBitCount <= pidbits)
            {
                return;
            }

            // zerkleinern und evtl zurücksetzen von BitCount und DataType
            // falls es jetzt nicht mehr der DataType ist nach der Größenänderung des PIDs
            this._dataTypeChanging = true;
            ((IMalChannel)this.MalNode).DataType = DataType.UnsignedInt8;
            // The flag is still set here and while BitCount is written below, so DataTypeChanged
            // stays idle during the reset.
            this.MalNode.AddStatusInformation(Configuration.Properties.Resources.InformationObdDataTypeHasBeenAdapted);
            // BitCount is set through the setter, not through BitCountChanged, so the PID size is
            // not recomputed here.
            this.BitCount = 8;
            // The flag is cleared only after both the type and BitCount have been reset.
            this._dataTypeChanging = false;
        }

        /// <summary>
        /// gibt die Byteorder für den Datalog Export zurück.
        /// </summary>
        /// <param name="byteOrder">Byteorder</param>
        /// <returns>Datalog Byteorder</returns>
        public override string GetDatalogByteOrderName(ByteOrder byteOrder)
        {
            // Intel order maps to "intel" and Motorola order to "motorola"; any other value,
            // including DecreasingValuesContiguous, yields an empty string without a status.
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
            // An inactive parent blocks the export even when the signal itself passes the base
            // checks.
            if (!this.MalNode.ParentMalNode.Active)
            {
                return false;
            }

            // This check is what makes the IMalSignal cast in DoExport succeed.
            if (!(this.MalNode is IMalSignal))
            {
                return false;
            }

            // The remaining conditions are left to the base implementation.
            return base.CanExport();
        }

        /// <summary>
        /// muss überschrieben werden für Node Typ spezifischen Export.
        /// </summary>
        /// <param name="iw">Datalog Schreibklasse.</param>
        /// <param name="malNode">mal node.</param>
        /// <returns>leerer String.</returns>
        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            // A signal that cannot be exported writes nothing at all, not even the opening tag.
            if (!this.CanExport())
            {
                return string.Empty;
            }

            // The cast succeeds because CanExport has just confirmed the node is an IMalSignal.
            var obdSignal = (IMalSignal)this.MalNode;

            // Parameters are written in a fixed order between this tag and the closing tag at the
            // end; there is no early return in between.
            iw.WriteOpenTag("obd");

            this.MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingObd);

            iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
            // NamespacePath may be empty when namespaces are off or the node has no grandparent.
            iw.WriteParameter("namespace", this.NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("type", this.Type, DatalogParameterType.StringWithoutInvComma);

            // Named types write only the routing parameters, while custom PIDs also write desc,
            // unit, sid, pid and the byte layout.
            if (this.IsNamedSignal)
            {
                iw.WriteParameter("source", this.Source, DatalogParameterType.String);
                iw.WriteParameter("station", this.MalNode.ParentMalNode.Name, DatalogParameterType.String);
                iw.WriteParameter("updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);
                // The byte order is always passed as DecreasingValues, so named signals are always
                // written as "motorola" whatever order the node holds.
                iw.WriteParameter("byteorder", this.GetDatalogByteOrderName(ByteOrder.DecreasingValues), DatalogParameterType.StringWithoutInvComma); // Regel nicht nachvollziehbar warum die ByteOrder für Stardart PIDs anders aufgeschrieben wird, vlaue aber in MAL nur die Standard CALVETIX ByteOrder hat.
            }
            else
            {
                iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
                iw.WriteParameter("unit", obdSignal.PhysicalUnit, DatalogParameterType.String);
                iw.WriteParameter("source", this.Source, DatalogParameterType.String);
                iw.WriteParameter("station", this.MalNode.ParentMalNode.Name, DatalogParameterType.String);
                iw.WriteParameter("updaterate", this.MalNode.SampleRate, DatalogParameterType.Double);
                
                // Both sid and pid receive the node object itself, typed as Ushort, rather than a
                // numeric value computed here.
                iw.WriteParameter("sid", this.MalNode, DatalogParameterType.Ushort);
                iw.WriteParameter("pid", this.MalNode, DatalogParameterType.Ushort);

                iw.WriteParameter("signed", obdSignal.DataType, DatalogParameterType.DataType);
                // Integer division drops partial bytes. StartBit 3 gives byteoffset 0, and
                // BitCount 13 gives bytelength 1.
                iw.WriteParameter("byteoffset", this.StartBit / 8, DatalogParameterType.Integer);
                iw.WriteParameter("bytelength", this.BitCount / 8, DatalogParameterType.Integer);
                // Custom PIDs also always write "motorola" through the fixed DecreasingValues
                // argument.
                iw.WriteParameter("byteorder", this.GetDatalogByteOrderName(ByteOrder.DecreasingValues), DatalogParameterType.StringWithoutInvComma); // Regel nicht nachvollziehbar warum diese ByteOrder" für PID Signale und nicht auch für Standard PID IDs verwendet wird.
                iw.WriteParameter("datatype", this.GetDataType(), DatalogParameterType.StringWithoutInvComma);
            }

            // From here on, both branches share the same tail: special task, timeout, trigger,
            // persistence, optional decimal places, signal number, ranges, checks and compu
            // method.
            iw.WriteParameter("special", this.GetSpecialTaskAsString(malNode), DatalogParameterType.String);
            this.DoExportTimeout(iw, malNode);
            this.DoExportTriggerConfig(iw);
            Signal.DoExportPersistence(malNode, iw);
            // decimal_places is written only when the shared helper says so; otherwise the element
            // has no such parameter.
            if (this.ShouldDecimalPlacesBeWritten())
            {
                iw.WriteParameter("decimal_places", this.GetDecimalPlaces(), DatalogParameterType.Integer);
            }

            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);

            this.DoExportValidRanges(iw);
            this.DoExportSignalCheckSettings(iw);

            Signal.DoExportCompuMethod(this.MalNode, iw);
            // The element is closed here. The output goes only through the writer, and the method
            // always returns an empty string.
            iw.WriteCloseTag("obd");

            return string.Empty;
        }
    }
}
