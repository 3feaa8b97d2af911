/*
 * Wraps a channel node of the configuration model as a signal and keeps its limit, naming and
 * export data consistent. Change handlers for the valid-range and invalid-value parameters keep
 * the use flags chained and convert each invalid value between raw bit pattern and physical value
 * through the channel's scaling. Check methods merge their ConfigurationState results with bitwise
 * OR and pass status flags to the node, while export methods write Datalog elements through a
 * DatalogConfigurationWriter, putting manual CAN signals first. Static rename helpers rewrite
 * name-based references held in parameters anywhere in the system, and a reference-changed handler
 * attached to the node forwards renames to monitoring channels and formulas.
 */
namespace EldeLio
{
    using CALVETIX.IPEmotion.Acquisition.MalApi;
    using CALVETIX.Visual.Controls;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Properties = EldeLio.Configuration.Properties;

    /// <summary>
    /// Class to handle signal nodes.
    /// Supported datalog elements: signal
    /// </summary>
    public class Signal : ExtendedFormulaOwner, IFormulaOperand
    {
        /// <summary>
        /// Each use flag reads a boolean parameter on the node and defaults to false when it is
        /// absent; vr flags switch on valid ranges 1 to 3 and ir flags switch on invalid raw values
        /// 1 to 3.
        /// </summary>
        public bool UseVr1 => (bool)MalNode.ReadParameterValue("vr1Use", false);
        public bool UseVr2 => (bool)MalNode.ReadParameterValue("vr2Use", false);
        public bool UseVr3 => (bool)MalNode.ReadParameterValue("vr3Use", false);
        public bool UseIr1 => (bool)MalNode.ReadParameterValue("ir1Use", false);
        public bool UseIr2 => (bool)MalNode.ReadParameterValue("ir2Use", false);
        public bool UseIr3 => (bool)MalNode.ReadParameterValue("ir3Use", false);

        /// <summary>
        /// True only when the channel has a boolean or numeric data type and the node is one of the
        /// listed bus or diagnostic signal kinds, or its extension is an OBD or manual CAN signal;
        /// strings, byte arrays and every other node kind give false. The ir use handlers, the
        /// range checks and the range export all depend on it.
        /// </summary>
        public virtual bool enableLimitTab
        {
            get
            {
                // The cast to IMalChannel throws when the node is not a channel, so this property
                // assumes a channel node.
                switch (((IMalChannel)MalNode).DataType)
                {
                    case CALVETIX.Shared.Types.DataType.Boolean:
                    case CALVETIX.Shared.Types.DataType.UInt8:
                    case CALVETIX.Shared.Types.DataType.Int8:
                    case CALVETIX.Shared.Types.DataType.UInt16:
                    case CALVETIX.Shared.Types.DataType.Int16:
                    case CALVETIX.Shared.Types.DataType.Int32:
                    case CALVETIX.Shared.Types.DataType.Int64:
                    case CALVETIX.Shared.Types.DataType.UInt32:
                    case CALVETIX.Shared.Types.DataType.UInt64:
                    case CALVETIX.Shared.Types.DataType.Single:
                    case CALVETIX.Shared.Types.DataType.Double:
                        // The first eight tests check interfaces of the node itself, while the
                        // last two check the extension object attached to it.
                        if (this.MalNode is IMalSignalCanDb)
                            return true;
                        else if (this.MalNode is IMalSignalKwpOnCan)
                            return true;
                        else if (this.MalNode is IMalSignalFlexRay)
                            return true;
                        else if (this.MalNode is IMalSignalXcp)
                            return true;
                        else if (this.MalNode is IMalSignalCcp)
                            return true;
                        else if (this.MalNode is IMalSignalUds)
                            return true;
                        else if (this.MalNode is IMalSignalSomeIp)
                            return true;
                        else if (this.MalNode is IMalSignalPdu)
                            return true;
                        else if (this.MalNode.Extension is ObdSignal)
                            return true;
                        else if (this.MalNode.Extension is SignalCanManual)
                            return true;
                        // A numeric type on a node kind not listed above falls through to false.
                        break;
                }
                return false;
            }
        }

        /// <summary>
        /// The getter returns the stored lower bound of valid range 1, or the channel's display
        /// minimum when none is stored, formatted with the current culture; the setter stores NaN
        /// for text that is not a number, so "abc" becomes NaN rather than an error.
        /// </summary>
        public string vr1PhysMinValue
        {
            get => (this.MalNode.HasParameterValue("vr1PhysMin") ? (double)this.MalNode.GetParameter("vr1PhysMin") : ((IMalChannel)MalNode).DisplayMin).ToString(CultureInfo.CurrentCulture);
            set
            {
                // double.TryParse without a culture argument uses the current culture, matching
                // the getter's formatting, so "1,5" shown in a comma-decimal culture parses back
                // to 1.5.
                if (!double.TryParse(value, out double doubleValue))
                    doubleValue = double.NaN;
                this.MalNode.SetParameter("vr1PhysMin", doubleValue);
            }
        }

        /// <summary>
        /// Same pattern as the lower bound, for the upper bound of valid range 1, falling back to
        /// the display maximum.
        /// </summary>
        public string vr1PhysMaxValue
        {
            get => (this.MalNode.HasParameterValue("vr1PhysMax") ? (double)this.MalNode.GetParameter("vr1PhysMax") : ((IMalChannel)MalNode).DisplayMax).ToString(CultureInfo.CurrentCulture);
            set
            {
                if (!double.TryParse(value, out double doubleValue))
                    doubleValue = double.NaN;
                this.MalNode.SetParameter("vr1PhysMax", doubleValue);
            }
        }

