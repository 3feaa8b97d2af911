using System;
using System.Diagnostics.CodeAnalysis;
using CALVETIX.Shared.Base;
using CALVETIX.Shared.Types;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Definition of a signal of a bus database - decomposed (version 20.0)
    /// </summary>
    public class SignalCanManual : SignalCanDbBase, IMalCanDbExportExtensionFd
    {
        /// <summary>
        /// Flag: in "ParameterChangeInProgress" does already some adaption take place
        /// </summary>
        protected bool ParameterChangeInProgress = false;

        /// <summary>
        /// After the creation of this extension, we set the channel type as signed integer (according to the specified default data type) and we set he default value of the byte order as Intel.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            ((IMalSignal)MalNode).DataType = DataType.Int16;
            // Start bit 0 with 16 bits matches the Int16 default. It also lies within the 9..16
            // range GetBitCountForDataType gives for Int16.
            MalNode.SetParameter("byteOrder", ByteOrder.Intel);
            MalNode.SetParameter("startBit", 0);
            MalNode.SetParameter("bitCount", 16);
            base.InitAfterUserCreate();
        }


        /// <summary>
        /// MessageName - from ParentMalNode
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string MessageName
        {
            get
            {
                if (MalNode.ParentMalNode is IMalMessageCanDb msgDb)
                    return msgDb.Name;

                return string.Empty;
            }
        }

        /// <summary>
        /// Dlc - from ParentMalNode
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ushort MessageDlc
        {
            get
            {
                if (MalNode.ParentMalNode is IMalMessageCanDb msgDb)
                    return msgDb.Length;

                return 0;
            }
        }

        /// <summary>
        /// CanId - from ParentMalNode
        /// </summary>
        [ExcludeFromCodeCoverage]
        public uint CanId
        {
            get
            {
                if (MalNode.ParentMalNode is IMalMessageCanDb msgDb)
                    return msgDb.CanID;

                return 0;
            }
        }

        /// <summary>
        /// StartBit definition
        /// </summary>
        [ExcludeFromCodeCoverage]
        public int StartBit
        {
            get
            {
                if (MalNode is IMalSignal malSignal)
                    return malSignal.StartBit;

                return 0;
            }
        }

        /// <summary>
        /// BitCount definition
        /// </summary>
        [ExcludeFromCodeCoverage]
        public int BitCount
        {
            get
            {
                if (MalNode is IMalSignal malSignal)
                    return malSignal.BitCount;

                return 0;
            }
        }

        /// <summary>
        /// ByteOrder definition
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ByteOrder ByteOrder
        {
            get
            {
                if (MalNode is IMalSignal malSignal)
                    return malSignal.ByteOrder;

                return ByteOrder.Undefined;
            }
        }

        /// <summary>
        /// MultiplexerType definition
        /// </summary>
        [ExcludeFromCodeCoverage]
        public MultiplexerType MultiplexerType
        {
            get { return MultiplexerType.None; }
        }

        /// <summary>
        /// MultiplexValue definition
        /// </summary>
        [ExcludeFromCodeCoverage]
        public ulong? MultiplexValue
        {
            get { return null; }
        }

        /// <summary>
        /// IsFd definition
        /// </summary>
        [ExcludeFromCodeCoverage]
        public bool IsFd
        {
            get
            {
                // FD is reported only under a ConnectorCanFd ancestor that has UseFd set. Any
                // other placement counts as classic CAN.
                if (MalNode.GetAncestorOfType("ConnectorCanFd") is IMalConnectorCanFd connector)
                    return connector.UseFd;

                return false;
            }
        }


        /// <summary>
        /// The source where the signal data are retrieved from
        /// </summary>
        protected override string Source
        {
            get
            {
                object src = MalNode.GetParameter("source");

                if (src != null)
                    return src.ToString();

                return base.Source;
            }
        }


        /// <summary>
        /// Read access to start bit.
        /// </summary>
        public object startBit
        {
            get { return ((IMalSignal)MalNode).StartBit; }
            set
            {
                // Input that does not parse as an integer is ignored and the old start bit stays.
                if (!int.TryParse(value.ToString(), out var nValue))
                    return;

                ((IMalSignal)MalNode).StartBit = nValue;
            }
        }

        /// <summary>
        /// Read access to bit count.
        /// </summary>
        public object bitCount
        {
            get { return ((IMalSignal)MalNode).BitCount; }
            set
            {
                if (!int.TryParse(value.ToString(), out var nValue))
                    return;

                ((IMalSignal)MalNode).BitCount = nValue;
            }
        }

        /// <summary>
        /// Read access to byte order.
        /// </summary>
        public object byteOrder
        {
            get { return (int)((IMalSignal)MalNode).ByteOrder; }
            set
            {
                // Enum.TryParse accepts a member name or a numeric string. The getter returns the
                // numeric form.
                if (!Enum.TryParse(value.ToString(), out ByteOrder nValue))
                    return;

                ((IMalSignal)MalNode).ByteOrder = nValue;
            }
        }

        /// <summary>
        /// Max start bit
        /// </summary>
        public uint MaxStartBit
        {
            get
            {
                // DlcMax counts bytes. DlcMax 64 gives 511 and DlcMax 8 gives 63.
                if (MalNode.ParentExtension is MessageCanDb extension)
                    return (uint)extension.DlcMax * 8 - 1;

                return 63;//DLC max is 8 therefore max start bit is 0x3F
            }
        }

        /// <summary>
        /// Max bit count
        /// </summary>
        public uint MaxBitCount
        {
            get
            {
                // Capped at 64 bits, the widest integer type. DlcMax 4 gives 32 and DlcMax 8 or
                // more gives 64.
                if (MalNode.ParentExtension is MessageCanDb extension)
                    return Math.Min(64, (uint)extension.DlcMax * 8);

                return 64;
            }
        }

        /// <summary>
        /// Max message DLC
        /// </summary>
        public ushort MaxMessageDlc
        {
            get
            {
                if (MalNode.ParentExtension is MessageCanDb extension)
                    return extension.DlcMax;

                return 8;
            }
        }

        /// <summary>
        /// Min message DLC
        /// </summary>
        public ushort MinMessageDlc
        {
            get
            {
                // endBit is the highest bit the signal touches. Motorola_LSB takes the start bit
                // itself. Any other byte order leaves 0, giving a DLC of 1.
                var endBit = 0;
                switch (((IMalSignal)MalNode).ByteOrder)
                {
                    case ByteOrder.Intel:
                    case ByteOrder.Motorola_MSB:
                        // For example, Intel with start 20 and 12 bits gives end bit 31, so the
                        // minimum DLC is 31 / 8 + 1 = 4.
                        endBit = (int)startBit + (int)bitCount - 1; // calculate the end bit
                        break;

                    case ByteOrder.Motorola_LSB:
                        endBit = (int)startBit; // calculate the end bit
                        break;
                }
                return Math.Min(Convert.ToUInt16(endBit / 8 + 1), MaxMessageDlc); // calculate the DLCmin
            }
        }


        /// <summary>
        /// Gets the maximum value that a signal with the defined bit count can hold in unsigned term
        /// </summary>
        /// <param name="bitCount">The bit count</param>
        /// <returns>Converted value</returns>
        public static ulong GetMaxRangeForBitCount(int bitCount)
        {
            // C# masks a ulong shift count to 6 bits, so 1UL << 64 would give 1 and not 0. That is
            // why 64 bits gets its own branch. Example: 12 bits gives 4095.
            if (bitCount < 64)
                return (1UL << bitCount) - 1;
            else
                return ulong.MaxValue;
        }

        /// <summary>
        /// Gets the minimum value that a signal with the defined bit count can hold in signed term
        /// </summary>
        /// <param name="bitCount">The bit count</param>
        /// <returns>Converted value</returns>
        public static long[] GetMinMaxRangeForBitCount(int bitCount)
        {
            // A width of 0 or 1 bit, or more than 64, yields {0, 1}.
            if (bitCount <= 1 || bitCount > 64)
                return new long[] { 0, 1 };

            // 8 bits gives {-128, 127}. 64 bits gives {long.MinValue, long.MaxValue} without
            // overflow.
            var maxRange = GetMaxRangeForBitCount(bitCount - 1);
            var minLong = (long)maxRange * -1 - 1;
            var maxLong = (long)maxRange;

            return new long[] { minLong, maxLong };
        }

        /// <summary>
        /// Gets the corresponding data type for the bit count
        /// </summary>
        /// <param name="signed">The signed flag</param>
        /// <param name="newBitCount">The new bit count</param>
        /// <returns>The data type</returns>
        public static DataType GetDataTypeForBitCount(bool signed, int newBitCount)
        {
            // Inverse of GetBitCountForDataType for integer types. For example, signed with 20
            // bits gives Int32.
            if (newBitCount <= 8)
            {
                return signed ? DataType.Int8 : DataType.UInt8;
            }
            else if (newBitCount <= 16)
            {
                return signed ? DataType.Int16 : DataType.UInt16;
            }
            else if (newBitCount <= 32)
            {
                return signed ? DataType.Int32 : DataType.UInt32;
            }
            else
            {
                return signed ? DataType.Int64 : DataType.UInt64;
            }
        }

        /// <summary>
        /// Gets the corresponding data type for the bit count
        /// </summary>
        /// <param name="dataType">The datatype</param>
        /// <returns>The min / max bit count</returns>
        public static int[] GetBitCountForDataType(DataType dataType)
        {
            int min;
            int max;

            switch (dataType)
            {
                case DataType.Int8:
                case DataType.UInt8:
                    min = 1; max = 8;
                    break;
                case DataType.Int16:
                case DataType.UInt16:
                    min = 9; max = 16;
                    break;
                case DataType.Int32:
                case DataType.UInt32:
                    min = 17; max = 32;
                    break;
                case DataType.Int64:
                case DataType.UInt64:
                    min = 33; max = 64;
                    break;
                case DataType.Float:
                    min = 32; max = 32;
                    break;
                case DataType.Double:
                    min = 64; max = 64;
                    break;
                default: // For Boolean / String / Undefined
                    min = 16; max = 16;
                    break;
            }
            return new int[] { min, max };
        }

        private void AdaptDataType(int newBitCount)
        {
            var oldExportDataType = ((IMalSignal)MalNode).DataType;
            // Signedness is kept and only the width changes.
            DataType newExportDataType = GetDataTypeForBitCount(oldExportDataType.IsNumberSigned(), newBitCount);
            if (!oldExportDataType.Equals(newExportDataType))
            {
                ((IMalSignal)MalNode).DataType = newExportDataType;
                MalNode.AddStatusInformation(Resources.NotificationDataTypeAdapted);
            }
        }

        private void AdaptBinPhysMinMax(int newBitCount)
        {
            var signal = MalNode as IMalSignal;
            if(signal == null)
            {
                return;
            }

            var binPhysMax = GetMaxRangeForBitCount(newBitCount);
            var binPhysMinMax = GetMinMaxRangeForBitCount(newBitCount);

            // For unsigned types, physical equals binary, so scaling is identity. 12 bits unsigned
            // gives 0..4095; signed gives -2048..2047.
            if (!signal.DataType.IsNumberSigned())
            {
                signal.BinaryMin = 0;
                signal.BinaryMax = binPhysMax;
                signal.PhysicalMin = 0;
                signal.PhysicalMax = binPhysMax;
            }
            else
            {
                signal.BinaryMin = binPhysMinMax[0];
                signal.BinaryMax = binPhysMinMax[1];
                signal.PhysicalMin = binPhysMinMax[0];
                signal.PhysicalMax = binPhysMinMax[1];
            }
        }

        private void AdaptBitCount(DataType newDataType)
        {
            var bitCountMinMax = GetBitCountForDataType(newDataType);
            var oldBitCount = (byte)((IMalSignal)MalNode).BitCount;
            // A bit count outside the new type's range snaps to that type's maximum. For example,
            // 12 bits switched to Int8 becomes 8, and Float always becomes 32.
            if (bitCountMinMax[0] > oldBitCount || bitCountMinMax[1] < oldBitCount)
            {
                ((IMalSignal)MalNode).BitCount = bitCountMinMax[1];
                MalNode.AddStatusInformation(Resources.NotificationBitCountAdapted);
            }
        }

        /// <summary>
        /// Recomputes the start bit when the byte order changes. Motorola_MSB to Motorola_LSB goes
        /// through Intel. An unchanged order leaves the start bit as it is.
        /// </summary>
        private void AdaptStartBit(ByteOrder oldByteOrder, ByteOrder newByteOrder)
        {
            var newStartBit = ((IMalSignal)MalNode).StartBit;
            var bitCountOfSignal = ((IMalSignal)MalNode).BitCount;

            switch (oldByteOrder)
            {
                case ByteOrder.Intel:
                    if (newByteOrder == ByteOrder.Motorola_MSB)
                        newStartBit = CanMessageHelper.IntelToMotorolaStartbit(newStartBit, bitCountOfSignal);
                    else if (newByteOrder == ByteOrder.Motorola_LSB)
                        newStartBit = CanMessageHelper.IntelToMotorolaForwardwardLsbStartbit(newStartBit, bitCountOfSignal);
                    break;
                case ByteOrder.Motorola_MSB:
                    if (newByteOrder == ByteOrder.Intel)
                        newStartBit = CanMessageHelper.MotorolaToIntelStartbit(newStartBit, bitCountOfSignal);
                    else if (newByteOrder == ByteOrder.Motorola_LSB)
                    {
                        newStartBit = CanMessageHelper.MotorolaToIntelStartbit(newStartBit, bitCountOfSignal);
                        newStartBit = CanMessageHelper.IntelToMotorolaForwardwardLsbStartbit(newStartBit, bitCountOfSignal);
                    }
                    break;
                case ByteOrder.Motorola_LSB:
                    if (newByteOrder == ByteOrder.Intel)
                        newStartBit = CanMessageHelper.MotorolaForwardwardLsbToIntelStartbit(newStartBit, bitCountOfSignal);
                    else if (newByteOrder == ByteOrder.Motorola_MSB)
                        newStartBit = CanMessageHelper.MotorolaForwardLsbToMotorolaBackwardMsbStartbit(newStartBit, bitCountOfSignal);
                    break;
            }

            // Written only when the conversion changed the value. The result is then clamped to
            // 0..MaxStartBit.
            if (newStartBit != ((IMalSignal)MalNode).StartBit)
                ((IMalSignal)MalNode).StartBit = Math.Max(0, Math.Min(newStartBit, (int)MaxStartBit));
        }

        private void AdaptMessageDlc()
        {
            if (MalNode.ParentMalNode is IMalMessageCanDb msgDb)
            {
                ushort minDlc = MinMessageDlc;
                // The DLC only grows here, never shrinks, and never past MaxMessageDlc.
                if (msgDb.Length < minDlc)
                {
                    msgDb.Length = Math.Min(minDlc, MaxMessageDlc);
                    msgDb.AddStatusInformation(Resources.NotificationDlcAdapted);
                }
            }

        }

        private static string ValidateParameterRange(object value, uint minValue, uint maxValue)
        {
            string errorMessage = string.Format(Resources.ErrorValueOutOfRange, minValue, maxValue);
            try
            {
                // A negative or non-numeric value makes the conversion throw. It is reported with
                // the same out-of-range message.
                var intValue = Convert.ToUInt32(value);
                if (intValue < minValue || intValue > maxValue)
                    return errorMessage;
                else
                    return string.Empty;
            }
            catch
            {
                return errorMessage;
            }
        }

        /// <summary>
        /// This parameter will be called to validate a signal start bit
        /// </summary>
        /// <param name="newValue">The new value</param>
        /// <returns>Error message</returns>
        public string ValidationParameterStartBit(object newValue)
        {
            // While an adaptation is running, this check is skipped, so the start bit set by
            // AdaptStartBit is not rejected.
            if (ParameterChangeInProgress)
                return string.Empty;

            return ValidateParameterRange(newValue, 0, MaxStartBit);
        }

        /// <summary>
        /// This parameter will be called to validate a signal bit count
        /// </summary>
        /// <param name="newValue">The new value</param>
        /// <returns>Error message</returns>
        public string ValidationParameterBitCount(object newValue)
        {
            return ValidateParameterRange(newValue, 1, MaxBitCount);
        }

        private ByteOrder _oldByteOrder;
        /// <summary>
        /// This parameter will be called to validate a signal byte order
        /// </summary>
        /// <param name="newValue">The new value</param>
        /// <returns>Error message</returns>
        public string ValidationParameterByteOrder(object newValue)
        {
            // Validation runs before the new value is applied. NotificationParameterByteOrder
            // converts from the order captured here, so it relies on this method having run first.
            _oldByteOrder = ((IMalSignal)MalNode).ByteOrder;

            switch ((ByteOrder)newValue)
            {
                case ByteOrder.Intel:
                case ByteOrder.Motorola_MSB:
                case ByteOrder.Motorola_LSB:
                    return string.Empty;
                default:
                    return Resources.ByteOrderNotSupported;
            }
        }

        /// <summary>
        /// This parameter will be called to notfiy a signal start bit change
        /// </summary>
        /// <param name="newValue">The new value</param>
        public void NotificationParameterStartBit(object newValue)
        {
            // Only the DLC depends on the start bit. Data type and ranges depend on the bit count
            // alone.
            AdaptMessageDlc();
        }

        /// <summary>
        /// This parameter will be called to notfiy a signal bit count change
        /// </summary>
        /// <param name="newValue">The new value</param>
        public void NotificationParameterBitCount(object newValue)
        {
            if (ParameterChangeInProgress)
                return;

            // Guards against re-entry. The adaptations below change DataType and ranges, and
            // NotificationFormatDefinitionDataType returns early while the flag is set. The
            // finally block clears it even on an exception.
            ParameterChangeInProgress = true;
            try
            {
                var newBitCount = Convert.ToInt32(newValue);

                AdaptDataType(newBitCount);
                AdaptBinPhysMinMax(newBitCount);
                AdaptMessageDlc();
            }
            finally
            {
                ParameterChangeInProgress = false;
            }
        }

        /// <summary>
        /// This parameter will be called to notfiy a signal byte order change
        /// </summary>
        /// <param name="newValue">The new value</param>
        public void NotificationParameterByteOrder(object newValue)
        {
            // Set without the early return, so byte-order changes are always adapted. The flag
            // also mutes start-bit validation for the converted value.
            ParameterChangeInProgress = true;
            try
            {
                AdaptStartBit(_oldByteOrder, (ByteOrder)newValue);
            }
            finally
            {
                ParameterChangeInProgress = false;
            }
        }

        /// <summary>
        /// This method will be called to notify a signal data type change
        /// </summary>
        /// <param name="newValue">The new value</param>
        public void NotificationFormatDefinitionDataType(object newValue)
        {
            if (ParameterChangeInProgress)
                return;

            ParameterChangeInProgress = true;
            try
            {
                // The bit count is adapted first, because the ranges and the DLC are computed from
                // the resulting bit count.
                AdaptBitCount((DataType)newValue);
                AdaptBinPhysMinMax((int)bitCount);
                AdaptMessageDlc();
            }
            finally
            {
                ParameterChangeInProgress = false;
            }
        }

        /// <summary>
        /// Exported order of the CAN signal / dynamic datalog
        /// </summary>
        public uint ExportOrder
        {
            // Defaults to 1 when unset.
            get { return (uint)MalNode.ReadParameterValue("exportOrder", 1U); }
            set { MalNode.WriteParameterValue("exportOrder", value); }
        }

        /// <summary>
        /// This method will be called to decide if the signal can be exported or not.
        /// Evaluation information (e.g. true or flase) informs the GUI to export or not export.
        /// other extensions can disat the need of export interface writer tags, i.e. the
        /// XML Datalog 
        /// </summary>
        public override bool CanExport()
        {
            // Check if signal and parent message is signal and message extension
            if (MalNode is IMalSignal)
                if (MalNode.ParentMalNode is IMalMessageCanDb)
                    return base.CanExport();

            return false;
        }


        /// <summary>
        /// This method will be called to export the XML datalog data in the XML export manager
        /// </summary>
        /// <param name="iw">XML export writer tool, given to write the export data.</param>
        /// <param name="malNode">The MAL node instance belonging to this signal. Some information can be retrieved from that node, which might not be stored in the XML datalog extension.</param>
        /// <returns>If export can be proccessed in the current "database states" within the XML datalog extension, an empty string will be returned. Otherwise a error string will be returned.</returns>
        public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            if (!CanExport())
                return String.Empty;

            MalNode.SetCurrentOperation(Resources.CurrentOperationExportingCan);

            // Without a connector ancestor, a signal node or a CanDb parent, nothing is written
            // and an empty string is returned, as on success.
            IMalNode canConnector = this.GetAncestorWithExtensionType(typeof(Connector));
            IMalSignal thisSignal = MalNode as IMalSignal;
            IMalMessageCanDb msgDb = MalNode.ParentMalNode as IMalMessageCanDb;
            if (thisSignal == null || msgDb == null || canConnector == null)
                return String.Empty;

            // Begin signal element
            iw.WriteOpenTag("can");
            // Name, comment, special task, timeout, persistence and signal number come from
            // malNode, which is the alias node when SignalAlias.DoExport calls this. Layout, unit,
            // data type and scaling come from this signal's own node.
            iw.WriteParameter("name", malNode.Name);
            iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("desc", malNode.Comment);
            iw.WriteParameter("unit", thisSignal.PhysicalUnit);
            iw.WriteParameter("datatype", ((Signal.DatatypeTypes)(byte)MalNode.GetParameter("datatype")).ToString(), DatalogParameterType.StringWithoutInvComma);
            iw.WriteParameter("special", GetSpecialTaskAsString(malNode));
            iw.WriteParameter("source", Source);

            // Reference via Alias
            if (GetSystem().ReferenceViaAlias)
                iw.WriteParameter("canchalias", canConnector.Name);
            else
                iw.WriteParameter("canch", ((Connector)canConnector.Extension).ChannelNumber, DatalogParameterType.Ushort);
            // The top bit of CanID (0x80000000) marks an extended identifier. For example,
            // 0x80000123 exports canidext 1.
            iw.WriteParameter("canidext", (msgDb.CanID & 2147483648) == 2147483648 ? 1 : 0, DatalogParameterType.Integer);

            iw.WriteParameter("canid", msgDb.CanID, DatalogParameterType.CanIdDec);
            iw.WriteParameter("canbitoffset", thisSignal.StartBit, DatalogParameterType.Integer);
            iw.WriteParameter("canbitlength", thisSignal.BitCount, DatalogParameterType.Integer);
            iw.WriteParameter("cansigned", thisSignal.DataType, DatalogParameterType.DataType);
            iw.WriteParameter("canformat", GetDatalogByteOrderName(thisSignal.ByteOrder), DatalogParameterType.StringWithoutInvComma);

            DoExportTimeout(iw, malNode);

            Signal.DoExportPersistence(malNode, iw);

            iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);
            // An expected update rate is written only for cyclic messages.
            if (thisSignal.Cyclic)
                iw.WriteParameter("expected_updaterate", MalNode.SampleRate, DatalogParameterType.Double);

            if (ShouldDecimalPlacesBeWritten())
                iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);

            DoExportValidRanges(iw);
            DoExportSignalCheckSettings(iw);

            Signal.DoExportCompuMethod(MalNode, iw);

            iw.WriteCloseTag("can");

            return String.Empty;
        }
    }
}
