using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CALVETIX.Shared.Base.ErrorHandling;

namespace CALVETIX.Export.CanDB
{
    internal static class CanDbOutputHelpers
    {
        internal const int BITWIDTH_MAX_8 = 8;
        internal const int BITWIDTH_MAX_16 = 16;
        internal const int BITWIDTH_MAX_32 = 32;
        internal const int BITWIDTH_MAX_64 = 64;
        /// <summary>
        /// Largest 11-bit standard identifier (0x7FF); GetAdjustedCanID rejects standard messages
        /// above it.
        /// </summary>
        internal const uint CAN_MAX_MESSAGE_ID = 2047;
        /// <summary>
        /// Bit 31 marks an extended identifier in the numeric ID; CanMessage.extendedIdBit uses the
        /// same value.
        /// </summary>
        internal const uint CAN_MSG_EXTENDED_ID_FLAG_MASK = 0x80000000;
        internal const int VALUETAB_RANGE_UPPER_LIMIT = 5000;

        private static readonly Dictionary<string, string> Umlaute = new Dictionary<string, string> {
            {"ä", "ae"},
            {"ö", "oe"},
            {"ü", "ue"},
            {"Ä", "Ae"},
            {"Ö", "Oe"},
            {"Ü", "Ue"}
        };

        /// <summary>
        /// Returns the CAN msg identifier string value by adding the msg 
        /// extended Id, when the msg is marked as extended CAN msg
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static string GetAdjustedCanID(CanMessage msg)
        {
            if (msg.IsExtended)
            {
                // Extended IDs skip the 2047 limit. Example: 0x123 becomes 0x80000123, written as
                // "2147483939"; an ID that already carries bit 31 is unchanged.
                return (msg.CanID | CAN_MSG_EXTENDED_ID_FLAG_MASK).ToString();
            }
            else
            {
                if (msg.CanID > CAN_MAX_MESSAGE_ID)
                {
                    throw new ExtendedApplicationException(ErrorCode.CanDatabaseInvalidBitPosition)
                        .AddInfo(AddInfoKey.CanId, msg.CanID);
                }
                else
                {
                    return msg.CanID.ToString();
                }
            }
        }

        /// <summary>
        /// Order matters: spaces and umlauts are converted before the final pass turns every
        /// remaining non-alphanumeric character into "_", otherwise "ä" would end as "_" instead of
        /// "ae". A leading digit or umlaut triggers the prefix, so "1st Wert ä" gives
        /// "C_1st_Wert_ae".
        /// </summary>
        public static string GetConformIdentifier(string identifier)
        {
            var id = identifier.Replace(' ','_');
            Regex nameRegEx = new Regex(@"^[a-zA-Z]");
            if (!nameRegEx.Match(id).Success)
            {
                id = "C_" + id; // prepend char
            }

            id = ReplaceUmlaute(id);
            
            id = ReplaceToUnderscore(id);

            return id;
        }

        /// <summary>
        /// Replaces Umlauts (if present) in input string according basic replacement definitions and return.
        /// </summary>
        /// <param name="input">string which may contain Umlaut chars.</param>
        /// <returns></returns>
        public static string ReplaceUmlaute(string input)
        {
            // The pairs do not overlap, so dictionary order does not change the result. Characters
            // not listed, such as "ß", become "_" later.
            foreach (KeyValuePair<string, string> umlaut in Umlaute)
            {
                input = input.Replace(umlaut.Key, umlaut.Value);
            }
            return input;
        }

        /// <summary>
        /// replaces all invalid identifier chars with underscore.
        /// </summary>
        /// <param name="input">input string.</param>
        /// <returns>Identifier string.</returns>
        private static string ReplaceToUnderscore(string input)
        {
            var regEx = new Regex("[^a-zA-Z_0-9]");
            input = regEx.Replace(input, "_");
            return input;
        }


        /// <summary>
        /// Returns the bit length of the given data type
        /// </summary>
        /// <param name="canDBDataType"></param>
        /// <returns></returns>
        public static Byte GetBitLength(DataType canDBDataType)
        {
            // Signed and unsigned types of the same width share one length; any other DataType
            // throws NotImplementedException.
            switch (canDBDataType)
            {
                case DataType.UInt8:
                    return BITWIDTH_MAX_8;
                case DataType.UInt16:
                    return BITWIDTH_MAX_16;
                case DataType.UInt32:
                    return BITWIDTH_MAX_32;
                case DataType.UInt64:
                    return BITWIDTH_MAX_64;
                case DataType.SInt8:
                    return BITWIDTH_MAX_8;
                case DataType.SInt16:
                    return BITWIDTH_MAX_16;
                case DataType.SInt32:
                    return BITWIDTH_MAX_32;
                case DataType.SInt64:
                    return BITWIDTH_MAX_64;
                case DataType.Float32:
                    return BITWIDTH_MAX_32;
                case DataType.Float64:
                    return BITWIDTH_MAX_64;
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
