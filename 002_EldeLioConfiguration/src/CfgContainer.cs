/*
 * Parses a line-based configuration text into a tree of nodes and copies typed values from a node
 * onto an IMalNode. ReadSection pulls lines through a shared read delegate. Each opening tag
 * becomes a child node that recurses on the same delegate and the same line counter, so nesting
 * follows the tags and line numbers in error messages count from the start of the input.
 * Parameters are stored as key-to-list entries, so a repeated key keeps every value. The
 * TryGetParameter overloads read only the first value of a key, and SetMalNodeParameter picks one
 * of them by DatalogParameterType, converts units or formats, and writes the result to the
 * IMalNode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using EldeLio.Configuration.Properties;
using CALVETIX.Import.Interfaces;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base.ErrorHandling;
using CALVETIX.Shared.Types;

namespace EldeLio
{
    /// <summary>
    /// Holds a node's name, parameters and children. Only the Create methods set the read delegate,
    /// so a node built with the public constructor has no line source and cannot run ReadSection.
    /// </summary>
    public class CfgNode : ICfgNode
    {
        /// <summary>
        /// Returns the next line, or null at end of input. Every node of one tree shares this
        /// delegate, so all of them consume a single stream in order.
        /// </summary>
        private Func<string> _readLine;

        public string Name { get; set; }

        /// <summary>
        /// Maps each key to all its values in file order: a=1 followed by a=2 gives the list [1,
        /// 2].
        /// </summary>
        public Dictionary<string, IList<string>> ParameterList { get; set; }

        /// <summary>
        /// Holds child CfgNode objects in file order. It is an untyped ArrayList, so readers cast
        /// each entry back to CfgNode or ICfgNode.
        /// </summary>
        public ArrayList CfgNodeChildList { get; set; }

        public CfgNode()
        {
            Name = null;
            ParameterList = new Dictionary<string, IList<string>>();
            CfgNodeChildList = new ArrayList();
            _readLine = null;
        }

        /// <summary>
        /// Makes the unnamed root for a whole input. Because its Name is null, reaching end of
        /// input ends ReadSection normally instead of throwing.
        /// </summary>
        public static CfgNode Create(Func<string> readLine)
        {
            return new CfgNode {_readLine = readLine};
        }

        /// <summary>
        /// Makes a named child that reads from the same delegate as its parent.
        /// </summary>
        private static CfgNode Create(string name, Func<string> readLine)
        {
            return new CfgNode {Name = name, _readLine = readLine};
        }

        /// <summary>
        /// Consumes lines until its own closing tag or end of input, adding one to lineNumber for
        /// every line read, blanks and comments included. For the input &lt;datalog_cfg&gt;, x=1,
        /// &lt;/datalog_cfg&gt; read by a root node, the root gains one child named datalog_cfg
        /// holding x=[1], and the root then reads on to end of input.
        /// </summary>
        public void ReadSection(ref int lineNumber)
        {
            string text;
            // These patterns are not anchored, and the opening tag is tested first, so any line
            // containing <word> counts as an opening tag. A closing tag never matches this pattern
            // because the slash is outside the tag character set.
            var regexOpeningTag = new Regex(@"\s*<(?<tag>[a-zA-Z_0-9]+)>");
            var regexClosingTag = new Regex(@"\s*</(?<tag>[a-zA-Z_0-9]+)>");
            // The key stops at the first '=' and the value takes the rest of the line, so a=b=c
            // yields key a and value b=c.
            const string regexParam = @"\s*(?<key>[a-zA-Z_0-9]+)=(?<value>.+)";
            var regexParameter = new Regex(regexParam);
            while ((text = _readLine()) != null)
            {
                lineNumber += 1;
                text = text.Trim();

                // Blank lines and lines starting with # are skipped but still counted in
                // lineNumber.
                if (text.Length == 0 || text.StartsWith("#")) continue;

                if (regexOpeningTag.IsMatch(text))
                {
                    var newNode = Create(regexOpeningTag.Match(text).Groups["tag"].Value, _readLine);
                    // The child reads on until its matching closing tag and is attached only after
                    // that call returns, so an error inside it throws before the partial child is
                    // added.
                    newNode.ReadSection(ref lineNumber);
                    CfgNodeChildList.Add(newNode);
                }
                else if (regexClosingTag.IsMatch(text))
                {
                    // A closing tag must name this node. The root has a null Name, so any closing
                    // tag at top level throws.
                    if (regexClosingTag.Match(text).Groups["tag"].Value != Name)
                        throw new Exception(string.Format(Resources.ImporterExceptionUnexpectedClosingTag,
                            lineNumber, text, Name));
                    return;
                }
                else if (regexParameter.IsMatch(text))
                {
                    var match = regexParameter.Match(text);
                    var key = match.Groups["key"].Value;
                    var value = match.Groups["value"].Value.Trim();

                    // A repeated key appends to the existing list rather than replacing it.
                    if (ParameterList.ContainsKey(key))
                    {
                        IList<string> parameterValueList;
                        ParameterList.TryGetValue(key, out parameterValueList);
                        parameterValueList?.Add(value);
                    }
                    else
                        ParameterList.Add(key, new List<string> {value});
                }
                else
                {
                    // A line that is neither a tag nor key=value stops the whole parse and reports
                    // lineNumber and the trimmed text.
                    throw new Exception(string.Format(Resources.ImporterExceptionInvalidLine, lineNumber, text));
                }
            }

            // End of input inside a named node means its closing tag never came; only the root may
            // end here.
            if (!string.IsNullOrEmpty(Name))
                throw new Exception(string.Format(Resources.ImporterExceptionUnexpectedEndOfFile, lineNumber));
        }

        /// <summary>
        /// Parses the first value as an int and reports true only for 1. Both 0 and 2 give value
        /// false with a return of true, while non-numeric text such as yes makes the method return
        /// false.
        /// </summary>
        public bool TryGetParameter(string name, out bool value)
        {
            IList<string> valueList;
            int intValue;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                    if (int.TryParse(valueList[0], out intValue))
                    {
                        value = intValue == 1;
                        return true;
                    }

            value = false;
            return false;
        }

        /// <summary>
        /// Each integer overload reads only the first value of the key and returns that type's own
        /// TryParse result, so 300 fails for byte but passes for ushort. A missing key or an empty
        /// list gives 0 and false.
        /// </summary>
        public bool TryGetParameter(string name, out byte value)
        {
            IList<string> valueList;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                    return byte.TryParse(valueList[0], out value);

            value = 0;
            return false;
        }

        public bool TryGetParameter(string name, out ushort value)
        {
            IList<string> valueList;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                    return ushort.TryParse(valueList[0], out value);

            value = 0;
            return false;
        }

        public bool TryGetParameter(string name, out int value)
        {
            IList<string> valueList;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                    return int.TryParse(valueList[0], out value);

            value = 0;
            return false;
        }

        public bool TryGetParameter(string name, out uint value)
        {
            IList<string> valueList;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                    return uint.TryParse(valueList[0], out value);

            value = 0;
            return false;
        }

        public bool TryGetParameter(string name, out long value)
        {
            IList<string> valueList;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                    return long.TryParse(valueList[0], out value);

            value = 0;
            return false;
        }

        public bool TryGetParameter(string name, out ulong value)
        {
            IList<string> valueList;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                    return ulong.TryParse(valueList[0], out value);

            value = 0;
            return false;
        }

        /// <summary>
        /// Uses the invariant culture with NumberStyles.Any, so the dot is the decimal sign and
        /// commas are group separators: 1,000.5 gives 1000.5.
        /// </summary>
        public bool TryGetParameter(string name, out double value)
        {
            IList<string> valueList;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                    return double.TryParse(valueList[0], NumberStyles.Any, CultureInfo.InvariantCulture, out value);

            value = 0;
            return false;
        }

        /// <summary>
        /// Returns the first raw value unchanged, quotes included. A missing key gives an empty
        /// string and false.
        /// </summary>
        public bool TryGetParameter(string name, out string value)
        {
            IList<string> valueList;
            if (ParameterList.TryGetValue(name, out valueList))
                if (valueList.Count > 0)
                {
                    value = valueList[0];
                    return true;
                }

            value = string.Empty;
            return false;
        }

        /// <summary>
        /// Uses one name for both the configuration key and the IMalNode parameter.
        /// </summary>
        public void SetMalNodeParameter(IMalNode malNode, string parameterName, DatalogParameterType type)
        {
            SetMalNodeParameter(malNode, parameterName, parameterName, type);
        }

        /// <summary>
        /// Reads cfgNodeParameterName with the parser the type needs and writes the converted value
        /// under malNodeParameterName. When the key is missing or does not parse, nothing is
        /// written, and a type not listed in the switch returns without a write.
        /// </summary>
        public void SetMalNodeParameter(IMalNode malNode, string malNodeParameterName, string cfgNodeParameterName,
            DatalogParameterType type)
        {
            switch (type)
            {
                case DatalogParameterType.Integer:
                case DatalogParameterType.IntegerHex:
                    uint intValue;
                    if (TryGetParameter(cfgNodeParameterName, out intValue))
                        malNode.WriteParameterValue(malNodeParameterName, intValue);
                    break;
                case DatalogParameterType.CanId:
                    uint canIdValue;
                    if (TryGetParameter(cfgNodeParameterName, out canIdValue))
                    {
                        // Values above 2047, the largest 11-bit identifier, get bit 31 set: 2048
                        // (0x800) is written as 0x80000800, while 2047 is written unchanged.
                        if (canIdValue > 2047)
                            canIdValue |= 0x80000000;
                        malNode.WriteParameterValue(malNodeParameterName, canIdValue);
                    }
                    break;
                case DatalogParameterType.RoundToInteger:
                case DatalogParameterType.Double:
                case DatalogParameterType.Seconds:
                    double doubleValue;
                    if (TryGetParameter(cfgNodeParameterName, out doubleValue))
                        malNode.WriteParameterValue(malNodeParameterName, doubleValue);
                    break;
                case DatalogParameterType.Minutes:
                    uint minutes;
                    // Minutes become seconds as a double: 5 is written as 300.0.
                    if (TryGetParameter(cfgNodeParameterName, out minutes))
                        malNode.WriteParameterValue(malNodeParameterName, minutes * 60.0);
                    break;
                case DatalogParameterType.Milliseconds:
                    uint milliseconds;
                    // Milliseconds become seconds: 250 is written as 0.25.
                    if (TryGetParameter(cfgNodeParameterName, out milliseconds))
                        malNode.WriteParameterValue(malNodeParameterName, milliseconds / 1000.0);
                    break;
                // Both types share this branch and divide by one million: 1500000 is written as
                // 1.5.
                case DatalogParameterType.MegabyteToByte:
                case DatalogParameterType.Microseconds:
                    uint microseconds;
                    if (TryGetParameter(cfgNodeParameterName, out microseconds))
                        malNode.WriteParameterValue(malNodeParameterName, microseconds / 1000000.0);
                    break;
                case DatalogParameterType.PercentToDecimal:
                    double doubleRecalculate;
                    // The value read is multiplied by 100: 0.25 is written as 25.0.
                    if (TryGetParameter(cfgNodeParameterName, out doubleRecalculate))
                        malNode.WriteParameterValue(malNodeParameterName, doubleRecalculate * 100.0);
                    break;
                case DatalogParameterType.Bool:
                    int boolValue;
                    // Only 1 gives true; any other integer gives false.
                    if (TryGetParameter(cfgNodeParameterName, out boolValue))
                        malNode.WriteParameterValue(malNodeParameterName, boolValue == 1);
                    break;
                case DatalogParameterType.InvertedBool:
                    int boolInvertValue;
                    // Inverse of Bool: 1 gives false and any other integer gives true.
                    if (TryGetParameter(cfgNodeParameterName, out boolInvertValue))
                        malNode.WriteParameterValue(malNodeParameterName, !(boolInvertValue == 1));
                    break;
                case DatalogParameterType.YesNo:
                    string stringValueYesNo;
                    // Compares case-insensitively: Yes or YES give true, and any other text gives
                    // false.
                    if (TryGetParameter(cfgNodeParameterName, out stringValueYesNo))
                        malNode.WriteParameterValue(malNodeParameterName,
                            string.Compare(stringValueYesNo, "yes", StringComparison.OrdinalIgnoreCase) == 0);
                    break;
                case DatalogParameterType.String:
                    string stringValue;
                    // Strips single quotes from both ends: 'abc' becomes abc.
                    if (TryGetParameter(cfgNodeParameterName, out stringValue))
                        malNode.WriteParameterValue(malNodeParameterName, stringValue.Trim('\''));
                    break;
                case DatalogParameterType.StringWithoutInvComma:
                    string stringValuewithoutinvcomma;
                    if (TryGetParameter(cfgNodeParameterName, out stringValuewithoutinvcomma))
                        malNode.WriteParameterValue(malNodeParameterName, stringValuewithoutinvcomma);
                    break;
                case DatalogParameterType.Byte:
                    byte byteValue;
                    if (TryGetParameter(cfgNodeParameterName, out byteValue))
                        malNode.WriteParameterValue(malNodeParameterName, byteValue);
                    break;
                case DatalogParameterType.Ushort:
                    ushort ushortValue;
                    if (TryGetParameter(cfgNodeParameterName, out ushortValue))
                        malNode.WriteParameterValue(malNodeParameterName, ushortValue);
                    break;
                case DatalogParameterType.Uint:
                    uint uintValue;
                    if (TryGetParameter(cfgNodeParameterName, out uintValue))
                        malNode.WriteParameterValue(malNodeParameterName, uintValue);
                    break;
                case DatalogParameterType.Ulong:
                    ulong ulongValue;
                    if (TryGetParameter(cfgNodeParameterName, out ulongValue))
                        malNode.WriteParameterValue(malNodeParameterName, ulongValue);
                    break;
                case DatalogParameterType.IpV4Addr:
                    string cfgValueString;
                    if (TryGetParameter(cfgNodeParameterName, out cfgValueString))
                    {
                        // Needs exactly four dot-separated parts, each in 0..255; otherwise
                        // nothing is written.
                        var stringArray = cfgValueString.Split('.');
                        if (stringArray.Length == 4)
                        {
                            var byteList = new byte[4];
                            // The first part goes to the high byte: parts 1, 2, 3, 4 give
                            // 0x01020304.
                            if (byte.TryParse(stringArray[0], out byteList[3]) &&
                                byte.TryParse(stringArray[1], out byteList[2]) &&
                                byte.TryParse(stringArray[2], out byteList[1]) &&
                                byte.TryParse(stringArray[3], out byteList[0]))
                            {
                                var resultValue = ((uint) byteList[3] << 24) +
                                                  ((uint) byteList[2] << 16) +
                                                  ((uint) byteList[1] << 8) +
                                                  byteList[0];
                                malNode.WriteParameterValue(malNodeParameterName, resultValue);
                            }
                        }
                    }

                    break;
                default:
                    return;
            }
        }
    }
}
