/*
 * Provides static helpers for IPv6 text and bytes. The helpers validate characters, group lengths
 * and group counts, and expand a shortened address to eight four-digit groups. They also cut out
 * the first four groups as the network part, convert between hex text and bytes, and compare byte
 * prefixes. The validator returns an error message, and an empty string means the address passed.
 */
using System.Text.RegularExpressions;
using EldeLio.Configuration.Properties;
using System.Linq;
using System.Globalization;

namespace EldeLio.Configuration.HelperClasses
{
    public enum IpProtocolTypes
    {
        Off = 0,
        Ipv4 = 1,
        Ipv6 = 2
    }

    public class IpProtocol
    {
        /// <summary>
        /// fieldCount ends as the number of colons plus one, and currentIndex counts digits since
        /// the last colon. An empty string is not shortened and has one field, so it fails the
        /// count check. "fe80::1" has two colons, giving 3 fields, and passes because it is
        /// shortened.
        /// </summary>
        public static string CheckIPv6Address(string newValue)
        {
            bool isShortened = newValue.Contains("::");
            int fieldCount = 1;
            int currentIndex = 0;
            for (int i = 0; i < newValue.Length; i++)
            {
                if (!Regex.IsMatch(newValue[i].ToString(), "[:0-9a-fA-F]"))
                {
                    return Resources.ErrorIpv6ValidationUsedCharacters;
                }

                if (newValue[i] == ':')
                {
                    fieldCount++;
                    currentIndex = 0;
                }
                else
                {
                    currentIndex++;
                }

                if (currentIndex > 4)
                {
                    return Resources.ErrorIpv6ValidationFieldLength;
                }
            }

            if (!isShortened && fieldCount != 8)
            {
                return Resources.ErrorIpv6ValidationFieldCountNotShortened;
            }

            // Only shortened addresses reach this check with more than eight fields, for example
            // "1:2:3:4:5:6:7::8", which has nine.
            if (fieldCount > 8)
            {
                return Resources.ErrorIpv6ValidationFieldCountMax;
            }

            return string.Empty;
        }

        /// <summary>
        /// Example: "fe80::1" splits to ["fe80","","1"]; the empty entry becomes "0000" and 8-3=5
        /// more are inserted there, giving eight groups. Padding then turns "1" into "0001". For
        /// "::1" only the first empty entry is replaced, and the second one is padded to "0000"
        /// below.
        /// </summary>
        public static string ExpandIpv6AddressIfNeeded(string ipv6Address)
        {
            var splitAddress = ipv6Address.Split(':').ToList();

            if (splitAddress.Count < 8)
            {
                int indexOfEmptyField = splitAddress.IndexOf(string.Empty);

                //Address is shortened
                if (indexOfEmptyField != -1)
                {
                    splitAddress[indexOfEmptyField] = "0000";
                    for (int i = 8 - splitAddress.Count; i > 0; i--)
                    {
                        splitAddress.Insert(indexOfEmptyField, "0000");
                    }
                }
            }

            for (int i = 0; i < splitAddress.Count; i++)
            {
                string buffer = string.Empty;
                // Builds 4-length zeros; groups already four or more digits long get no padding.
                for (int j = 4 - splitAddress[i].Length; j > 0; j--)
                {
                    buffer = buffer.Insert(0, "0");
                }

                splitAddress[i] = splitAddress[i].Insert(0, buffer);
            }

            return string.Join(":", splitAddress);
        }

        /// <summary>
        /// An expanded address has eight groups of four digits and seven colons. The first 19
        /// characters are therefore the first four groups, 4*4+3. Anything shorter than 20
        /// characters yields an empty string.
        /// </summary>
        public static string ExtractNetworkFromIpv6Address(string ipv6Address)
        {
            string address = ExpandIpv6AddressIfNeeded(ipv6Address);
            if (address.Length < 20)
            {
                return string.Empty;
            }

            return address.Substring(0, 19);
        }

        /// <summary>
        /// Each hex digit becomes a nibble: the first of a pair starts a new byte as its high half
        /// and the next is OR-ed into the low half, so "fe80" gives 0xFE, 0x80. Colons and other
        /// non-hex characters are skipped. Zeros omitted by "::" produce no bytes, so full 16-byte
        /// output needs expanded text. An odd digit count leaves the last low nibble zero.
        /// </summary>
        public static byte[] ConvertIpv6AddressToByteArray(string ipv6Address)
        {
            var byteList = new System.Collections.Generic.List<byte>();
            bool isHigh = true;
            foreach (char item in ipv6Address)
            {
                string number = item.ToString();
                if (Regex.IsMatch(number, "[0-9a-fA-F]"))
                {
                    byte temp = byte.Parse(number, NumberStyles.HexNumber);
                    if (isHigh)
                    {
                        temp = (byte)(temp << 4);
                        byteList.Add(temp);
                    }
                    else
                    {
                        byteList[byteList.Count - 1] |= temp;
                    }

                    isHigh = !isHigh;
                }
            }

            return byteList.ToArray();
        }

        /// <summary>
        /// Every two bytes form one group of lowercase two-digit hex, with a colon before each even
        /// index after 0. For example {0xFE,0x80,0x00,0x01} gives "fe80:0001"; the result is never
        /// shortened.
        /// </summary>
        public static string ConvertIpv6AddressToString(byte[] ipv6Address)
        {
            string result = string.Empty;
            for (int i = 0; i < ipv6Address.Length; i++)
            {
                if (i % 2 == 0 && i != 0)
                {
                    result += ":";
                }
                result += $"{ipv6Address[i]:x2}";
            }

            return result;
        }

        /// <summary>
        /// Only the overlapping length is compared, so a shorter list matching the start of a
        /// longer one counts as equal, and an empty list matches anything.
        /// </summary>
        public static bool CompareNetAddress(System.Collections.Generic.IReadOnlyList<byte> net1, System.Collections.Generic.IReadOnlyList<byte> net2)
        {
            for (var i = 0; i < net1.Count && i < net2.Count; i++)
            {
                if (net1[i] != net2[i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
