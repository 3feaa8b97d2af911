/*
 * Holds lookup tables that pair each supported datalog formula token with its expected counterpart
 * in the converter's syntax, plus a stub element, for the formula converter tests. In every
 * two-column table, index 0 of a row is the source text and index 1 is the expected output. The
 * tables are split by kind of token: infix operators, functions, format-style suffix functions,
 * plain numeric constants, named constants and table-lookup names. FormulaElementStub lets a test
 * create a formula element whose classification methods return whatever flags it chooses.
 */
using EldeLio.Configuration.HelperClasses;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
    /*
     * Collects tests for the formula converter
     */
    public partial class FormulaConverterTests
    {
        /** Define for each supported operation / function / constant a mapping 
         * from the expression given in the datalog formula syntax to an equivalent
         * expression in our syntax
         */
        private static readonly string[][] basicArithmetic = {
            new[] {" = " , " == "},
            new[] {" == ", " == "},
            new[] {" != ", " != "},
            new[] {" <> ", " != "},
            new[] {" < " , " < "},
            new[] {" <= ", " <= "},
            new[] {" > " , " > "},
            new[] {" >= ", " >= "},
            new[] {" + " , " + "},
            new[] {" - " , " - "},
            new[] {" * " , " * "},
            new[] {" / " , " / "},
            new[] {" AND ", " and "},
            new[] {" OR ", " or "},
            new[] {" XOR ", " xor "},
            new[] {" != ", " != "},
        };

        /// <summary>
        /// Each source text is an operator symbol or keyword that maps to a named function in the
        /// converter's syntax, so ^ becomes pow and both % and MOD become fmod.
        /// </summary>
        private static readonly string[][] function11 = {
            new[] {"^"    , "pow"},
            new[] {"<<"   , "shl"},
            new[] {">>"   , "shr"},
            new[] {"SHL"  , "shl"},
            new[] {"SHR"  , "shr"},
            new[] {"%"    , "fmod"},
            new[] {"MOD"  , "fmod"},
            new[] {"ANDB" , "bit_and"},
            new[] {"ORB"  , "bit_or"},
            new[] {"XORB" , "bit_xor"},
        };

        /// <summary>
        /// Several rows rename rather than lowercase, for example DIFF to stddiff, ROUND to rint
        /// and PREV to delay, and some source names such as asinh are already lowercase. MEAN here
        /// maps to movingavg, while in function01s it maps to a suffix form.
        /// </summary>
        private static readonly string[][] function01 = {
            new[] {"ABS"  , "abs"},
            new[] {"ACOS" , "acos"},
            new[] {"ASIN" , "asin"},
            new[] {"ATAN" , "atan"},
            new[] {"COS"  , "cos"},
            new[] {"SIN"  , "sin"},
            new[] {"TAN"  , "tan"},
            new[] {"COSH" , "cosh"},
            new[] {"SINH" , "sinh"},
            new[] {"TANH" , "tanh"},
            new[] {"NOTB" , "bit_not"},
            new[] {"CEIL" , "ceil"},
            new[] {"FLOOR" , "floor"},
            new[] {"TFF" , "tff"},
            new[] {"DIFF" , "stddiff"},
            new[] {"EDGE_POS" , "edge_pos"},
            new[] {"EDGE_NEG" , "edge_neg"},
            new[] {"EXP" , "exp"},
            new[] {"INT_ADD" , "sampleint_add"},
            new[] {"INT_UP" , "sampleint"},
            new[] {"INT" , "sampleint_up"},
            new[] {"LN" , "ln"},
            new[] {"LOG" , "log10"},
            new[] {"TIME" , "time"},
            new[] {"ROUND" , "rint"},
            new[] {"SIGN" , "sign"},
            new[] {"SQRT" , "sqrt"},
            new[] {"TESTMASK" , "test_mask"},
            new[] {"asinh" , "asinh"},
            new[] {"acosh" , "acosh"},
            new[] {"atanh" , "atanh"},
            new[] {"log2" , "log2"},
            new[] {"int_std" , "stdint"},
            new[] {"truesamples" , "truesamples"},
            new[] {"PREV" , "delay"},
            new[] {"MEAN" , "movingavg"},
        };

        /// <summary>
        /// MAJOR and MINOR map to max and min here, while MAX and MIN in function01s become
        /// suffixes on the operand instead.
        /// </summary>
        private static readonly string[][] function02 = {
            new[] {"COUNT" , "count"},
            new[] {"DFF" , "dff"},
            new[] {"MAJOR" , "max"},
            new[] {"MINOR" , "min"},
            new[] {"MF" , "mf"},
            new[] {"TESTBIT" , "test_bit"},
            new[] {"TESTMASKS" , "test_masks"},
            new[] {"TIMEDIFF" , "timediff"},
            new[] {"TIMER" , "timer"},
        };

        /// <summary>
        /// MF also appears in function02 with the target mf, so the source name alone does not
        /// decide the output; the table that is consulted does.
        /// </summary>
        private static readonly string[][] function03 = {
            new[] {"IF" , "if"},
            new[] {"MF" , "mfr"}
        };

        /// <summary>
        /// Each target is a composite format string with a {0} placeholder for the operand, so
        /// formatting "{0}.max" with x gives x.max, and IS_NOVALUE with a gives (a!=a).
        /// </summary>
        private static readonly string[][] function01s = {
            new[] {"IS_NOVALUE" , "({0}!={0})"},
            new[] {"MAX" , "{0}.max"},
            new[] {"MIN" , "{0}.min"},
            new[] {"MEAN" , "{0}.avg"},
        };
 
        /*
         * don't use .#VALUES or .#DIN or similiar
         * since the special suffixes would change the outcome
         */
        private static readonly string[] constants = {
            "0", "15", "-93", "1.42", "-59.1523", "1.1235E-123", "1.823259123E+16"
        };
        
        /// <summary>
        /// Named constants used as operands map to names with a leading underscore, so PI becomes
        /// _pi and e becomes _e.
        /// </summary>
        private static readonly string[][] specialOperands = {
            new[] {"PI", "_pi"},
            new[] {"e", "_e"}
        };

        /// <summary>
        /// A single column of names with no paired target, unlike the other tables.
        /// </summary>
        private static readonly string[] linOperations = {
            "LIN", "lin_tab", "lin_ext", "lin_int_ext"
        };

        /*
         * A simple stub for instantiating FormulaElement
         */
        private class FormulaElementStub : FormulaSyntaxConverter.FormulaElement
        {
            /// <summary>
            /// With the defaults, every predicate except
            /// IsFunctionWithPrecedingAndFollowingArgument returns true. Passing false makes those
            /// same predicates return false.
            /// </summary>
            public FormulaElementStub(bool isEverything = true, string text = "")
            {
                isElementGroup = isEverything;
                isBracketStatement = isEverything;
                isOperand = isEverything;
                isWrappedOperand = isEverything;
                isFunction = isEverything;
                isFunctionWithVariableArgumentCount = isEverything;
                isBracketOpen = isEverything;
                isBracketClose = isEverything;
                isArgumentSeparator = isEverything;
                isMathOperator = isEverything;
                // The text argument is stored in the inherited _ipe. It is the only constructor
                // input besides the flag.
                _ipe = text;
            }
            /// <summary>
            /// Each auto-property backs one override below, so a test can change a single
            /// classification after construction and the matching Is method reports the new value
            /// at once.
            /// </summary>
            public bool isElementGroup { get; set; }
            public bool isBracketStatement { get; set; }
            public bool isOperand { get; set; }
            public bool isWrappedOperand { get; set; }
            public bool isFunction { get; set; }
            public bool isFunctionWithVariableArgumentCount { get; set; }
            /// <summary>
            /// The constructor does not set this property, so it keeps its default of false unless
            /// a test assigns it.
            /// </summary>
            public bool isFunctionWithPrecedingAndFollowingArgument { get; set; }
            public bool isBracketOpen { get; set; }
            public bool isBracketClose { get; set; }
            public bool isArgumentSeparator { get; set; }
            public bool isMathOperator { get; set; }
            /// <summary>
            /// These overrides only return their properties; none of them looks at the element's
            /// text.
            /// </summary>
            public override bool IsElementGroup() { return isElementGroup; }
            public override bool IsBracketStatement() { return isBracketStatement; }
            public override bool IsOperand() { return isOperand; }
            public override bool IsWrappedOperand() { return isWrappedOperand; }
            public override bool IsFunction() { return isFunction; }
            public override bool IsFunctionWithVariableArgumentCount() { return isFunctionWithVariableArgumentCount; }
            public override bool IsFunctionWithPrecedingAndFollowingArgument() { return isFunctionWithPrecedingAndFollowingArgument; }
            public override bool IsBracketOpen() { return isBracketOpen; }
            public override bool IsBracketClose() { return isBracketClose; }
            public override bool IsArgumentSeparator() { return isArgumentSeparator; }
            public override bool IsMathOperator() { return isMathOperator; }
        }
    }
}
