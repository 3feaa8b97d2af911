// Stand-in for muParser's ParserException and error codes (namespace muParser) as the plug-in's formula check uses them.
using System;

namespace muParser
{
    // Thrown by the stand-in parser with the error that the muparser library reports.
    public class ParserException : Exception
    {
        public ParserException(string message, int code, string token, int position)
            : base(message)
        {
            Code = code;
            Token = token;
            Position = position;
        }

        public int Code { get; }

        public string Token { get; }

        public int Position { get; }
    }

    // The codes of muParser's EErrorCodes (ecUNEXPECTED_COMMA is the older name of ecUNEXPECTED_ARG_SEP).
    public enum ErrorIds
    {
        ecUNEXPECTED_OPERATOR = 0,
        ecUNASSIGNABLE_TOKEN = 1,
        ecUNEXPECTED_EOF = 2,
        ecUNEXPECTED_COMMA = 3,
        ecUNEXPECTED_ARG = 4,
        ecUNEXPECTED_VAL = 5,
        ecUNEXPECTED_VAR = 6,
        ecUNEXPECTED_PARENS = 7,
        ecUNEXPECTED_STR = 8,
        ecSTRING_EXPECTED = 9,
        ecVAL_EXPECTED = 10,
        ecMISSING_PARENS = 11,
        ecUNEXPECTED_FUN = 12,
        ecUNTERMINATED_STRING = 13,
        ecTOO_MANY_PARAMS = 14,
        ecTOO_FEW_PARAMS = 15,
        ecOPRT_TYPE_CONFLICT = 16,
        ecSTR_RESULT = 17,
        ecINVALID_NAME = 18,
        ecBUILTIN_OVERLOAD = 22,
        ecINVALID_FUN_PTR = 23,
        ecINVALID_VAR_PTR = 24,
        ecEMPTY_EXPRESSION = 25,
        ecNAME_CONFLICT = 26,
        ecOPT_PRI = 27,
        ecDOMAIN_ERROR = 28,
        ecDIV_BY_ZERO = 29,
        ecGENERIC = 30,
        ecINTERNAL_ERROR = 39
    }
}
