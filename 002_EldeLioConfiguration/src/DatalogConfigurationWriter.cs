using System;
using System.Globalization;
using CALVETIX.Shared.Types;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    /// <summary>
    /// Writes nested "&lt;name&gt;" sections and "name=value" lines through IWriter. Every
    /// WriteOpenTag needs a matching WriteCloseTag, or the indentation of all following lines stays
    /// shifted.
    /// </summary>
    public class DatalogConfigurationWriter
    {
        /// <summary>
        /// Passed as enum values on the YesNo line, so their member names are what a composite
        /// format writes.
        /// </summary>
        private enum YesNoTypes
        {
            yes = 0,
            no = 1
        }
        private readonly IWriter _writer;

        public DatalogConfigurationWriter(IWriter writer)
        {
            this._writer = writer;
        }

        public void WriteOpenTag(string name)
        {
            _writer.WriteLine($"<{name}>");
            _writer.Indent++;
        }

        public void WriteCloseTag(string name)
        {
            _writer.Indent--;
            _writer.WriteLine($"</{name}>");
        }

        /// <summary>
        /// True only when the value has a fractional part: 2.5 gives true and 3.0 gives false. NaN
        /// and infinities give false, because every comparison with them fails.
        /// </summary>
        public static bool ValueRounded(double value)
        {
            return Math.Floor(value) < value && Math.Ceiling(value) > value;
        }

        public static double RoundedValue(double value)
        {
            // Math.Round rounds halves to even by default: 2.5 becomes 2 and 3.5 becomes 4.
            return Math.Round(value);
        }

        /// <summary>
        /// WriteParameter
        /// </summary>
        /// <remarks>
        /// Falls Bool-Values auch von der WhiteBox gesetzt werden werdne extra if-Abfragen nötig.
        /// </remarks>
        /// <param name="name"></param>
        /// <param name="malNode"></param>
        public void WriteParameter(string name, IMalNode malNode, DatalogParameterType type = DatalogParameterType.Integer)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // The parameter is read from the node under the same name it is written with.
            this.WriteParameter(name, (object)malNode.GetParameter(name), type);
        }

        /// <summary>
        /// WriteParameter of a text (as <see cref="DatalogParameterType.String"/>)
        /// </summary>
        public void WriteParameter(string name, string value)
        {
            WriteParameter(name, value, DatalogParameterType.String);
        }

        /// <summary>
        /// WriteParameter
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void WriteParameter(string name, object value, DatalogParameterType type = DatalogParameterType.Integer)
        {
            // An empty name writes nothing, for every type.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            switch (type)
            {
                // The bool cases need a boxed bool; any other value type throws
                // InvalidCastException.
                case DatalogParameterType.Bool:
                    _writer.WriteLine("{0}={1}", name, (bool)value ? 1 : 0);
                    break;
                case DatalogParameterType.InvertedBool:
                    _writer.WriteLine("{0}={1}", name, (bool)value ? 0 : 1);
                    break;
                case DatalogParameterType.YesNo:
                    _writer.WriteLine("{0}={1}", name, (bool)value ? DatalogConfigurationWriter.YesNoTypes.yes : DatalogConfigurationWriter.YesNoTypes.no);
                    break;
                case DatalogParameterType.String:
                    // Null or empty text omits the key entirely rather than writing an empty
                    // value.
                    if (string.IsNullOrEmpty((string)value))
                    {
                        return;
                    }
                    // CR and LF are removed so the value always stays on one output line.
                    _writer.WriteLine("{0}='{1}'", name, ((string)value).Replace("\r", string.Empty).Replace("\n", string.Empty));
                    break;
                case DatalogParameterType.StringWithoutInvComma:
                    if (string.IsNullOrEmpty((string)value))
                    {
                        return;
                    }
                    _writer.WriteLine("{0}={1}", name, ((string)value).Replace("\r", string.Empty).Replace("\n", string.Empty));
                    break;
                case DatalogParameterType.Any:
                case DatalogParameterType.AnythingWithoutApostrophe:
                    if (string.IsNullOrEmpty(value?.ToString()))
                    {
                        return;
                    }
                    // Any is quoted and AnythingWithoutApostrophe is not. A null value, or one
                    // whose text is empty, writes nothing.
                    _writer.WriteLine(type == DatalogParameterType.Any ? "{0}='{1}'" : "{0}={1}", name, value.ToString().Replace("\r", string.Empty).Replace("\n", string.Empty));
                    break;
                case DatalogParameterType.IpV4AddrNoNull:
                    // An address of zero omits the key.
                    if (Convert.ToUInt32(value) == 0)
                    {
                        return;
                    }
                    _writer.WriteLine("{0}={1}", name, DatalogConfigurationConverter.ConvertUintToIpv4String(Convert.ToUInt32(value)));
                    break;
                case DatalogParameterType.IpV4Addr:
                    _writer.WriteLine("{0}={1}", name, DatalogConfigurationConverter.ConvertUintToIpv4String(Convert.ToUInt32(value)));
                    break;
                case DatalogParameterType.IpV4AddrNetMask:
                    var ipnm = (IpV4AddressNetMask)value;
                    // Written as the address, a slash, and the count returned by
                    // ConvertUintToBitMaskCount.
                    _writer.WriteLine("{0}={1}", name, DatalogConfigurationConverter.ConvertUintToIpv4String(ipnm.IpAddress) + "/" +
                                                       DatalogConfigurationConverter.ConvertUintToBitMaskCount(ipnm.NetMask));
                    break;
                case DatalogParameterType.Double:
                    // Uses a fixed culture instead of the current one, so the output does not
                    // depend on machine settings.
                    _writer.WriteLine("{0}={1}", name, ((double)value).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.MegabyteToByte:
                    // Megabytes are decimal here: 1.5 becomes 1500000. A negative input makes
                    // Convert.ToUInt64 throw OverflowException.
                    _writer.WriteLine("{0}={1}", name, Convert.ToUInt64(Math.Round((double)value * 1000000.0)).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.Minutes:
                    // The input is in seconds and the result is rounded half to even: 90 becomes
                    // 2, and 150 also becomes 2 (2.5 rounds to 2).
                    _writer.WriteLine("{0}={1}", name, Convert.ToInt64(Math.Round((double)value / 60.0)).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.Seconds:
                    // Rounds to whole seconds, half to even: 2.5 becomes 2.
                    _writer.WriteLine("{0}={1}", name, Convert.ToInt64(Math.Round((double)value)).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.Milliseconds:
                    // Seconds to milliseconds: 1.5 becomes 1500.
                    _writer.WriteLine("{0}={1}", name, Convert.ToInt64(Math.Round((double)value * 1000)).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.Microseconds:
                    // Seconds to microseconds: 0.5 becomes 500000.
                    _writer.WriteLine("{0}={1}", name, Convert.ToInt64(Math.Round((double)value * 1000000.0)).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.BaudToKbaud:
                    // Truncates rather than rounds: 500000 becomes 500 and 999.9 becomes 0. Values
                    // below zero make Convert.ToUInt32 throw OverflowException.
                    _writer.WriteLine("{0}={1}", name, Convert.ToUInt32(Math.Floor((double)value / 1000.0)).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.PercentToDecimal:
                    // Rounds to a whole percent first, then scales: 12.6 becomes 0.13 and 50
                    // becomes 0.5.
                    _writer.WriteLine("{0}={1}", name, (Math.Round((double)value) / 100).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.RoundToInteger:
                    // Half to even, as in RoundedValue: 2.5 becomes 2.
                    _writer.WriteLine("{0}={1}", name, Convert.ToInt64(DatalogConfigurationWriter.RoundedValue((double)value)).ToString(CultureInfo.CreateSpecificCulture("en-EN")));
                    break;
                case DatalogParameterType.DataType:
                    // Anything that is not a DataType writes nothing.
                    if (!(value is DataType))
                    {
                        return;
                    }
                    if (((DataType)value).IsFloat())
                    {
                        _writer.WriteLine("{0}=float", name);
                    }
                    else if (((DataType)value).IsNumberSigned())
                    {
                        _writer.WriteLine("{0}=signed", name);
                    }
                    else
                    {
                        _writer.WriteLine("{0}=unsigned", name);
                    }
                    break;
                case DatalogParameterType.IntegerHex:
                    // Lower-case hex without padding: 255 becomes "0xff".
                    _writer.WriteLine("{0}=0x{1:x}", name, value);
                    break;
                case DatalogParameterType.UshortHex:
                    _writer.WriteLine("{0}=0x{1:x}", name, (ushort)value);
                    break;
                case DatalogParameterType.Ulong:
                    _writer.WriteLine("{0}={1}", name, (ulong)value);
                    break;
                case DatalogParameterType.UlongHex:
                    _writer.WriteLine("{0}=0x{1:x}", name, (ulong)value);
                    break;
                case DatalogParameterType.CanId:
                case DatalogParameterType.CanIdHex:
                    // Keeps only the low 29 bits, which is the extended CAN identifier range, so
                    // higher bits are dropped: 0x80000123 is written as 0x123. CanId and CanIdHex
                    // both write hex.
                    _writer.WriteLine("{0}=0x{1:x}", name, (uint)value & 0x1FFFFFFF);
                    break;
                case DatalogParameterType.CanIdDec:
                    _writer.WriteLine("{0}={1}", name, (uint)value & 0x1FFFFFFF);
                    break;
                default:
                    // Integer, Byte, Ushort, Uint and any other unhandled type are written with
                    // the value's own default formatting.
                    _writer.WriteLine("{0}={1}", name, value);
                    break;
            }
        }

        public void WriteText(string s)
        {
            this._writer.WriteText(s);
        }

        public void WriteLine(string s)
        {
            this._writer.WriteLine(s);
        }

        public void WriteLine(string format, object arg0)
        {
            _writer.WriteLine(format, arg0);
        }

        public void WriteLine(string format, object arg0, object arg1)
        {
            _writer.WriteLine(format, arg0, arg1);
        }

        public void WriteLine(string format, object arg0, object arg1, object arg2)
        {
            _writer.WriteLine(format, arg0, arg1, arg2);
        }
    }
}
