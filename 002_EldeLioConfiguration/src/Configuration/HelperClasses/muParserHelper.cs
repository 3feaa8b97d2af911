/*
 * Prepares and checks formula expressions whose signals are written in single quotes.
 * TermToNamespace rewrites quoted channel references and names into the namespace signal names
 * found in the node's system. ValidateExpression replaces each quoted channel name or reference
 * with a generated variable name, registers the calc tables and evaluates the result with a
 * double-typed muParser instance. It then returns either the parser's variable error text or a
 * message built from a ParserException by the error-text functions.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using muParser;
using System.Text.RegularExpressions;

namespace EldeLio.Configuration.HelperClasses
{
    public class muParserHelper
    {
        /// <summary>
        /// Only TermToNamespace uses this node, to reach the channel list of its system.
        /// </summary>
        private readonly IMalNode _malNode;

        public muParserHelper(IMalNode malNode)
        {
            _malNode = malNode;
        }

        public string TermToNamespace(string term)
        {
            // Only channels whose extension is a SignalNamespace are rewritten. The quoted
            // reference is replaced first, then the quoted name, except where it follows a colon:
            // 'Speed' is rewritten, while :'Speed' is left as is.
            foreach (IMalChannel malChannel in _malNode.MalSystem.GetChannelList().Where(x => x.Extension is SignalNamespace))
            {
                term = term.Replace("'" + malChannel.Reference + "'", ((SignalNamespace)malChannel.Extension).NamespaceSignal);
                Regex r = new Regex(string.Format("(?<!:)'{0}'", Regex.Escape(malChannel.Name)));
                term = r.Replace(term, ((SignalNamespace)malChannel.Extension).NamespaceSignal);
            }
            return term;
        }

        /// <summary>
        /// After evaluation the parser's variable error text is returned. A ParserException becomes
        /// a composed message instead, and any other exception propagates to the caller.
        /// </summary>
        public string ValidateExpression(string term, List<IMalNode> channelList, List<FormulaSyntaxConverter.Calctable> calcTables)
        {
            try
            {
                Parser parser = CreateParser(term, channelList, calcTables);
                parser.Eval();
                return parser.GetVarFactoryLastError();
            }
            catch (ParserException exc)
            {
                return ComposeErrorMessage(exc);
            }
        }

        /// <summary>
        /// Turns any name into an identifier: every character outside a-z, A-Z and 0-9 becomes an
        /// underscore, and the name's hash is appended as eight hex digits. So 'Temp 1' and
        /// 'Temp-1', which both reduce to Temp_1, still get different names unless their hashes
        /// collide.
        /// </summary>
        public static string CreateVariableName(string name)
        {
            Regex r = new Regex("[^a-zA-Z0-9]");

            return string.Format("var_{0}_{1:x8}",
                r.Replace(name, "_"),
                name.GetHashCode());
        }

        private static Parser CreateParser(string term, List<IMalNode> channelList, List<FormulaSyntaxConverter.Calctable> calcTables)
        {
            Parser parser = new Parser(Parser.EBaseType.tpDOUBLE);
            List<string> definedVariables = new List<string>();
            // Each distinct Name and Reference is defined only once, even when a node's name
            // equals its reference or another node's. Each definition also replaces that value's
            // quoted occurrences in the term.
            foreach (IMalNode node in channelList)
            {
                if (!definedVariables.Contains(node.Name))
                {
                    term = DefineVariable(parser, node.Name, term);
                    definedVariables.Add(node.Name);
                }
                if (!definedVariables.Contains(node.Reference))
                {
                    definedVariables.Add(node.Reference);
                    term = DefineVariable(parser, node.Reference, term);
                }
            }

            // Existing tables are cleared, then each table is added with all its points before the
            // expression is set.
            parser.ClearCalcTables();
            foreach (FormulaSyntaxConverter.Calctable calctable in calcTables)
            {
                parser.AddCalcTable(calctable.Name, false, false);
                foreach (FormulaSyntaxConverter.Tablepoint point in calctable.Tablepoints)
                {
                    parser.AddTablePoint(calctable.Name, point.X, point.Y);
                }
            }

            // The expression is set only after the term has been rewritten and every variable has
            // been defined.
            parser.SetExpr(term);
            parser.SetThis();

            return parser;
        }

        private static string DefineVariable(Parser parser, string variableName, string term)
        {
            var definedVariableName = CreateVariableName(variableName);
            parser.DefineFactoryVar(definedVariableName, new ParserVariable());
            return term.Replace("'" + variableName + "'", definedVariableName);
        }

        #region ErrorTextFunctions

        [ExcludeFromCodeCoverage]
        public static string ComposeErrorMessage(ParserException exc)
        {
            // Builds the error text, a colon, the offending token, the localized position phrase
            // and the position, separated by spaces.
            return ErrorCodeToString(exc.Code) + ": " + exc.Token + " " +
                FormulaErrors.foundAtPosition + " " + exc.Position;
        }

        [ExcludeFromCodeCoverage]
        private static string ErrorCodeToString(int code)
        {
            // Any code not listed maps to the undefined-error text.
            switch (code)
            {
                case (int)ErrorIds.ecUNEXPECTED_OPERATOR: return FormulaErrors.ecUNEXPECTED_OPERATOR;
                case (int)ErrorIds.ecUNASSIGNABLE_TOKEN: return FormulaErrors.ecUNASSIGNABLE_TOKEN;
                case (int)ErrorIds.ecUNEXPECTED_EOF: return FormulaErrors.ecUNEXPECTED_EOF;
                case (int)ErrorIds.ecUNEXPECTED_COMMA: return FormulaErrors.ecUNEXPECTED_COMMA;
                case (int)ErrorIds.ecUNEXPECTED_ARG: return FormulaErrors.ecUNEXPECTED_ARG;
                case (int)ErrorIds.ecUNEXPECTED_VAL: return FormulaErrors.ecUNEXPECTED_VAL;
                case (int)ErrorIds.ecUNEXPECTED_VAR: return FormulaErrors.ecUNEXPECTED_VAR;
                case (int)ErrorIds.ecUNEXPECTED_PARENS: return FormulaErrors.ecUNEXPECTED_PARENS;
                case (int)ErrorIds.ecUNEXPECTED_STR: return FormulaErrors.ecUNEXPECTED_STR;
                case (int)ErrorIds.ecSTRING_EXPECTED: return FormulaErrors.ecSTRING_EXPECTED;
                case (int)ErrorIds.ecVAL_EXPECTED: return FormulaErrors.ecVAL_EXPECTED;
                case (int)ErrorIds.ecMISSING_PARENS: return FormulaErrors.ecMISSING_PARENS;
                case (int)ErrorIds.ecUNEXPECTED_FUN: return FormulaErrors.ecUNEXPECTED_FUN;
                case (int)ErrorIds.ecUNTERMINATED_STRING: return FormulaErrors.ecUNTERMINATED_STRING;
                case (int)ErrorIds.ecTOO_MANY_PARAMS: return FormulaErrors.ecTOO_MANY_PARAMS;
                case (int)ErrorIds.ecTOO_FEW_PARAMS: return FormulaErrors.ecTOO_FEW_PARAMS;
                case (int)ErrorIds.ecOPRT_TYPE_CONFLICT: return FormulaErrors.ecOPRT_TYPE_CONFLICT;
                case (int)ErrorIds.ecSTR_RESULT: return FormulaErrors.ecSTR_RESULT;
                case (int)ErrorIds.ecINVALID_NAME: return FormulaErrors.ecINVALID_NAME;
                case (int)ErrorIds.ecBUILTIN_OVERLOAD: return FormulaErrors.ecBUILTIN_OVERLOAD;
                case (int)ErrorIds.ecINVALID_FUN_PTR: return FormulaErrors.ecINVALID_FUN_PTR;
                case (int)ErrorIds.ecINVALID_VAR_PTR: return FormulaErrors.ecINVALID_VAR_PTR;
                case (int)ErrorIds.ecEMPTY_EXPRESSION: return FormulaErrors.ecEMPTY_EXPRESSION;
                case (int)ErrorIds.ecNAME_CONFLICT: return FormulaErrors.ecNAME_CONFLICT;
                case (int)ErrorIds.ecOPT_PRI: return FormulaErrors.ecOPT_PRI;
                case (int)ErrorIds.ecDOMAIN_ERROR: return FormulaErrors.ecDOMAIN_ERROR;
                case (int)ErrorIds.ecDIV_BY_ZERO: return FormulaErrors.ecDIV_BY_ZERO;
                case (int)ErrorIds.ecGENERIC: return FormulaErrors.ecGENERIC;
                case (int)ErrorIds.ecINTERNAL_ERROR: return FormulaErrors.ecINTERNAL_ERROR;
                default: return FormulaErrors.ecUNDEFINED;
            }
        }

        #endregion
    }
}