        /// <summary>
        /// Turns a raw value held as a double into the unsigned 64-bit bit pattern stored for
        /// invalid values, clamped to the range of the channel's data type. Signed types become the
        /// two's-complement pattern of their own width, so Int16 -1 yields 65535, not
        /// ulong.MaxValue. Data types outside the switch, such as strings, leave ulong.MaxValue.
        /// </summary>
        private ulong GetRawFromDouble(double value)
        {
            ulong result = ulong.MaxValue;
            switch (((IMalChannel)MalNode).DataType)
            {
                case CALVETIX.Shared.Types.DataType.Boolean:
                    // Anything above 0.5 counts as true: 0.7 gives 1 and 0.5 gives 0.
                    result = value > 0.5 ? (uint)1 : (uint)0;
                    break;
                case CALVETIX.Shared.Types.DataType.UInt8:
                    // Out-of-range values are clamped before Convert because Convert.ToByte throws
                    // OverflowException; inside the range Convert rounds to the nearest integer
                    // with ties to even, so 2.5 gives 2 and 300 gives 255.
                    result = value > byte.MaxValue ? byte.MaxValue : value < 0 ? (byte)0 : Convert.ToByte(value);
                    break;
                case CALVETIX.Shared.Types.DataType.Int8:
                    // The clamped sbyte is cast to byte, reinterpreting its bits: -1 becomes 255
                    // and -128 becomes 128.
                    result = (byte)(value > sbyte.MaxValue ? sbyte.MaxValue : value < sbyte.MinValue ? sbyte.MinValue : Convert.ToSByte(value));
                    break;
                case CALVETIX.Shared.Types.DataType.UInt16:
                    result = value > ushort.MaxValue ? ushort.MaxValue : value < 0 ? (ushort)0 : Convert.ToUInt16(value);
                    break;
                case CALVETIX.Shared.Types.DataType.Int16:
                    {
                        short doubleValueShort = value > short.MaxValue ? short.MaxValue : value < short.MinValue ? short.MinValue : Convert.ToInt16(value);
                        // GetBytes followed by ToUInt16 reinterprets the two bytes as unsigned
                        // without changing bits, so -2 becomes 65534.
                        result = BitConverter.ToUInt16(BitConverter.GetBytes(doubleValueShort), 0);
                        break;
                    }
                case CALVETIX.Shared.Types.DataType.UInt64:
                    // ulong.MaxValue is compared as a double here; negative values become 0.
                    result = value > ulong.MaxValue ? ulong.MaxValue : value < 0 ? 0ul : Convert.ToUInt64(value);
                    break;
                case CALVETIX.Shared.Types.DataType.UInt32:
                    result = value > uint.MaxValue ? uint.MaxValue : value < 0 ? 0u : Convert.ToUInt32(value);
                    break;
                case CALVETIX.Shared.Types.DataType.Int32:
                    { var doubleValueInt = value > int.MaxValue ? int.MaxValue : value < int.MinValue ? int.MinValue : Convert.ToInt32(value);
                        // Int32 -1 becomes 4294967295 by bit reinterpretation and is zero-extended
                        // into the 64-bit result.
                        result = BitConverter.ToUInt32(BitConverter.GetBytes(doubleValueInt), 0);
                        break; }
                case CALVETIX.Shared.Types.DataType.Int64:
                    { long doubleValueLong = value > long.MaxValue ? long.MaxValue : value < long.MinValue ? long.MinValue : Convert.ToInt64(value);
                        result = BitConverter.ToUInt64(BitConverter.GetBytes(doubleValueLong), 0);
                        break; }
                case CALVETIX.Shared.Types.DataType.Single:
                    { var doubleValueFloat = value > float.MaxValue ? float.MaxValue : Convert.ToSingle(value);
                        result = BitConverter.ToUInt32(BitConverter.GetBytes(doubleValueFloat), 0);
                        break; }
                case CALVETIX.Shared.Types.DataType.Double:
                    // Doubles are stored as their IEEE 754 bit pattern, so 1.0 gives
                    // 0x3FF0000000000000.
                    result = BitConverter.ToUInt64(BitConverter.GetBytes(value), 0);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Inverse of GetRawFromDouble: reads a stored bit pattern back as a number of the
        /// channel's data type. Signed and floating types reinterpret the low bytes of the pattern,
        /// so raw 65535 on an Int16 channel yields -1 and raw 0x3F800000 on a Single channel yields
        /// 1.0. Data types outside the switch give double.MaxValue.
        /// </summary>
        private double GetDoubleFromRaw(ulong value)
        {
            double doubleValue = double.MaxValue;
            switch (((IMalChannel)MalNode).DataType)
            {
                case CALVETIX.Shared.Types.DataType.Boolean:
                    // Only the lowest bit counts: raw 3 gives 1 and raw 2 gives 0.
                    doubleValue = value % 2;
                    break;
                case CALVETIX.Shared.Types.DataType.UInt8:
                case CALVETIX.Shared.Types.DataType.UInt16:
                case CALVETIX.Shared.Types.DataType.UInt32:
                case CALVETIX.Shared.Types.DataType.UInt64:
                    doubleValue = value;
                    break;
                case CALVETIX.Shared.Types.DataType.Double:
                    // BitConverter uses the machine byte order for both GetBytes and the To*
                    // calls, so the low-order bytes are read back the same way GetRawFromDouble
                    // laid them out.
                    doubleValue = BitConverter.ToDouble(BitConverter.GetBytes(value), 0);
                    break;
                case CALVETIX.Shared.Types.DataType.Single:
                    doubleValue = BitConverter.ToSingle(BitConverter.GetBytes(value), 0);
                    break;
                case CALVETIX.Shared.Types.DataType.Int8:
                    // Only the first byte of the pattern is used, so raw 0x1FF reads as -1 for
                    // Int8.
                    doubleValue = (sbyte)BitConverter.GetBytes(value)[0];
                    break;
                case CALVETIX.Shared.Types.DataType.Int16:
                    doubleValue = BitConverter.ToInt16(BitConverter.GetBytes(value), 0);
                    break;
                case CALVETIX.Shared.Types.DataType.Int32:
                    doubleValue = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
                    break;
                case CALVETIX.Shared.Types.DataType.Int64:
                    doubleValue = BitConverter.ToInt64(BitConverter.GetBytes(value), 0);
                    break;
            }
            return doubleValue;
        }

        /// <summary>
        /// Converts the physical value entered for invalid value n (1 to 3) into the raw pattern
        /// stored in parameter irNRaw. The physical value goes through the inverse of the channel's
        /// scaling, then GetRawFromDouble applies the data-type clamping and bit layout.
        /// Non-channel nodes and n outside 1..3 return without writing anything.
        /// </summary>
        private void AdaptRawValue(int n, double physValue)
        {
            var channel = MalNode as IMalChannel;
            if (channel == null)
                return;
            if (n < 1 || n > 3)
                return;

            ulong rawValue;
            CALVETIX.Shared.Types.TransformationMode tm = channel.TransformationMode;
            switch (tm)
            {
                case CALVETIX.Shared.Types.TransformationMode.FactorOffset:
                    {
                        // Factor/offset mode builds a transient transformation from the channel's
                        // scaling factor, offset and sensor unit and asks it for the raw value;
                        // the leading 0 and empty string are passed the same way in every branch.
                        double doubleValue = new EldeLio.Configuration.HelperClasses.TransformationFactorOffsetFloat64(0, string.Empty, channel.ScalingFactor, channel.ScalingOffset, channel.SensorUnit).GetRawValue(physValue);
                        rawValue = GetRawFromDouble(doubleValue);
                        break;
                    }
                case CALVETIX.Shared.Types.TransformationMode.Linearize:
                    {
                        // Linearize mode copies the channel's interpolation table point by point
                        // into x and y arrays for the transformation, together with the scaling
                        // factor and offset; an empty table gives empty arrays.
                        var y = new List<Tuple<double, double>>();
                        for (int j = 0; j < channel.InterpolationTableSize; j++)
                        {
                            double x = 0, yy = 0;
                            channel.GetInterpolationTablePoint(j, ref x, ref yy);
                            y.Add(new Tuple<double, double>(x, yy));
                        }

                        double doubleValue = new EldeLio.Configuration.HelperClasses.TransformationLinearizeFloat64(0, string.Empty, y.Select(o => o.Item1).ToArray(), y.Select(o => o.Item2).ToArray(), channel.ScalingFactor, channel.ScalingOffset, channel.SensorUnit).GetRawValue(physValue);
                        rawValue = GetRawFromDouble(doubleValue);
                        break;
                    }
                default:
                    {
                        // Any other transformation mode is handled as identity scaling with factor
                        // 1 and offset 0, so the physical value goes straight to the data-type
                        // conversion.
                        double doubleValue = new EldeLio.Configuration.HelperClasses.TransformationFactorOffsetFloat64(0, string.Empty, 1, 0, channel.SensorUnit).GetRawValue(physValue);
                        rawValue = GetRawFromDouble(doubleValue);
                        break;
                    }
            }
            // The parameter name is built from n, so n = 2 writes "ir2Raw".
            MalNode.SetParameter("ir" + n + "Raw", rawValue);
        }

        /// <summary>
        /// Each of the three phys handlers routes an edited physical invalid value to AdaptRawValue
        /// with its own index.
        /// </summary>
        public void NotificationIr1Phys(double newValue)
        {
            AdaptRawValue(1, newValue);
        }

        public void NotificationIr2Phys(double newValue)
        {
            AdaptRawValue(2, newValue);
        }

        public void NotificationIr3Phys(double newValue)
        {
            AdaptRawValue(3, newValue);
        }

        /// <summary>
        /// Mirror of AdaptRawValue: decodes the stored raw pattern with GetDoubleFromRaw, applies
        /// the channel's scaling in the forward direction and writes the result to irNPhys.
        /// Non-channel nodes and n outside 1..3 return without writing.
        /// </summary>
        private void AdaptPhysicalValue(int n, ulong newValue)
        {
            var channel = MalNode as IMalChannel;
            if (channel == null)
                return;
            if (n < 1 || n > 3)
                return;

            double physicalValue;
            CALVETIX.Shared.Types.TransformationMode tm = channel.TransformationMode;
            switch (tm)
            {
                case CALVETIX.Shared.Types.TransformationMode.FactorOffset:
                    {
                        double doubleValue = new EldeLio.Configuration.HelperClasses.TransformationFactorOffsetFloat64(0, string.Empty, channel.ScalingFactor, channel.ScalingOffset, channel.SensorUnit).GetPhysicalValue(GetDoubleFromRaw(newValue));
                        physicalValue = doubleValue;
                        break;
                    }
                case CALVETIX.Shared.Types.TransformationMode.Linearize:
                    {
                        var y = new List<Tuple<double, double>>();
                        for (int j = 0; j < channel.InterpolationTableSize; j++)
                        {
                            double x = 0, yy = 0;
                            channel.GetInterpolationTablePoint(j, ref x, ref yy);
                            y.Add(new Tuple<double, double>(x, yy));
                        }

                        double doubleValue = new EldeLio.Configuration.HelperClasses.TransformationLinearizeFloat64(0, string.Empty, y.Select(o => o.Item1).ToArray(), y.Select(o => o.Item2).ToArray(), channel.ScalingFactor, channel.ScalingOffset, channel.SensorUnit).GetPhysicalValue(GetDoubleFromRaw(newValue));
                        physicalValue = doubleValue;
                        break;
                    }
                default:
                    {
                        double doubleValue = new EldeLio.Configuration.HelperClasses.TransformationFactorOffsetFloat64(0, string.Empty, 1, 0, channel.SensorUnit).GetPhysicalValue(GetDoubleFromRaw(newValue));
                        physicalValue = doubleValue;
                        break;
                    }
            }

            // The physical side writes through WriteParameterValue, whereas AdaptRawValue writes
            // the raw side through SetParameter.
            MalNode.WriteParameterValue("ir" + n + "Phys", physicalValue);
        }

        /// <summary>
        /// Each of the three raw handlers routes an edited raw invalid value to AdaptPhysicalValue
        /// with its own index; the ir use handlers also call them to refresh the physical value.
        /// </summary>
        public void NotificationIr1Raw(ulong newValue)
        {
            AdaptPhysicalValue(1, newValue);
        }

        public void NotificationIr2Raw(ulong newValue)
        {
            AdaptPhysicalValue(2, newValue);
        }

        public void NotificationIr3Raw(ulong newValue)
        {
            AdaptPhysicalValue(3, newValue);
        }

        /// <summary>
        /// Switching off valid range 1 clears the use flag of range 2, and the range 2 handler
        /// clears range 3 in the same way; DoExportValidRanges stops at the first unused range, so
        /// a range behind a cleared one is not exported.
        /// </summary>
        public void NotificationVr1Use(bool newValue)
        {
            if (!newValue)
            {
                MalNode.SetParameter("vr2Use", false);
            }
        }

        public void NotificationVr2Use(bool newValue)
        {
            if (!newValue)
            {
                MalNode.SetParameter("vr3Use", false);
            }
        }

        /// <summary>
        /// Enabling invalid value 1 while the limit tab is disabled is reverted: the flag is
        /// written back to false and the rest of the method runs as a switch-off.
        /// </summary>
        public void NotificationIr1Use(bool newValue)
        {
            if (newValue && !enableLimitTab)
            {
                newValue = false;
                MalNode.WriteParameterValue("ir1Use", false);
            }

            // A switched-off invalid value 1 also clears invalid value 2, in line with the export
            // loop that stops at the first unused entry.
            if (!newValue)
            {
                MalNode.SetParameter("ir2Use", false);
            }

            // On enable, the physical value is recomputed from the stored raw value, using 0 when
            // no raw value is stored yet.
            if (newValue)
                NotificationIr1Raw((ulong)MalNode.ReadParameterValue("ir1Raw", 0ul));
        }

        public void NotificationIr2Use(bool newValue)
        {
            if (newValue && !enableLimitTab)
            {
                newValue = false;
                MalNode.WriteParameterValue("ir2Use", false);
            }

            if (!newValue)
            {
                MalNode.SetParameter("ir3Use", false);
            }

            if (newValue)
                NotificationIr2Raw((ulong)MalNode.ReadParameterValue("ir2Raw", 0ul));
        }

        /// <summary>
        /// Same enable guard as for the first two entries, but as the last entry there is no later
        /// flag to clear.
        /// </summary>
        public void NotificationIr3Use(bool newValue)
        {
            if (newValue && !enableLimitTab)
            {
                newValue = false;
                MalNode.WriteParameterValue("ir3Use", false);
            }

            if (newValue)
                NotificationIr3Raw((ulong)MalNode.ReadParameterValue("ir3Raw", 0ul));
        }

        /// <summary>
        /// Warns when valid range n is in use and its lower bound exceeds its upper bound, e.g. min
        /// 10 and max 5; missing bounds fall back to the channel's display minimum and maximum.
        /// Returns Ok without touching any status when the limit tab is disabled or n is outside
        /// 1..3.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "ulong", Justification = "False positive. Parameter is generated by CANdb_Importer.")]
        private ConfigurationState CheckValidRange(int n)
        {
            if (!enableLimitTab)
                return ConfigurationState.Ok;

            if (n < 1 || n > 3)
                return ConfigurationState.Ok;

            var isWarning = false;
            if ((bool)MalNode.ReadParameterValue("vr" + n + "Use", false))
            {
                double physMin = (double)MalNode.ReadParameterValue("vr" + n + "PhysMin", ((IMalChannel)MalNode).DisplayMin);
                double physMax = (double)MalNode.ReadParameterValue("vr" + n + "PhysMax", ((IMalChannel)MalNode).DisplayMax);
                isWarning = physMin > physMax;
            }

            // Each range has its own status id so the three warnings are tracked separately; any n
            // other than 1 or 2 maps to range 3.
            var uniqueStatus = n == 2 ? LoggerObject.UniqueStatusId.WarningValidRange2LowerGreaterThanUpper : n == 1 ? LoggerObject.UniqueStatusId.WarningValidRange1LowerGreaterThanUpper : LoggerObject.UniqueStatusId.WarningValidRange3LowerGreaterThanUpper;
            // The resource text is a format string that receives the range number.
            var message = string.Format(Configuration.Properties.Resources.WarningValidRangeLowerGreaterThanUpper, n);
            // ManageWarningStatus is reached on both outcomes with the flag, so the status for
            // this range receives false once the bounds are in order again.
            return this.ManageWarningStatus(uniqueStatus, message, isWarning);
        }

        /// <summary>
        /// Bitwise OR merges the three states, the same way the other checks merge
        /// ConfigurationState values.
        /// </summary>
        public ConfigurationState CheckLimitValues()
        {
            return CheckValidRange(1) | CheckValidRange(2) | CheckValidRange(3);
        }

        /// <summary>
        /// Exports the signal specific elements of the Datalog configuration
        /// </summary>
        /// <param name="iw">the Datalog configuration writer</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "ulong", Justification = "Parameter is written to Datalog as ulong.")]
        public void DoExportValidRanges(DatalogConfigurationWriter iw)
        {
            // Nothing is written, not even the enclosing element, when the limit tab is disabled
            // or no range and no invalid value is in use. When only invalid values are used, the
            // element holds no validrange entries.
            if ((!enableLimitTab) || (!UseVr1 && !UseVr2 && !UseVr3 && !UseIr1 && !UseIr2 && !UseIr3))
                return;
            iw.WriteOpenTag("validranges");
            // The stored integer is cast to OutOfRangeAction and its member name is written, so 0
            // exports "ignore_value" and 1 exports "set_invalid".
            iw.WriteParameter("out_of_range_action", ((OutOfRangeAction)(int)MalNode.ReadParameterValue("out_of_range_action", 0)).ToString(), DatalogParameterType.StringWithoutInvComma);
            for (int j = 1; j < 4; j++)
            {
                var x = MalNode.ReadParameterValue("vr" + j + "Use", false);
                // A null parameter value counts as unused here; the invalid-value loop below
                // unboxes its flag without such a check.
                var use = x != null && (bool)x;
                if (!use)
                {
                    // The loop ends here rather than skipping ahead: if range 2 is unused, range 3
                    // is not written even when its flag is set.
                    break;
                }
                iw.WriteOpenTag("validrange");
                iw.WriteParameter("phys_min", (double)MalNode.ReadParameterValue("vr" + j + "PhysMin", ((IMalChannel)MalNode).DisplayMin), DatalogParameterType.Double);
                iw.WriteParameter("phys_max", (double)MalNode.ReadParameterValue("vr" + j + "PhysMax", ((IMalChannel)MalNode).DisplayMax), DatalogParameterType.Double);
                iw.WriteCloseTag("validrange");
            }
            for (int j = 1; j < 4; j++)
            {
                if (!(bool)MalNode.ReadParameterValue("ir" + j + "Use", false))
                {
                    break;
                }
                iw.WriteOpenTag("invalidvalue");
                // GetParameter is read without a default, so a used invalid value needs an irNRaw
                // parameter; the raw pattern is written in hexadecimal form.
                iw.WriteParameter("rawvalue", (ulong)MalNode.GetParameter("ir" + j + "Raw"), DatalogParameterType.UlongHex);
                iw.WriteCloseTag("invalidvalue");
            }
            iw.WriteCloseTag("validranges");
        }

        /// <summary>
        /// Every Signal and subclass reports itself as a signal unless it overrides this.
        /// </summary>
        public override bool IsSignal => true;

        /// <summary>
        /// Collects nodes below node whose extension is a Signal, recursing into every child that
        /// has children of its own. The direct signal children come first, then the result of each
        /// child's subtree in child order. A node without children gives an empty list, and a
        /// signal node with children is both listed and searched.
        /// </summary>
        public static List<IMalNode> GetAllSignalsOfNode(IMalNode node)
        {
            var signalList = node.ChildMalNodeList.Where(x => x.Extension is Signal).ToList();

            foreach (var child in node.ChildMalNodeList)
            {
                if (child.ChildMalNodeList.Count > 0)
                {
                    signalList.AddRange(GetAllSignalsOfNode(child));
                }
            }

            return signalList;
        }

        /// <summary>Kind of value a signal carries: numbers, text or bytes.</summary>
        public enum SignalDataTypes
        {
            Numeric,
            String,
            ByteArray
        }

        /// <summary>
        /// Only AsciiString and ByteArray get their own kind; every other data type, including
        /// Boolean, counts as numeric.
        /// </summary>
        protected SignalDataTypes GetDataTypeEnum()
        {
            switch (((IMalChannel)MalNode).DataType)
            {
                case CALVETIX.Shared.Types.DataType.AsciiString:
                    return SignalDataTypes.String;
                case CALVETIX.Shared.Types.DataType.ByteArray:
                    return SignalDataTypes.ByteArray;
                default:
                    return SignalDataTypes.Numeric;
            }
        }

        /// <summary>
        /// A signal without bits of its own carries a constant value (parameter "ConstantValue"), written with its text encoding.
        /// </summary>
        public static void DoExportConstantValue(IMalSignal signal, DatalogConfigurationWriter iw, CALVETIX.Shared.Types.StringEncodingType encoding)
        {
            // A missing ConstantValue exports as an empty string, and the encoding is written as
            // its enum member name in lower case.
            iw.WriteParameter("constant", signal.ReadParameterValue("ConstantValue", string.Empty).ToString(), DatalogParameterType.String);
            iw.WriteParameter("encoding", encoding.ToString().ToLowerInvariant(), DatalogParameterType.StringWithoutInvComma);
        }

        /// <summary>
        /// The byte in parameter datatype is cast to this enum and the member name, without the @
        /// escape, is written, so 0 exports "double" and 1 exports "string".
        /// </summary>
        protected enum DatatypeTypes // do not change order of items as it is part of the Datalog configuration
        {
            @double = 0,
            @string = 1
        }

        /// <summary>
        /// DoExportValidRanges writes these member names verbatim, and the member order fixes the
        /// integer stored in out_of_range_action.
        /// </summary>
        public enum OutOfRangeAction
        {
            ignore_value,
            set_invalid
        }

        /// <summary>
        /// Values are stored in parameter persistence as a byte; only dataset makes the persistence
        /// check and export look at persistence_dataset.
        /// </summary>
        public enum PersistenceTypes
        {
            config = 0,
            ever = 1,
            none = 2,
            dataset = 3
        }

        /// <summary>
        /// Member names such as gps_lat are the strings returned by GetSpecialTypeByTask and
        /// compared by CheckSpecialTaskUnique.
        /// </summary>
        public enum SpecialTypes
        {
            none = 0,
            odo = 1,
            vin = 2,
            gps_lat = 3,
            gps_lon = 4,
            gps_ele = 5
        }

        /// <summary>
        /// Subclasses can override this to false, which makes both special-task getters return an
        /// empty string and skips the uniqueness check.
        /// </summary>
        public virtual bool SupportsSpecialTask => true;

        /// <summary>
        /// The free-text special parameter is editable only while the channel's special task does
        /// not already determine a special type.
        /// </summary>
        public bool SpecialTaskParameterEditable => string.IsNullOrEmpty(GetSpecialTypeByTask());

        /// <summary>
        /// While true, channel_ReferenceChanged skips all reference propagation; both init methods
        /// reset it to false.
        /// </summary>
        public bool ProgrammaticNodeNameChange { get; set; } = false;
        public virtual bool enableSignalCheck => true;

        /// <summary>
        /// Returns the special type for malNode, or for this signal's node when malNode is null:
        /// the type derived from the channel's special task wins, otherwise the free text in
        /// parameter special is used. Empty when the node's extension is not a Signal or does not
        /// support special tasks.
        /// </summary>
        public string GetSpecialTaskAsString(IMalNode malNode = null)
        {
            if (malNode == null)
                malNode = MalNode;
            var signal = malNode.Extension as Signal;
            if (signal == null || !signal.SupportsSpecialTask)
                return string.Empty;

            var specialType = GetSpecialTypeByTask(malNode);
            if (!string.IsNullOrEmpty(specialType))
                return specialType;
            else
                return malNode.ReadParameterValue("special", string.Empty).ToString();
        }

        /// <summary>
        /// Maps the channel's special task to a SpecialTypes name, e.g. Latitude to "gps_lat"; any
        /// other task, a non-Signal extension or one not supporting special tasks gives an empty
        /// string. The cast requires malNode to be a channel.
        /// </summary>
        public string GetSpecialTypeByTask(IMalNode malNode = null)
        {
            if (malNode == null)
                malNode = MalNode;
            var signal = malNode.Extension as Signal;
            if (signal == null || !signal.SupportsSpecialTask)
                return string.Empty;

            switch (((IMalChannel)malNode).SpecialTask)
            {
                case CALVETIX.Shared.Types.SpecialTask.Longitude: return SpecialTypes.gps_lon.ToString();
                case CALVETIX.Shared.Types.SpecialTask.Latitude: return SpecialTypes.gps_lat.ToString();
                case CALVETIX.Shared.Types.SpecialTask.Altitude: return SpecialTypes.gps_ele.ToString();
                case CALVETIX.Shared.Types.SpecialTask.Vin: return SpecialTypes.vin.ToString();
                case CALVETIX.Shared.Types.SpecialTask.Odo: return SpecialTypes.odo.ToString();
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Virtual so that subclasses can declare that they take no timeout.
        /// </summary>
        public virtual bool SupportsTimeout()
        {
            return true;
        }

        /// <summary>
        /// True unless the option lets Datalog choose decimal places and the channel has a negative
        /// digit count, which marks automatic digits; non-channel nodes always get decimal places
        /// written.
        /// </summary>
        public bool ShouldDecimalPlacesBeWritten()
        {
            if (!Option_LetDatalogDecideDecimalPlaces)
                return true;

            var channel = MalNode as IMalChannel;
            if (channel == null)
                return true;

            return channel.DigitsAfterDecimalPoint >= 0;
        }

        /// <summary>
        /// A negative DigitsAfterDecimalPoint selects the automatically determined digit count, and
        /// the result goes through Helper.LimitToRange with bounds 0 and 9; non-channel nodes get
        /// 9.
        /// </summary>
        public int GetDecimalPlaces()
        {
            var channel = MalNode as IMalChannel;
            if (channel == null)
                return 9;

            return EldeLio.Configuration.HelperClasses.Helper.LimitToRange(channel.DigitsAfterDecimalPoint < 0 ? channel.DigitsAfterDecimalPointAutomatically : channel.DigitsAfterDecimalPoint, 0, 9);
        }

        /// <summary>
        /// Gets the matching Datalog value for the datatype of the signal
        /// </summary>
        /// <returns>Datatype name for Datalog XML</returns>
        public string GetDataType()
        {
            // A missing datatype parameter reads as 0, which exports as "double".
            return ((DatatypeTypes)(byte)MalNode.ReadParameterValue("datatype", (byte)0)).ToString();
        }

        protected void SetDataType(DatatypeTypes dt)
        {
            MalNode.WriteParameterValue("datatype", (byte)dt);
        }

        /// <summary>
        /// Only AsciiString channels are stored as string; byte arrays and all numeric types are
        /// stored as double. Non-signal nodes leave the parameter unchanged.
        /// </summary>
        protected void CalculateDataType()
        {
            var signal = MalNode as IMalSignal;
            if (signal == null)
                return;
            SetDataType(((int)((IMalChannel)signal).DataType == (int)CALVETIX.Shared.Types.DataType.AsciiString) ? DatatypeTypes.@string : DatatypeTypes.@double);
        }

        /// <summary>
        /// Builds JSON text telling where the signal comes from: sender or ECU, description file
        /// name and its extension without the dot, message and signal names, plus send conditions
        /// when present. Returns an empty string when there is no ECU ancestor or the parent is of
        /// a kind not handled below.
        /// </summary>
        protected virtual string Source
        {
            get
            {
                IMalEcu ecu = MalNode.GetAncestorOfType(typeof(IMalEcu)) as IMalEcu;
                if (ecu == null)
                    return string.Empty;

                // Path.GetExtension returns null only for a null path and an empty string when
                // there is no extension; "engine.dbc" gives ".dbc" and then "dbc" once the dots
                // are removed.
                string extension = Path.GetExtension(ecu.A2LFile);
                if (extension == null)
                    return string.Empty;
                extension = extension.Replace(".", string.Empty);

                string sendconditions = string.Empty;
                string sender;

                // The parent kind picks the sender. The CAN branches and the plain FlexRay branch
                // cast the node itself to read SendConditions, so the node must be a signal of
                // that bus kind; J1939 and FlexRay PDU parents leave send conditions empty.
                if (MalNode.ParentMalNode is IMalMessageCanDb)
                {
                    sender = ((IMalMessageCanDb)MalNode.ParentMalNode).Sender;
                    sendconditions = ((IMalSignalCanDb)MalNode).SendConditions;
                }
                else if (MalNode.ParentMalNode is IMalPdu && MalNode.ParentMalNode.ParentMalNode is IMalMessageCanDb)
                {
                    // A PDU inside a CAN message takes the sender of the message two levels up.
                    sender = ((IMalMessageCanDb)MalNode.ParentMalNode.ParentMalNode).Sender;
                    sendconditions = ((IMalSignalCanDb)MalNode).SendConditions;
                }
                else if (MalNode.ParentMalNode is IMalMessageJ1939)
                {
                    sender = ((IMalMessageJ1939)MalNode.ParentMalNode).Sender;
                }
                else if (MalNode.ParentMalNode is IMalFrameFlexRay)
                {
                    sender = ((IMalFrameFlexRay)MalNode.ParentMalNode).Sender;
                    sendconditions = ((IMalSignalFlexRay)MalNode).SendConditions;
                }
                else if (MalNode.ParentMalNode is IMalPdu && MalNode.ParentMalNode.ParentMalNode is IMalFrameFlexRay)
                {
                    sender = ((IMalFrameFlexRay)MalNode.ParentMalNode.ParentMalNode).Sender;
                }
                else if (MalNode.ParentMalNode is IMalMessagePdu)
                {
                    // PDU comes from the SomeIP PDU section in the ecu editor
                    sender = ecu.Name;
                }
                else if (MalNode.ParentMalNode is IMalDaqListCcp || MalNode.ParentMalNode is IMalDaqListXcp)
                {
                    // CCP and XCP DAQ lists have no message, so this shape leaves out the message
                    // and send conditions, e.g.
                    // {"ecu":"E1","filename":"a.a2l","filetype":"a2l","signal":"S"}.
                    return string.Format(CultureInfo.InvariantCulture, "{{\"ecu\":\"{0}\",\"filename\":\"{1}\",\"filetype\":\"{2}\",\"signal\":\"{3}\"}}", ecu.Name, ecu.A2LFile, extension, MalNode.Name);
                }
                else
                {
                    return string.Empty;
                }

                string sendconditionsEntries = string.Empty;
                if (!string.IsNullOrEmpty(sendconditions))
                {
                    // Send conditions are separated by semicolons; empty entries are dropped and
                    // each remaining one is quoted, so "A;;B;" becomes "A","B".
                    foreach (var sendcondition in sendconditions.Split(new[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (!string.IsNullOrEmpty(sendconditionsEntries))
                            sendconditionsEntries += ",";
                        sendconditionsEntries += string.Format(CultureInfo.InvariantCulture, "\"{0}\"", sendcondition);
                    }
                }

                var resendconditions = string.Empty;
                if (!string.IsNullOrEmpty(sendconditionsEntries))
                {
                    // The key is added only when at least one entry remains, giving e.g.
                    // ,"sendconditions":["A","B"] just before the closing brace.
                    resendconditions = string.Format(CultureInfo.InvariantCulture, ",\"sendconditions\":[{0}]", sendconditionsEntries);
                }

                // Doubled braces in the format string become literal braces in the output; the
                // message field is the parent node's name.
                return string.Format(CultureInfo.InvariantCulture, "{{\"ecu\":\"{0}\",\"filename\":\"{1}\",\"filetype\":\"{2}\",\"message\":\"{3}\",\"signal\":\"{4}\"{5}}}", sender, ecu.A2LFile, extension, MalNode.ParentMalNode.Name, MalNode.Name, resendconditions);
            }
        }

        /// <summary>
        /// The reference-changed handler is attached whenever a node is assigned, after the base
        /// class has stored it so that the handler can find the channel; CleanupBeforeUserDelete
        /// detaches it again.
        /// </summary>
        protected override void SetMalNode(IMalNode node)
        {
            base.SetMalNode(node);
            this.RegisterChannelReferenceChangedEventHandler(true);
        }

        /// <summary>
        /// While the logger variable and formulas are set up, this signal is published as the
        /// operand being initialized and is cleared again afterwards. Only an active node with a
        /// logger gets a variable and triggers revalidation of invalid formulas, while every new
        /// signal is added to the display pages.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            DeletionRequested = false;
            GetFormulaWorkspaceOwner().OperandCurrentlyBeingInitialized = this;
            ProgrammaticNodeNameChange = false;
            var logger = GetSystem();
            if (logger != null && MalNode.Active)
            {
                logger.SetVariable(this, MalNode.Name, MalNode.Reference);
                logger.ValidateInvalidFormulas(string.Empty);
            }

            DisplayPageBase.AddSignal(MalNode);

            GetFormulaWorkspaceOwner().OperandCurrentlyBeingInitialized = null;
        }

        /// <summary>
        /// After loading only the two flags are reset; unlike InitAfterUserCreate no logger
        /// variable is set and the display pages are not touched.
        /// </summary>
        public override void InitAfterLoad()
        {
            DeletionRequested = false;
            ProgrammaticNodeNameChange = false;
        }

        /// <summary>
        /// Undoes what InitAfterUserCreate and SetMalNode set up: the signal leaves the display
        /// pages and the operand set and the reference handler is detached.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            DeletionRequested = true;
            DisplayPageBase.RemoveSignal(MalNode);
            RemoveOperand();
            this.RegisterChannelReferenceChangedEventHandler(false);
        }

        /// <summary>
        /// Detaching works with a fresh delegate instance because delegates compare equal when
        /// target and method match; on non-channel nodes nothing happens.
        /// </summary>
        public void RegisterChannelReferenceChangedEventHandler(bool register)
        {
            var channel = MalNode as IMalChannel;
            if (channel != null)
            {
                if (register)
                    channel.ReferenceChanged += new CALVETIX.IPEmotion.Acquisition.MalApi.ReferenceChangedEventHandler(channel_ReferenceChanged);
                else
                    channel.ReferenceChanged -= new CALVETIX.IPEmotion.Acquisition.MalApi.ReferenceChangedEventHandler(channel_ReferenceChanged);
            }
        }

        /// <summary>
        /// Forwards a rename of this channel or of its ECU to dependent code, unless the rename was
        /// flagged as programmatic.
        /// </summary>
        private void channel_ReferenceChanged(object sender, ReferenceChangedEventArgs e)
        {
            if (!this.ProgrammaticNodeNameChange)
            {
                var refChangedEventargs = e;
                // The part of the old reference before the first slash is compared with the old
                // name; OldValue must contain a slash, otherwise IndexOf gives -1 and Substring
                // throws. When they differ, this channel is the renamed node and new args are
                // built with this signal's previous name.
                if (e.OldValue.Substring(0, e.OldValue.IndexOf("/", System.StringComparison.Ordinal)) != e.OldName)
                {
                    // We are the channel that has been renamed, not the ECU => we must adjust the given name that contains our own name.
                    refChangedEventargs = new ReferenceChangedEventArgs(e.NewValue, e.OldValue, e.NewName, this.PreviousName);
                }

                // call overridable method for implementing specific actions
                this.ChannelReferenceChanged(e, MalNode.Name);

                // replace all references of monitoring channels too (global workspace formulas and monitoring node)
                var monitoringChannelExtensionList = MalNode.MalSystem.ChildMalNodeList.Where(x => x.Extension is Monitoring).SelectMany(monitoring => monitoring.ChildMalNodeList).SelectMany(monitoringChannels => monitoringChannels.ChildMalNodeList).Where(x => x.Extension is IMonitoringChannel).ToList();
                // Monitoring channels sit two levels below each Monitoring node of the system;
                // they and the formula replacements below receive the possibly rebuilt args, while
                // the overridable hook above received the original e.
                foreach (var monitoringChannelExtension in monitoringChannelExtensionList)
                {
                    ((IMonitoringChannel)monitoringChannelExtension.Extension).SignalOnReferenceChanged(refChangedEventargs);
                }

                // call script formula replacements after the other replacements are finished
                NotificationBase.OperandReferenceChanged(this.MalNode.MalSystem, refChangedEventargs);
                FormulaScriptExpression.OperandReferenceChanged(this.MalNode.MalSystem, refChangedEventargs);
            }
        }

        /// <summary>
        /// Show all external storage groups (dataset signal groups) where this channel is activated
        /// </summary>
        public string externalStorageGroup
        {
            // Lists every TimelogSignalGroup found anywhere below the system that links to this
            // channel, each with the link's storage rate as formatted by the node, e.g. "GroupA
            // (rate), GroupB (rate)"; empty when there is no system.
            get
            {
                if (MalNode.MalSystem == null)
                    return string.Empty;

                var datasetSignalGroupList = ((IMalNode)MalNode.MalSystem).GetChildListOfType("TimelogSignalGroup", true);
                var ret = string.Empty;
                foreach (var item in datasetSignalGroupList)
                {
                    foreach (var child in item.ChildMalNodeList)
                    {
                        var chChildLink = child as IMalChannelLink;
                        if (chChildLink != null && chChildLink.LinkedChannel == MalNode)
                        {
                            if (!string.IsNullOrEmpty(ret))
                                ret += ", ";
                            ret += item.Name;
                            ret += " (";
                            // The cast assumes the extension of each matching link is a
                            // TimelogSignalGroupChannelLink.
                            ret += child.FormatParameterValue("StorageRate", ((TimelogSignalGroupChannelLink)chChildLink.Extension).StorageRate);
                            ret += ")";
                            // Leaving the inner loop after the first matching link lists a group
                            // only once even if it links the channel more than once.
                            break;
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Show all external storage groups (dataset signal groups) where this channel is activated
        /// </summary>
        public string externalStorageGroupReference
        {
            get
            {
                if (MalNode.MalSystem == null)
                    return string.Empty;

                var datasetSignalGroupList = ((IMalNode)MalNode.MalSystem).GetChildListOfType("TimelogSignalGroup", true);
                var ret = string.Empty;
                foreach (var item in datasetSignalGroupList)
                {
                    foreach (var child in item.ChildMalNodeList)
                    {
                        var chChildLink = child as IMalChannelLink;
                        if (chChildLink != null && chChildLink.LinkedChannel == MalNode)
                        {
                            if (!string.IsNullOrEmpty(ret))
                                ret += ", ";
                            // The group name is followed by the names of its parent, grandparent
                            // and great-grandparent, so each matching group needs three ancestors;
                            // entries are separated by ", ".
                            ret += item.Name + "/" + item.ParentMalNode.Name + "/" + item.ParentMalNode.ParentMalNode.Name + "/" + item.ParentMalNode.ParentMalNode.ParentMalNode.Name;
                            break;
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Maps a byte order to its Datalog keyword; unsupported orders add an exclamation status
        /// to the node and return an empty string. Virtual so that subclasses can map differently.
        /// </summary>
        public virtual string GetDatalogByteOrderName(CALVETIX.Shared.Types.ByteOrder byteOrder)
        {
            switch (byteOrder)
            {
                case CALVETIX.Shared.Types.ByteOrder.IntelFormat:
                    return "intel";
                case CALVETIX.Shared.Types.ByteOrder.MotorolaBW:
                    return "motorola_bw";
                case CALVETIX.Shared.Types.ByteOrder.MotorolaFWLsb:
                    return "motorola_fw_lsb";
                default:
                    MalNode.AddStatusExclamation(Properties.Resources.ByteOrderNotSupported);
                    return string.Empty;
            }
        }

        /// <summary>
        /// The PDU keyword set knows only Intel and Motorola, so both Motorola variants give
        /// "motorola".
        /// </summary>
        public string GetDatalogPduByteOrderName(CALVETIX.Shared.Types.ByteOrder byteOrder)
        {
            switch (byteOrder)
            {
                case CALVETIX.Shared.Types.ByteOrder.IntelFormat:
                    return "intel";
                case CALVETIX.Shared.Types.ByteOrder.MotorolaBW:
                case CALVETIX.Shared.Types.ByteOrder.MotorolaFWLsb:
                    return "motorola";
                default:
                    MalNode.AddStatusExclamation(Properties.Resources.ByteOrderNotSupported);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Evaluates the given multiplex filter parameter into a value that can be exported to Datalog.
        /// </summary>
        /// <param name="filterList">the multiplex filters</param>
        /// <param name="multiplexerStartBit">the lowest bit of the multiplexer signal</param>
        /// <param name="multiplexerBitCount">the number of bits of the multiplexer signal</param>
        /// <param name="multiplexerValue">the desired multiplex value</param>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "uint", Justification = "False positive. Parameter is generated by CANdb_Importer.")]
        public static void EvaluateMultiplexParameter(List<IMalSignalDataFilter> filterList, out int multiplexerStartBit, out uint multiplexerBitCount, out uint multiplexerValue)
        {
            // Each filter mask is shifted by 8 bits per FilterIndex, so masks apply to payload
            // bytes, and all masks are ORed into one 64-bit mask. Example: index 0 with mask 0xF0
            // and index 1 with mask 0x03 give 0x3F0.
            ulong filterMask = 0;
            foreach (var filterItem in filterList)
            {
                ulong mask = Convert.ToUInt64(filterItem.FilterMask);
                int byteOffset = Convert.ToInt32(8 * filterItem.FilterIndex);
                ulong shiftedMask = mask << byteOffset;
                filterMask |= shiftedMask;
            }

            multiplexerBitCount = 0;
            uint minBit = uint.MaxValue;
            ulong compareMask = 1;
            // Scans all 64 bits: the first set bit gives the start bit and every set bit adds one
            // to the count, so 0x3F0 gives start 4 and count 6. The count is of set bits, not of
            // the span from lowest to highest. With no filters the start stays uint.MaxValue and
            // Convert.ToInt32 throws OverflowException.
            for (uint j = 0; j < 64; j++)
            {
                if ((filterMask & compareMask) != 0)
                {
                    if (minBit == uint.MaxValue)
                    {
                        minBit = j;
                    }

                    multiplexerBitCount++;
                }
                compareMask *= 2;
            }

            multiplexerStartBit = Convert.ToInt32(minBit);

            multiplexerValue = 0;
            foreach (var filterItem2 in filterList)
            {
                // Each filter value is moved from its byte position to be relative to the start
                // bit: index 0 value 0x30 shifts right by 4 to 0x03, index 1 value 0x02 shifts
                // left by 4 to 0x20, giving a multiplexer value of 0x23.
                int shift = 8 * filterItem2.FilterIndex - multiplexerStartBit;
                uint filterValueAtStartBit = shift >= 0 ? (uint)filterItem2.FilterValue << shift : (uint)filterItem2.FilterValue >> -shift;
                multiplexerValue |= filterValueAtStartBit;
            }
        }

        /// <summary>
        /// Rewrites parameter threadReference on every node whose thread parameter is 13 or 14; a
        /// reference is replaced only when its text equals the previous name exactly.
        /// </summary>
        public static void ProtocolStationNameChanged(IMalSystem malSystem, string previousName, string newName)
        {
            var threadList = LoggerObject.GetAllChildNodesFlat(malSystem).Where(x => x.HasParameterValue("threadReference") && x.HasParameterValue("thread") && ((byte)x.ReadParameterValue("thread", (byte)0) == 13 || (byte)x.ReadParameterValue("thread", (byte)0) == 14)); // Thread.TcpServer or Thread.TcpClient
            foreach (var item in threadList)
            {
                if (item.GetParameter("threadReference").ToString() == previousName)
                {
                    item.SetParameter("threadReference", newName);
                }
            }
        }

        /// <summary>
        /// Same rewrite of threadReference, for nodes whose thread parameter is 8.
        /// </summary>
        public static void VideoSignalNameChanged(IMalSystem malSystem, string previousName, string newName)
        {
            var threadList = LoggerObject.GetAllChildNodesFlat(malSystem).Where(x => x.HasParameterValue("threadReference") && x.HasParameterValue("thread") && (byte)x.ReadParameterValue("thread", (byte)0) == 8); // Thread.Video
            foreach (var item in threadList)
            {
                if (item.GetParameter("threadReference").ToString() == previousName)
                {
                    item.SetParameter("threadReference", newName);
                }
            }
        }

        /// <summary>
        /// A dataset name can be held in persistence_dataset, in datasetReference, or in
        /// threadReference of nodes whose thread parameter is 6; every one of these that equals the
        /// previous name gets the new name.
        /// </summary>
        public static void DatasetNameChanged(IMalSystem malSystem, string previousName, string newName)
        {
            var threadList = LoggerObject.GetAllChildNodesFlat(malSystem).Where(x => x.HasParameterValue("persistence_dataset") || x.HasParameterValue("datasetReference"));
            foreach (var item in threadList)
            {
                if (item.HasParameterValue("persistence_dataset") && item.GetParameter("persistence_dataset").ToString() == previousName)
                {
                    item.SetParameter("persistence_dataset", newName);
                }

                if (item.HasParameterValue("datasetReference") && item.GetParameter("datasetReference").ToString() == previousName)
                {
                    item.SetParameter("datasetReference", newName);
                }
            }

            var workspaceList = LoggerObject.GetAllChildNodesFlat(malSystem).Where(x => x.HasParameterValue("threadReference") && x.HasParameterValue("thread") && (byte)x.ReadParameterValue("thread", (byte)0) == 6); // Thread.UserGeneratedWorkspace
            foreach (var item in workspaceList)
            {
                if (item.GetParameter("threadReference").ToString() == previousName)
                {
                    item.SetParameter("threadReference", newName);
                }
            }
        }

        /// <summary>
        /// Same rewrite of threadReference, for nodes whose thread parameter is 5.
        /// </summary>
        public static void DataFileNameChanged(IMalSystem malSystem, string previousName, string newName)
        {
            var threadList = LoggerObject.GetAllChildNodesFlat(malSystem).Where(x => x.HasParameterValue("threadReference") && x.HasParameterValue("thread") && (byte)x.ReadParameterValue("thread", (byte)0) == 5); // Thread.UserGeneratedAccess
            foreach (var item in threadList)
            {
                if (item.GetParameter("threadReference").ToString() == previousName)
                {
                    item.SetParameter("threadReference", newName);
                }
            }
        }

        /// <summary>
        /// Every node with a partition parameter equal to the previous name gets the new name.
        /// </summary>
        public static void PartitionNameChanged(IMalSystem malSystem, string previousName, string newName)
        {
            var threadList = LoggerObject.GetAllChildNodesFlat(malSystem).Where(x => x.HasParameterValue("partition"));
            foreach (var item in threadList)
            {
                if (item.GetParameter("partition").ToString() == previousName)
                {
                    item.SetParameter("partition", newName);
                }
            }
        }

        /// <summary>
        /// Activating registers the signal as a logger variable under its name and reference,
        /// deactivating removes it; the base handler runs afterwards in both cases.
        /// </summary>
        public override void ChangeNotificationActive(bool newValue)
        {
            var logger = GetSystem();
            if (logger != null)
            {
                if (newValue)
                    logger.SetVariable(this, MalNode.Name, MalNode.Reference);
                else
                    logger.RemoveVariable(this);
            }
            base.ChangeNotificationActive(newValue);
        }

        /// <summary>
        /// Returns an empty string for acceptable input and a resource message otherwise. Empty
        /// input is accepted; text that is not an integer from 0 to 65535, such as "-1" or "70000",
        /// gets the not-UInt16 message; a number already stored on another channel gets the
        /// uniqueness warning.
        /// </summary>
        public string ValidateSignalnumber(string newValue)
        {
            if (string.IsNullOrEmpty(newValue))
            {
                return string.Empty;
            }

            ushort signalNumber;
            if (!ushort.TryParse(newValue, out signalNumber))
            {
                return Configuration.Properties.Resources.notUInt16;
            }

            // Uniqueness compares the entered text with each stored signalnumber parameter by
            // object.Equals, leaving out this signal's own node.
            bool signalNumberExists = ((IMalNode)MalNode.MalSystem).GetChannelList().Where(node => node.Extension != this).Where(node => node.HasParameterValue("signalnumber")).Any(node => object.Equals(newValue, node.GetParameter("signalnumber")));
            if (signalNumberExists)
            {
                return Configuration.Properties.Resources.WarningUniqueSignalNumbers;
            }

            return string.Empty;
        }

        /// <summary>
        /// Only parseable input is stored, and it is stored as the number's own text, so "007" is
        /// stored as "7".
        /// </summary>
        public void NotificationSignalnumber(string newValue)
        {
            if (ushort.TryParse(newValue, out ushort signalNumber))
            {
                MalNode.WriteParameterValue("signalnumber", signalNumber.ToString());
            }
        }

        [ExcludeFromCodeCoverage]
        public IMalNode ShowPartitionSelection(IMalNode[] nodes)
        {
            return DoPartitionSelection(nodes, "partition");
        }

        /// <summary>
        /// Passes an empty node name as the error flag to ManageErrorStatus.
        /// </summary>
        public ConfigurationState CheckName()
        {
            return ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorSignalNameMustNotBeEmpty, Properties.Resources.ErrorSignalNameMustNotBeEmpty, string.IsNullOrEmpty(MalNode.Name));
        }

        /// <summary>
        /// Gives every active channel that no recording container links to a not-recorded warning
        /// and passes false for the others. Returns Warning when at least one channel is left
        /// unlinked, otherwise Ok.
        /// </summary>
        public static ConfigurationState CheckSignalUsage(IMalSystem malSystem)
        {
            var signals = malSystem.GetActiveChannelList();
            var setUnused = new HashSet<IMalNode>();
            foreach (var item in signals)
            {
                setUnused.Add(item);
            }

            const bool isWarning = true;

            // A link counts as recording when its container is a classification or a
            // DatasetLantavioMinMax node, or sits under a Timelog, DatasetVideo or DatasetAudio
            // node; only ChannelLink children are taken. The query runs when the loop further down
            // enumerates it.
            var signalsWithReference = LoggerObject.GetAllChannelLinkContainerNodesOfSystem(malSystem).Where(x => (x.Extension is Classification) || x.TypeName == "DatasetLantavioMinMax" || x.ParentMalNode.TypeName == "Timelog" || x.ParentMalNode.TypeName == "DatasetVideo" || x.ParentMalNode.TypeName == "DatasetAudio").SelectMany(x => x.ChildMalNodeList).Where(y => y.Extension is ChannelLink);
            // The warning flag is first passed as false for all active channels and then as true
            // only for those left unused, so a channel that became linked gets false. Each active
            // channel's extension must be a LoggerObject for the casts.
            foreach (var usedSignal in signals)
            {
                ((LoggerObject)usedSignal.Extension).ManageWarningStatus(LoggerObject.UniqueStatusId.WarningSignalNotRecorded, Properties.Resources.WarningSignalNotRecorded, false);
            }

            foreach (var referencedSignalLink in signalsWithReference)
            {
                var refLink = referencedSignalLink as IMalChannelLink;
                if (refLink != null && refLink.LinkedChannel != null)
                {
                    // Removing a channel that is not in the set has no effect, e.g. a link to an
                    // inactive channel.
                    setUnused.Remove(refLink.LinkedChannel);
                }
            }

            foreach (var unusedSignal in setUnused)
            {
                ((LoggerObject)unusedSignal.Extension).ManageWarningStatus(LoggerObject.UniqueStatusId.WarningSignalNotRecorded, Properties.Resources.WarningSignalNotRecorded, isWarning);
            }

            if (setUnused.Count == 0)
                return ConfigurationState.Ok;
            return ConfigurationState.Warning;
        }

        /// <summary>
        /// Flags an error when another active signal resolves to the same special type string; the
        /// count includes this signal, so more than one match means a duplicate. The message names
        /// the free-text special value when it is editable, otherwise the task name, and an ignored
        /// free-text value adds an information status.
        /// </summary>
        public ConfigurationState CheckSpecialTaskUnique()
        {
            ConfigurationState ret = default;
            var taskName = string.Empty;
            var countMatches = false;
            if (SupportsSpecialTask)
            {
                var specialTask = GetSpecialTaskAsString();
                if (!string.IsNullOrEmpty(specialTask))
                {
                    countMatches = (MalNode.MalSystem.GetActiveChannelList().Where(x => ((IMalNode)x).Extension is Signal && ((Signal)((IMalNode)x).Extension).SupportsSpecialTask).Where(x => specialTask == ((Signal)((IMalNode)x).Extension).GetSpecialTaskAsString())).Count() > 1;
                    var customSpecial = MalNode.ReadParameterValue("special", string.Empty).ToString();
                    if (SpecialTaskParameterEditable)
                    {
                        taskName = customSpecial;
                    }
                    else
                    {
                        taskName = CALVETIX.Shared.Types.SpecialTaskExtension.GetTaskName(((IMalChannel)MalNode).SpecialTask);
                        if (!string.IsNullOrEmpty(customSpecial))
                        {
                            MalNode.AddStatusInformation(Properties.Resources.InformationCustomSpecialTaskNotUsed);
                        }
                    }
                }
            }

            // ManageErrorStatus is reached even when no special task applies, then with false; ret
            // is the default ConfigurationState value.
            return ret | this.ManageErrorStatus(LoggerObject.UniqueStatusId.WarningSpecialTaskMustBeUnique, string.Format(EldeLio.Configuration.Properties.Resources.ErrorSpecialTaskMustBeUnique, taskName), countMatches);
        }

        /// <summary>
        /// Looks only at nodes with both persistence parameters and only when persistence is
        /// dataset. The three warnings exclude each other: empty name, name not found among
        /// datasets, or found but no active dataset of that name. All three go through
        /// ManageWarningStatus on every call, with false for those that do not apply.
        /// </summary>
        public static ConfigurationState CheckPersistence(IMalNode malNode)
        {
            // check dataset
            ConfigurationState ret = ConfigurationState.Ok;
            if (!malNode.HasParameterValue("persistence") || !malNode.HasParameterValue("persistence_dataset"))
                return ConfigurationState.Ok;

            bool isDatasetEmpty = false;
            bool isDatasetMissing = false;
            bool isDatasetInactive = false;
            if ((byte)malNode.GetParameter("persistence") == (byte)PersistenceTypes.dataset)
            {
                var persistenceDataset = malNode.GetParameter("persistence_dataset").ToString();
                isDatasetEmpty = string.IsNullOrEmpty(persistenceDataset);
                var datasetList = malNode.MalSystem.ChildMalNodeList.Where(x => x.Extension is Datasets).SelectMany(x => x.ChildMalNodeList).Where(x => x.Extension is Dataset);
                // Example: with dataset A active and dataset B inactive, "C" is missing, "B" is
                // inactive and "A" raises no warning.
                isDatasetMissing = !isDatasetEmpty && datasetList.All(x => x.Name != persistenceDataset);
                isDatasetInactive = !isDatasetEmpty && !isDatasetMissing && !datasetList.Any(x => x.Name == persistenceDataset && x.Active);
            }

            ret |= ((LoggerObject)malNode.Extension).ManageWarningStatus(LoggerObject.UniqueStatusId.WarningPersistenceDatasetEmpty, Properties.Resources.WarningPersistenceDatasetEmpty, isDatasetEmpty);
            ret |= ((LoggerObject)malNode.Extension).ManageWarningStatus(LoggerObject.UniqueStatusId.WarningPersistenceDatasetMissing, Properties.Resources.WarningPersistenceDatasetMissing, isDatasetMissing);
            ret |= ((LoggerObject)malNode.Extension).ManageWarningStatus(LoggerObject.UniqueStatusId.WarningPersistenceDatasetInactive, Properties.Resources.WarningPersistenceDatasetInactive, isDatasetInactive);
            return ret;
        }

        /// <summary>
        /// Public-interface scaling only adds an information status. Byte arrays and strings are
        /// never flagged; for other types the scaling is unsupported when
        /// ComputeMethodManager.Update returns null for the channel, the same call
        /// DoExportCompuMethod uses for export.
        /// </summary>
        public virtual ConfigurationState CheckScalingMode()
        {
            if (((IMalChannel)MalNode).TransformationMode == CALVETIX.Shared.Types.TransformationMode.PublicInterface)
            {
                MalNode.AddStatusInformation(Properties.Resources.InformationVTabNotSupported);
            }

            var scalingNotSupported = false;
            if ((int)((IMalChannel)MalNode).DataType == (int)CALVETIX.Shared.Types.DataType.ByteArray || (int)((IMalChannel)MalNode).DataType == (int)CALVETIX.Shared.Types.DataType.AsciiString)
            {
                scalingNotSupported = false;
            }
            else
            {
                ComputeMethodManager manager = new ComputeMethodManager();
                scalingNotSupported = manager.Update((IMalChannel)MalNode) == null;
            }
            return ManageErrorStatus(LoggerObject.UniqueStatusId.ErrorScalingModeNotSupported, Properties.Resources.ErrorScalingModeNotSupported, scalingNotSupported);
        }

        /// <summary>
        /// Runs the checks in a fixed order and ORs their states. The trigger checks run only when
        /// this object implements the interface and are called on MalNode.Extension, which is
        /// assumed to be this object.
        /// </summary>
        public override ConfigurationState CheckConfiguration()
        {
            ConfigurationState ret = ConfigurationState.Ok;

            // check channel name
            ret |= CheckName();

            // check special task
            ret |= CheckSpecialTaskUnique();

            // check persistence
            ret |= CheckPersistence(MalNode);

            if (this is ITriggerConfiguration)
            {
                ret |= ((ITriggerConfiguration)MalNode.Extension).CheckTriggerConfiguration();
            }

            if (this is ISignalCheckConfiguration)
            {
                ret |= ((ISignalCheckConfiguration)MalNode.Extension).CheckSignalCheckTriggerConfiguration();
            }

            // check valid range
            ret |= CheckLimitValues();

            // check scaling mode
            ret |= CheckScalingMode();

            return ret;
        }

        /// <summary>
        /// A signal with an empty name is never exported, whatever the base class would decide.
        /// </summary>
        public virtual bool CanExport()
        {
            if (string.IsNullOrEmpty(MalNode.Name))
                return false;

            return base.CanExport();
        }

        /// <summary>
        /// The base version writes nothing and returns an empty string; subclasses override it to
        /// write their own element for the given node.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public virtual string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
        {
            return string.Empty;
        }

        /// <summary>
        /// Export entry point for the writer; passes this signal's own node to the node-taking
        /// overload.
        /// </summary>
        public override string DoExport(DatalogConfigurationWriter iw)
        {
            return DoExport(iw, MalNode);
        }

        /// <summary>
        /// Requires a persistence parameter. Writes the persistence type name and, for dataset, the
        /// dataset name, with placeholders replaced when a dataset of that name exists and the
        /// stored name as is otherwise.
        /// </summary>
        public static void DoExportPersistence(IMalNode malNode, DatalogConfigurationWriter iw)
        {
            var persistenceType = (PersistenceTypes)(byte)malNode.GetParameter("persistence");
            iw.WriteParameter("persistence", persistenceType.ToString(), DatalogParameterType.StringWithoutInvComma);
            if (persistenceType == PersistenceTypes.dataset)
            {
                var datasetName = malNode.GetParameter("persistence_dataset").ToString();
                var dataset = malNode.MalSystem.ChildMalNodeList.Where(x => x.Extension is Datasets).SelectMany(datasets => datasets.ChildMalNodeList).Where(x => x.Extension is Dataset).ToList().Find(x => x.Name == datasetName);
                iw.WriteParameter("persistence_dataset", dataset != null ? DatasetProjectSettings.ReplaceParameterPlaceholders(dataset, datasetName) : datasetName, DatalogParameterType.String);
            }
        }

        /// <summary>
        /// Writes the compute method that ComputeMethodManager proposes for the channel;
        /// non-channel nodes and channels without a proposed method write nothing.
        /// </summary>
        public static void DoExportCompuMethod(IMalNode malNode, DatalogConfigurationWriter iw)
        {
            var malChannel = malNode as IMalChannel;
            if (malChannel != null)
            {
                var manager = new ComputeMethodManager();
                var proposedNewCompuMethod = manager.Update(malChannel);
                if (proposedNewCompuMethod != null)
                {
                    proposedNewCompuMethod.DoExport(iw);
                }
            }
        }

        /// <summary>
        /// Writes the signals element for the given nodes; null or empty input writes nothing, and
        /// the system is taken from the first node. The logger's signal-check settings come first,
        /// then only active channels from the list whose extension is a Signal other than
        /// ScriptSignal.
        /// </summary>
        public static void DoExportSignals(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            var malSystem = nodes[0].MalSystem;
            iw.WriteOpenTag("signals");
            var logger = ((IMalNode)malSystem).Extension as Logger;
            if (logger != null)
            {
                logger.DoExportSignalCheckSettings(iw);
            }
            var signalsToExport = ((IMalNode)malSystem).GetActiveChannelList().Where(x => nodes.Contains(x) && ((IMalNode)x).Extension is Signal && !(((IMalNode)x).Extension is ScriptSignal)).ToList();

            // order the signals by ExportOrder, e.g. for CAN configuration they must be exported in this way
            var signalsToExportOrdered = new List<IMalChannel>();
            // Manual CAN signals come first, sorted by ExportOrder with ties kept in list order
            // since OrderBy is stable, followed by all other signals in active-channel order. The
            // casts through object and IMalChannel only adapt the element type.
            var signalsToExportOrdered2 = ((IEnumerable<object>)signalsToExport.Select(x => ((IMalNode)x).Extension).OfType<SignalCanManual>().OrderBy(x => x.ExportOrder).Select(x => x.MalNode)).Cast<IMalChannel>();
            signalsToExportOrdered.AddRange(signalsToExportOrdered2);
            signalsToExportOrdered.AddRange(signalsToExport.Where(x => !(((IMalNode)x).Extension is SignalCanManual)));

            DoExportSignals(iw, malSystem, signalsToExportOrdered);
            iw.WriteCloseTag("signals");
        }

        /// <summary>
        /// Sets a progress text before each export with the zero-based index and the total; each
        /// entry's extension must be a Signal, which the callers' filters ensure.
        /// </summary>
        private static void DoExportSignals(DatalogConfigurationWriter iw, IMalSystem malSystem, List<IMalChannel> signalsToExport)
        {
            for (int j = 0; j < signalsToExport.Count; j++)
            {
                malSystem.SetCurrentOperation(string.Format("{0} {1}/{2}", Configuration.Properties.Resources.CurrentOperationExportingSignal, j, signalsToExport.Count));
                (((IMalNode)signalsToExport[j]).Extension as Signal).DoExport(iw);
            }
        }

        /// <summary>
        /// Variant for sub-configurations: also leaves out AudioInSignal, writes no signal-check
        /// settings and writes no element at all when nothing remains to export.
        /// </summary>
        public static void DoSubConfigExportSignals(DatalogConfigurationWriter iw, List<IMalNode> nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return;

            var malSystem = nodes[0].MalSystem;
            var signalsToExport = ((IMalNode)malSystem).GetActiveChannelList().Where(x => nodes.Contains(x) && ((IMalNode)x).Extension is Signal && !(((IMalNode)x).Extension is ScriptSignal) && !(((IMalNode)x).Extension is AudioInSignal)).ToList();

            if (signalsToExport.Count == 0)
                return;

            iw.WriteOpenTag("signals");

            // order the signals by ExportOrder, e.g. for CAN configuration they must be exported in this way
            var signalsToExportOrdered = new List<IMalChannel>();
            var signalsToExportOrdered2 = ((IEnumerable<object>)signalsToExport.Select(x => ((IMalNode)x).Extension).OfType<SignalCanManual>().OrderBy(x => x.ExportOrder).Select(x => x.MalNode)).Cast<IMalChannel>();
            signalsToExportOrdered.AddRange(signalsToExportOrdered2);
            signalsToExportOrdered.AddRange(signalsToExport.Where(x => !(((IMalNode)x).Extension is SignalCanManual)));

            DoExportSignals(iw, malSystem, signalsToExportOrdered);
            iw.WriteCloseTag("signals");
        }
    }
}
