/*
 * Translates a formula written in IPE syntax into CTC+ syntax in three stages, all run once by the
 * constructor. DoParse lexes the input into a flat list of FormulaElement tokens through
 * ParseNextElement. GetLevelOneElements then folds that list into a tree: each bracket pair
 * becomes a FormulaElementGroup, and each function token receives its argument subtrees. Finally
 * every top-level node renders itself with ConvertToCTC, filling its CTC+ template with its
 * children's output. The flat list in _formulaElements is shared state: the lexer reads it back to
 * tell a negative number from subtraction and to upgrade MF to MFR, and its tokens later become
 * the tree nodes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace EldeLio.Configuration.HelperClasses
{
    /// <summary>
    /// Holds one converted formula; the IPE input and the CTC+ result are both fixed at
    /// construction and only readable afterwards. The nested element classes form a hierarchy in
    /// which each leaf class supplies its CTC+ template, while intermediate bases answer the
    /// category and argument-count queries that drive the tree builder.
    /// </summary>
    public class FormulaConversion
    {
        /// <summary>
        /// Selects the variable delimiter returned by GetVariablePrePostFix: CTC gives a single
        /// quote, IPE gives a double quote.
        /// </summary>
        public enum Env
        {
            IPE,
            CTC
        }

        /// <summary>
        /// Base of all value tokens; its only behaviour is answering true to IsOperand. The tree
        /// builder checks this when it picks the left value of an infix function or accepts a
        /// single value as the right one.
        /// </summary>
        private class FormulaOperand : FormulaElement
        {
            protected FormulaOperand(string ctcString)
                : base(ctcString)
            {
            }

            public override bool IsOperand()
            {
                return true;
            }
        }

        /// <summary>
        /// Numeric constant; having no children, it renders as exactly the text handed to the base
        /// constructor.
        /// </summary>
        private class OperandConstantDouble : FormulaOperand
        {
            /// <summary>
            /// Lets subclasses pass a symbolic name instead of a formatted number, as the pi and
            /// Euler constants below do.
            /// </summary>
            protected OperandConstantDouble(string constantName)
                : base(constantName)
            {
            }

            /// <summary>
            /// Formats with the invariant culture so the output always uses a dot as decimal mark,
            /// whatever the machine's locale. For example, the IPE literal 1,5 is parsed to the
            /// double 1.5 and renders as 1.5.
            /// </summary>
            public OperandConstantDouble(double value)
                : base(value.ToString(CultureInfo.InvariantCulture))
            {
            }
        }

        /// <summary>
        /// Created by the lexer for the keyword PI and rendered as _pi.
        /// </summary>
        private class OperandConstantDoublePi : OperandConstantDouble
        {
            public OperandConstantDoublePi() : base("_pi")
            {
            }
        }

        /// <summary>
        /// Created for a lowercase e at the start of a token and rendered as _e. An e that directly
        /// follows digits is read as an exponent marker instead and never reaches this class.
        /// </summary>
        private class OperandConstantDoubleEulersNumber : OperandConstantDouble
        {
            public OperandConstantDoubleEulersNumber() : base("_e")
            {
            }
        }

        /// <summary>
        /// Receives the name found between double quotes in the IPE input and stores it in CTC+
        /// quoting, so the IPE variable "speed" renders as 'speed'.
        /// </summary>
        private class OperandVariableDouble : FormulaOperand
        {
            public OperandVariableDouble(string name) : base(WrapVariableCTC(name))
            {
            }
        }

        /// <summary>
        /// Base of every token that is not a value: brackets, the separator, infix operators and
        /// functions. Only IsOperator is overridden here; argument counts stay zero unless a
        /// function base below overrides them.
        /// </summary>
        private class FormulaOperator : FormulaElement
        {
            protected FormulaOperator(string ctcString)
                : base(ctcString)
            {
            }

            public override bool IsOperator()
            {
                return true;
            }
        }

        /// <summary>
        /// Lexed from an opening bracket. GetBracketStatement and
        /// GetFunctionStatementWithFollowingArguments count nesting depth through IsBracketOpen,
        /// and FormulaElementGroup creates fresh instances of it when it wraps a bracketed group.
        /// </summary>
        private class OperatorBracketOpen : FormulaOperator
        {
            public OperatorBracketOpen() : base("(")
            {
            }

            public override bool IsBracketOpen()
            {
                return true;
            }
        }

        /// <summary>
        /// Lexed from a closing bracket; its IsBracketClose answer lowers the depth counters that
        /// locate a matching pair.
        /// </summary>
        private class OperatorBracketClose : FormulaOperator
        {
            public OperatorBracketClose() : base(")")
            {
            }

            public override bool IsBracketClose()
            {
                return true;
            }
        }

        /// <summary>
        /// Lexed from the IPE argument separator ';', with ',' as its template. At depth one inside
        /// a prefix function's brackets it is removed and only marks where one argument ends and
        /// the next begins.
        /// </summary>
        private class OperatorSeparator : FormulaOperator
        {
            public OperatorSeparator() : base(",")
            {
            }

            public override bool IsSeparator()
            {
                return true;
            }
        }

        /// <summary>
        /// Infix operators stay where they are in the token sequence and render as leaves. The
        /// spaces in their templates explain why 2+3 comes out as 2 + 3.
        /// </summary>
        private class OperatorBasicArithmetic : FormulaOperator
        {
            protected OperatorBasicArithmetic(string ctcString) : base(ctcString)
            {
            }
        }

        // Optional functions

        private class OperatorEqual : OperatorBasicArithmetic
        {
            /// <summary>
            /// Created for both a single = and a double ==.
            /// </summary>
            public OperatorEqual() : base(" == ")
            {
            }
        }

        /// <summary>
        /// Created for both != and &lt;&gt;.
        /// </summary>
        private class OperatorUnequal : OperatorBasicArithmetic
        {
            public OperatorUnequal() : base(" != ")
            {
            }
        }

        /// <summary>
        /// Created for a plain &lt;, that is one not followed by =, &gt; or &lt;.
        /// </summary>
        private class OperatorLess : OperatorBasicArithmetic
        {
            public OperatorLess() : base(" < ")
            {
            }
        }

        /// <summary>
        /// Created for &lt;=.
        /// </summary>
        private class OperatorLessOrEqual : OperatorBasicArithmetic
        {
            public OperatorLessOrEqual() : base(" <= ")
            {
            }
        }

        /// <summary>
        /// Created for a plain &gt;, that is one not followed by = or &gt;.
        /// </summary>
        private class OperatorLarger : OperatorBasicArithmetic
        {
            public OperatorLarger() : base(" > ")
            {
            }
        }

        /// <summary>
        /// Created for &gt;=.
        /// </summary>
        private class OperatorLargerOrEqual : OperatorBasicArithmetic
        {
            public OperatorLargerOrEqual() : base(" >= ")
            {
            }
        }

        /// <summary>
        /// Created for every +. Unlike a minus, a plus is never folded into a following number, so
        /// +5 at the start renders as an operator followed by 5.
        /// </summary>
        private class OperatorAdd : OperatorBasicArithmetic
        {
            public OperatorAdd() : base(" + ")
            {
            }
        }

        /// <summary>
        /// Created for a minus that follows a value or a closing bracket, or that is not followed
        /// by a digit. In every other case the lexer makes the minus part of a negative number
        /// literal.
        /// </summary>
        private class OperatorSubtract : OperatorBasicArithmetic
        {
            public OperatorSubtract() : base(" - ")
            {
            }
        }

        /// <summary>
        /// Created for *.
        /// </summary>
        private class OperatorMultiply : OperatorBasicArithmetic
        {
            public OperatorMultiply() : base(" * ")
            {
            }
        }

        /// <summary>
        /// Created for /.
        /// </summary>
        private class OperatorDivide : OperatorBasicArithmetic
        {
            public OperatorDivide() : base(" / ")
            {
            }
        }

        /// <summary>
        /// Created for the keyword AND when no B follows; ANDB is the bitwise form.
        /// </summary>
        private class OperatorAnd : OperatorBasicArithmetic
        {
            public OperatorAnd() : base(" and ")
            {
            }
        }

        /// <summary>
        /// Created for the keyword OR when no B follows.
        /// </summary>
        private class OperatorOr : OperatorBasicArithmetic
        {
            public OperatorOr() : base(" or ")
            {
            }
        }

        /// <summary>
        /// Created for the keyword XOR when no B follows.
        /// </summary>
        private class OperatorXor : OperatorBasicArithmetic
        {
            public OperatorXor() : base(" xor ")
            {
            }
        }

        /// <summary>
        /// Functions render by passing their children's output as string.Format arguments to the
        /// template. The placeholders must therefore line up with the argument count declared by
        /// the intermediate base: a placeholder index beyond the child count makes string.Format
        /// throw.
        /// </summary>
        private class OperatorFunction : FormulaOperator
        {
            protected OperatorFunction(string ctcString) : base(ctcString)
            {
            }
        }

        // 1 preceding argument -> 1 following argument

        private class OperatorFunction1Pre1Fol : OperatorFunction
        {
            /// <summary>
            /// Infix operators that render as two-argument functions. The tree builder pulls the
            /// nearest value out of the part of the level already built and takes the value, group
            /// or prefix call right after the token, so {0} is the left operand and {1} the right
            /// one.
            /// </summary>
            protected OperatorFunction1Pre1Fol(string ctcString) : base(ctcString)
            {
            }

            public override int IncludesPrecedingArguments()
            {
                return 1;
            }

            public override int IncludesFollowingArguments()
            {
                return 1;
            }
        }

        /// <summary>
        /// Created for ^. It groups from the left because the left operand comes from what has
        /// already been built, so 2^3^2 becomes pow(pow(2,3),2).
        /// </summary>
        private class OperatorRaise : OperatorFunction1Pre1Fol
        {
            public OperatorRaise() : base("pow({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for both SHL and &lt;&lt;.
        /// </summary>
        private class OperatorShiftLeft : OperatorFunction1Pre1Fol
        {
            public OperatorShiftLeft() : base("shl({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for both SHR and &gt;&gt;.
        /// </summary>
        private class OperatorShiftRight : OperatorFunction1Pre1Fol
        {
            public OperatorShiftRight() : base("shr({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for both MOD and %.
        /// </summary>
        private class OperatorModulo : OperatorFunction1Pre1Fol
        {
            public OperatorModulo() : base("fmod({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword ANDB.
        /// </summary>
        private class OperatorAndB : OperatorFunction1Pre1Fol
        {
            public OperatorAndB() : base("bit_and({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword ORB.
        /// </summary>
        private class OperatorOrB : OperatorFunction1Pre1Fol
        {
            public OperatorOrB() : base("bit_or({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword XORB.
        /// </summary>
        private class OperatorXorB : OperatorFunction1Pre1Fol
        {
            public OperatorXorB() : base("bit_xor({0},{1})")
            {
            }
        }

        // 1 following argument

        private class OperatorFunction1Fol : OperatorFunction
        {
            /// <summary>
            /// Prefix functions with one bracketed argument, e.g. SQRT("x") renders as sqrt('x'). A
            /// function not directly followed by an opening bracket fails in the tree builder with
            /// an empty-argument exception.
            /// </summary>
            protected OperatorFunction1Fol(string ctcString) : base(ctcString)
            {
            }

            public override int IncludesFollowingArguments()
            {
                return 1;
            }
        }

        /// <summary>
        /// Created for ABS.
        /// </summary>
        private class OperatorAbs : OperatorFunction1Fol
        {
            public OperatorAbs() : base("abs({0})")
            {
            }
        }

        /// <summary>
        /// Created for ACOS when no H follows.
        /// </summary>
        private class OperatorACosine : OperatorFunction1Fol
        {
            public OperatorACosine() : base("acos({0})")
            {
            }
        }

        /// <summary>
        /// Created for ACOSH.
        /// </summary>
        private class OperatorACosineH : OperatorFunction1Fol
        {
            public OperatorACosineH() : base("acosh({0})")
            {
            }
        }

        /// <summary>
        /// Created for ASIN when no H follows.
        /// </summary>
        private class OperatorASine : OperatorFunction1Fol
        {
            public OperatorASine() : base("asin({0})")
            {
            }
        }

        /// <summary>
        /// Created for ASINH.
        /// </summary>
        private class OperatorASineH : OperatorFunction1Fol
        {
            public OperatorASineH() : base("asinh({0})")
            {
            }
        }

        /// <summary>
        /// Created for ATAN when no H follows.
        /// </summary>
        private class OperatorATangens : OperatorFunction1Fol
        {
            public OperatorATangens() : base("atan({0})")
            {
            }
        }

        /// <summary>
        /// Created for ATANH.
        /// </summary>
        private class OperatorATangensH : OperatorFunction1Fol
        {
            public OperatorATangensH() : base("atanh({0})")
            {
            }
        }

        /// <summary>
        /// Created for COS when no H follows.
        /// </summary>
        private class OperatorCosine : OperatorFunction1Fol
        {
            public OperatorCosine() : base("cos({0})")
            {
            }
        }

        /// <summary>
        /// Created for SIN when no H follows.
        /// </summary>
        private class OperatorSine : OperatorFunction1Fol
        {
            public OperatorSine() : base("sin({0})")
            {
            }
        }

        /// <summary>
        /// Created for TAN when no H follows.
        /// </summary>
        private class OperatorTangens : OperatorFunction1Fol
        {
            public OperatorTangens() : base("tan({0})")
            {
            }
        }

        /// <summary>
        /// Created for COSH.
        /// </summary>
        private class OperatorCosineH : OperatorFunction1Fol
        {
            public OperatorCosineH() : base("cosh({0})")
            {
            }
        }

        /// <summary>
        /// Created for SINH.
        /// </summary>
        private class OperatorSineH : OperatorFunction1Fol
        {
            public OperatorSineH() : base("sinh({0})")
            {
            }
        }

        /// <summary>
        /// Created for TANH.
        /// </summary>
        private class OperatorTangensH : OperatorFunction1Fol
        {
            public OperatorTangensH() : base("tanh({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword NOTB.
        /// </summary>
        private class OperatorNotB : OperatorFunction1Fol
        {
            public OperatorNotB() : base("bit_not({0})")
            {
            }
        }

        /// <summary>
        /// Created for CEIL.
        /// </summary>
        private class OperatorCeil : OperatorFunction1Fol
        {
            public OperatorCeil() : base("ceil({0})")
            {
            }
        }

        /// <summary>
        /// Created for FLOOR.
        /// </summary>
        private class OperatorFloor : OperatorFunction1Fol
        {
            public OperatorFloor() : base("floor({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword TFF.
        /// </summary>
        private class OperatorFlipFlopT : OperatorFunction1Fol
        {
            public OperatorFlipFlopT() : base("tff({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword DIFF.
        /// </summary>
        private class OperatorDifferential : OperatorFunction1Fol
        {
            public OperatorDifferential() : base("stddiff({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword EDGE_NEG.
        /// </summary>
        private class OperatorNegEdge : OperatorFunction1Fol
        {
            public OperatorNegEdge() : base("edge_neg({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword EDGE_POS.
        /// </summary>
        private class OperatorPosEdge : OperatorFunction1Fol
        {
            public OperatorPosEdge() : base("edge_pos({0})")
            {
            }
        }

        /// <summary>
        /// Created for EXP.
        /// </summary>
        private class OperatorExp : OperatorFunction1Fol
        {
            public OperatorExp() : base("exp({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword INT_ADD.
        /// </summary>
        private class OperatorAddIntegral : OperatorFunction1Fol
        {
            public OperatorAddIntegral() : base("sampleint_add({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword INT_UP; the lexer maps INT_UP here and renders it with the
        /// sampleint template.
        /// </summary>
        private class OperatorUpperIntegral : OperatorFunction1Fol
        {
            public OperatorUpperIntegral() : base("sampleint({0})")
            {
            }
        }

        /// <summary>
        /// Created for a bare INT, that is one not followed by an underscore; its template is
        /// sampleint_up.
        /// </summary>
        private class OperatorIntegral : OperatorFunction1Fol
        {
            public OperatorIntegral() : base("sampleint_up({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword INT_STD.
        /// </summary>
        private class OperatorStandardIntegral : OperatorFunction1Fol
        {
            public OperatorStandardIntegral() : base("stdint({0})")
            {
            }
        }

        /// <summary>
        /// Created for LN.
        /// </summary>
        private class OperatorLn : OperatorFunction1Fol
        {
            public OperatorLn() : base("ln({0})")
            {
            }
        }

        /// <summary>
        /// Created for LOG when no 2 follows.
        /// </summary>
        private class OperatorLog : OperatorFunction1Fol
        {
            public OperatorLog() : base("log10({0})")
            {
            }
        }

        /// <summary>
        /// Created for LOG2.
        /// </summary>
        private class OperatorLog2 : OperatorFunction1Fol
        {
            public OperatorLog2() : base("log2({0})")
            {
            }
        }

        /// <summary>
        /// Created for TIME when neither D nor R follows.
        /// </summary>
        private class OperatorTime : OperatorFunction1Fol
        {
            public OperatorTime() : base("time({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword PREV.
        /// </summary>
        private class OperatorPrev : OperatorFunction1Fol
        {
            public OperatorPrev() : base("delay({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword ROUND.
        /// </summary>
        private class OperatorRound : OperatorFunction1Fol
        {
            public OperatorRound() : base("rint({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword SIGN.
        /// </summary>
        private class OperatorSign : OperatorFunction1Fol
        {
            public OperatorSign() : base("sign({0})")
            {
            }
        }

        /// <summary>
        /// Created for SQRT.
        /// </summary>
        private class OperatorSqrt : OperatorFunction1Fol
        {
            public OperatorSqrt() : base("sqrt({0})")
            {
            }
        }

        /// <summary>
        /// Created for TESTMASK when no trailing S follows.
        /// </summary>
        private class OperatorTestmask : OperatorFunction1Fol
        {
            public OperatorTestmask() : base("test_mask({0})")
            {
            }
        }

        /// <summary>
        /// Created for the keyword TRUESAMPLES.
        /// </summary>
        private class OperatorTruesamples : OperatorFunction1Fol
        {
            public OperatorTruesamples() : base("truesamples({0})")
            {
            }
        }

        /// <summary>
        /// Created for MEAN only when the converter was constructed with meanIsMovingavg set.
        /// Unlike OperatorMean, its argument is not forced into variable quoting.
        /// </summary>
        private class OperatorMovingavg : OperatorFunction1Fol
        {
            public OperatorMovingavg() : base("movingavg({0})")
            {
            }
        }

        // 2 following arguments

        private class OperatorFunction2Fol : OperatorFunction
        {
            /// <summary>
            /// Prefix functions that need exactly two separator-delimited arguments inside their
            /// brackets. A call with any other count throws "Wrong argument count inside function
            /// bracket".
            /// </summary>
            protected OperatorFunction2Fol(string ctcString) : base(ctcString)
            {
            }

            public override int IncludesFollowingArguments()
            {
                return 2;
            }
        }

        /// <summary>
        /// Created for COUNT.
        /// </summary>
        private class OperatorCounter : OperatorFunction2Fol
        {
            public OperatorCounter() : base("count({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for DFF.
        /// </summary>
        private class OperatorFlipFlopD : OperatorFunction2Fol
        {
            public OperatorFlipFlopD() : base("dff({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for MAJOR; renders as max with two arguments, which differs from the
        /// one-argument MAX.
        /// </summary>
        private class OperatorMajor : OperatorFunction2Fol
        {
            public OperatorMajor() : base("max({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for MINOR; renders as min with two arguments, which differs from the
        /// one-argument MIN.
        /// </summary>
        private class OperatorMinor : OperatorFunction2Fol
        {
            public OperatorMinor() : base("min({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for MF. The lexer swaps it for OperatorMonoFlop3 as soon as a second separator
        /// appears at its own bracket level, so MF(a;b) renders as mf and MF(a;b;c) renders as mfr.
        /// </summary>
        private class OperatorMonoFlop2 : OperatorFunction2Fol
        {
            public OperatorMonoFlop2() : base("mf({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for TESTBIT.
        /// </summary>
        private class OperatorTestbit : OperatorFunction2Fol
        {
            public OperatorTestbit() : base("test_bit({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for TESTMASKS.
        /// </summary>
        private class OperatorTestmasks : OperatorFunction2Fol
        {
            public OperatorTestmasks() : base("test_masks({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for TIMEDIFF.
        /// </summary>
        private class OperatorTimeDiff : OperatorFunction2Fol
        {
            public OperatorTimeDiff() : base("timediff({0},{1})")
            {
            }
        }

        /// <summary>
        /// Created for TIMER.
        /// </summary>
        private class OperatorTimer : OperatorFunction2Fol
        {
            public OperatorTimer() : base("timer({0},{1})")
            {
            }
        }

        // 3 following arguments

        private class OperatorFunction3Fol : OperatorFunction
        {
            /// <summary>
            /// Prefix functions that need exactly three separator-delimited arguments.
            /// </summary>
            protected OperatorFunction3Fol(string ctcString) : base(ctcString)
            {
            }

            public override int IncludesFollowingArguments()
            {
                return 3;
            }
        }

        /// <summary>
        /// Created for IF. IF(c;a;b) renders as if(c,a,b), and each argument may be a whole
        /// expression that is kept in its own unbracketed group.
        /// </summary>
        private class OperatorIf : OperatorFunction3Fol
        {
            public OperatorIf() : base("if({0},{1},{2})")
            {
            }
        }

        /// <summary>
        /// No keyword creates this class directly; only the separator handling in ParseNextElement
        /// creates it, by replacing an MF token that turns out to have three arguments.
        /// </summary>
        private class OperatorMonoFlop3 : OperatorFunction3Fol
        {
            public OperatorMonoFlop3() : base("mfr({0},{1},{2})")
            {
            }
        }

        // 1 following argument, wrapped into rawdata

        private class OperatorFunction1FolWrapped : OperatorFunction1Fol
        {
            /// <summary>
            /// One-argument functions whose CTC+ form is a property or comparison on a variable
            /// rather than a call. ConvertToCTC therefore wraps their argument in single quotes
            /// unless it already starts and ends with one.
            /// </summary>
            protected OperatorFunction1FolWrapped(string ctcString) : base ( ctcString )
            {
            }

            public override bool WrapArgumentsAsVariables()
            {
                return true;
            }
        }

        /// <summary>
        /// Created for IS_NOVALUE. The argument is placed twice, so IS_NOVALUE("x") renders as
        /// 'x'!='x'.
        /// </summary>
        private class OperatorIsNoValue : OperatorFunction1FolWrapped
        {
            public OperatorIsNoValue() : base("{0}!={0}")
            {
            }
        }

        /// <summary>
        /// Created for MAX when the third character is X. MAX(5) renders as '5'.max because the
        /// constant's text is unquoted and gets wrapped.
        /// </summary>
        private class OperatorMax : OperatorFunction1FolWrapped
        {
            public OperatorMax() : base("{0}.max")
            {
            }
        }

        /// <summary>
        /// Created for MIN when it is not followed by O; MINO has to continue as MINOR.
        /// </summary>
        private class OperatorMin : OperatorFunction1FolWrapped
        {
            public OperatorMin() : base("{0}.min")
            {
            }
        }

        /// <summary>
        /// Created for MEAN unless meanIsMovingavg was set, in which case OperatorMovingavg is used
        /// instead; MEAN("x") renders as 'x'.avg.
        /// </summary>
        private class OperatorMean : OperatorFunction1FolWrapped
        {
            public OperatorMean() : base("{0}.avg")
            {
            }
        }

        /// <summary>
        /// Serves both as a token in the flat lexer list and as a node in the tree built from it. A
        /// node without children renders as its template. A node with children formats the template
        /// with its children's output, preceding arguments first and then following ones.
        /// </summary>
        public class FormulaElement
        {
            /// <summary>
            /// Order in which children render. Each argument setter rebuilds it from the two
            /// argument lists, while FormulaElementGroup fills it directly.
            /// </summary>
            protected List<FormulaElement> _childElements;

            /// <summary>
            /// Arguments taken from before the token; only OperatorFunction1Pre1Fol reports any,
            /// and it takes exactly one.
            /// </summary>
            protected List<FormulaElement> _precedingArguments;

            /// <summary>
            /// Arguments taken from after the token: one group per argument for prefix functions,
            /// or the single right operand for infix functions.
            /// </summary>
            protected List<FormulaElement> _followingArguments;

            /// <summary>
            /// Leaf text or string.Format template. It stays empty for groups, which render by
            /// concatenation instead.
            /// </summary>
            protected string _ctc = string.Empty;

            /// <summary>
            /// FormulaElementGroup is the only class that calls this directly, and it replaces the
            /// child list right afterwards.
            /// </summary>
            protected FormulaElement()
            {
                _childElements = new List<FormulaElement>();
                _precedingArguments = new List<FormulaElement>();
                _followingArguments = new List<FormulaElement>();
            }

            /// <summary>
            /// Every token class passes its template here. Chaining to the parameterless
            /// constructor makes sure all three lists exist before any setter reads their Count.
            /// </summary>
            protected FormulaElement(string ctcString) : this()
            {
                _ctc = ctcString;
            }

            /// <summary>
            /// The Is... queries default to false, and each is overridden in a single branch of the
            /// hierarchy. As a result, a token answers true to at most one of IsOperand,
            /// IsBracketOpen, IsBracketClose and IsSeparator.
            /// </summary>
            public virtual bool IsOperator()
            {
                return false;
            }

            public virtual bool IsOperand()
            {
                return false;
            }

            public virtual bool IsBracketOpen()
            {
                return false;
            }

            public virtual bool IsBracketClose()
            {
                return false;
            }

            public virtual bool IsSeparator()
            {
                return false;
            }

            /// <summary>
            /// True for every function class and false for infix arithmetic, brackets, the
            /// separator and operands. GetFunctionStatement uses it as its entry test.
            /// </summary>
            public bool IncludesArguments()
            {
                return IncludesPrecedingArguments() > 0 || IncludesFollowingArguments() > 0;
            }

            /// <summary>
            /// Nonzero only for OperatorFunction1Pre1Fol, which returns 1.
            /// </summary>
            public virtual int IncludesPrecedingArguments()
            {
                return 0;
            }

            /// <summary>
            /// Returns 1, 2 or 3 for the function bases and zero otherwise.
            /// GetFunctionStatementWithFollowingArguments requires exactly this many argument
            /// groups.
            /// </summary>
            public virtual int IncludesFollowingArguments()
            {
                return 0;
            }

            /// <summary>
            /// True only for OperatorFunction1FolWrapped and its subclasses; ConvertToCTC then
            /// quotes each argument's output as a variable.
            /// </summary>
            public virtual bool WrapArgumentsAsVariables()
            {
                return false;
            }

            /// <summary>
            /// A node counts as a parent as soon as it has any child. This makes function results
            /// and bracket groups acceptable left operands for infix functions, and it switches
            /// ConvertToCTC to template formatting.
            /// </summary>
            public bool IsParentElement()
            {
                return _childElements.Count > 0;
            }

            /// <summary>
            /// Replaces the preceding list and rebuilds the children from both lists. The two
            /// setters can therefore be called in either order and still produce
            /// preceding-then-following order.
            /// </summary>
            public void SetPrecedingArguments(List<FormulaElement> args)
            {
                _precedingArguments = args;

                // Rebuilding instead of appending keeps a repeated call from duplicating
                // arguments.
                _childElements = new List<FormulaElement>();
                if(_precedingArguments.Count > 0)
                    _childElements.AddRange(_precedingArguments);
                if (_followingArguments.Count > 0)
                    _childElements.AddRange(_followingArguments);
            }

            /// <summary>
            /// Performs the same rebuild as SetPrecedingArguments, so in a 1Pre1Fol template {0}
            /// always receives the left operand and {1} the right one.
            /// </summary>
            public void SetFollowingArguments(List<FormulaElement> args)
            {
                _followingArguments = args;

                _childElements = new List<FormulaElement>();
                if (_precedingArguments.Count > 0)
                    _childElements.AddRange(_precedingArguments);
                if (_followingArguments.Count > 0)
                    _childElements.AddRange(_followingArguments);
            }

            /// <summary>
            /// Recursive renderer: every child renders first, and its string then fills this node's
            /// placeholder of the same position.
            /// </summary>
            public virtual string ConvertToCTC()
            {
                // Leaves render their raw text, and so do functions whose arguments were never
                // attached.
                if (IsParentElement() == false)
                { 
                    return _ctc;
                }

                // Collecting the outputs in child order lines up entry i with placeholder {i}.
                var childElemNames = new List<string>();
                foreach (var child in _childElements)
                {
                    childElemNames.Add(child.ConvertToCTC());
                }

                // A wrapped function's argument must read as a CTC+ variable, so output that is
                // not already quoted gets single quotes.
                if (WrapArgumentsAsVariables())
                {
                    for (int i = 0; i < childElemNames.Count; i++)
                    {
                        string n = childElemNames[i];
                        // Output counts as quoted only if it both starts and ends with a single
                        // quote. For example, 'speed' is kept as it is, while 5 becomes '5'.
                        if (n.StartsWith(CTC_VARIABLE_PREPOSTFIX) == false || n.EndsWith(CTC_VARIABLE_PREPOSTFIX) == false)
                        {
                            childElemNames[i] = WrapVariableCTC(n);
                        }
                    }
                }

                // The children's strings go in as format arguments, not as format text, so any
                // braces inside them are not interpreted.
                return string.Format(_ctc, childElemNames.ToArray());
            }
        }

        /// <summary>
        /// A sequence of nodes rendered by plain concatenation. It is used for bracketed
        /// subexpressions and, without brackets, for each argument of a prefix function.
        /// </summary>
        private class FormulaElementGroup : FormulaElement
        {
            /// <summary>
            /// The given list becomes the child list itself, so with wrapInBrackets the caller's
            /// list is changed in place by the inserted bracket tokens.
            /// </summary>
            public FormulaElementGroup(List<FormulaElement> elements, bool wrapInBrackets = true)
            {
                _childElements = elements;
                if (wrapInBrackets)
                {
                    // Fresh bracket tokens are needed because the original pair was stripped while
                    // the contents were collected. They also make even an empty () group count as
                    // a parent.
                    _childElements.Insert(0, new OperatorBracketOpen());
                    _childElements.Add(new OperatorBracketClose());
                }
            }

            /// <summary>
            /// Joins the outputs with nothing in between; spacing comes only from the operator
            /// templates. For example, the children (, 1, +, 2, ) render as (1 + 2).
            /// </summary>
            public override string ConvertToCTC()
            {
                string result = string.Empty;
                foreach (var child in _childElements)
                {
                    result += child.ConvertToCTC();
                }
                return result;
            }
        }

        /// <summary>
        /// Result of lexing one token. Any value other than NO_ERROR stops DoParse at the failing
        /// token, and ConvertToCTC turns it into an exception whose message ends with the value's
        /// name.
        /// </summary>
        private enum ParseResult
        {
            NO_ERROR,
            /// <summary>
            /// A # opens a comment that needs a second # to close it.
            /// </summary>
            E_COMMENT_START_WITHOUT_END,
            /// <summary>
            /// Returned for a number with a second decimal mark or a second exponent marker, or one
            /// that double.TryParse rejects.
            /// </summary>
            E_INVALID_NUMBER, 
            /// <summary>
            /// Returned for a first character or keyword prefix the lexer does not know, including
            /// a keyword cut off by the end of the input.
            /// </summary>
            E_INVALID_PARAMETER
        }

        public enum FormulaElementCategory
        {
            Nothing,
            BracketOpen,
            BrakcetClose,
            BasicArithmetic,
            Function,
            Operand,
            Separator,
            ElementGroup
        }

        /// <summary>
        /// Double quote, which delimits variable names in IPE; the lexer reads a name up to the
        /// next one.
        /// </summary>
        private const string IPE_VARIABLE_PREPOSTFIX = "\"";

        /// <summary>
        /// ' characters are used for variables in CTC+
        /// </summary>
        private const string CTC_VARIABLE_PREPOSTFIX = "'";

        /// <summary>
        /// Maps the environment to its variable delimiter; only Env.CTC gives the single quote.
        /// </summary>
        public static string GetVariablePrePostFix(Env env)
        {
            if (env == Env.CTC)
                return CTC_VARIABLE_PREPOSTFIX;
            return IPE_VARIABLE_PREPOSTFIX;
        }

        /// <summary>
        /// Puts the same delimiter on both sides without escaping the name, so speed becomes
        /// 'speed' for CTC and "speed" for IPE.
        /// </summary>
        private static string WrapVariable(string name, Env env)
        {
            return string.Format("{0}{1}{0}", GetVariablePrePostFix(env), name);
        }
        /// <summary>
        /// Double-quote form, which is how IPE spells a variable.
        /// </summary>
        public static string WrapVariableIPE(string name)
        {
            return WrapVariable(name, Env.IPE);
        }

        /// <summary>
        /// Single-quote form; OperandVariableDouble uses it for each lexed variable name, and
        /// ConvertToCTC uses it for wrapped arguments.
        /// </summary>
        public static string WrapVariableCTC(string name)
        {
            return WrapVariable(name, Env.CTC);
        }

        /// <summary>
        /// Fixed at construction. The lexer reads it to decide whether MEAN maps to movingavg({0})
        /// or to the quoted {0}.avg form.
        /// </summary>
        private readonly bool _meanIsMovingavg;

        /// <summary>
        /// Flat token list filled by DoParse. ParseNextElement reads back into it while it is still
        /// being filled, and GetLevelOneElements turns its tokens into tree nodes.
        /// </summary>
        private List<FormulaElement> _formulaElements;

        /// <summary>
        /// The input exactly as passed to the constructor.
        /// </summary>
        public string FormulaStringIPE { get; private set; }

        /// <summary>
        /// Conversion result; it is set unless the constructor throws.
        /// </summary>
        public string FormulaStringCTC { get; private set; }
        
        /// <summary>
        /// Converting immediately means a constructed instance always holds a finished result; a
        /// formula that fails lexing or structuring makes the constructor throw instead.
        /// </summary>
        public FormulaConversion(string formulaString, bool meanIsMovingavg = false)
        {
            _meanIsMovingavg = meanIsMovingavg;
            FormulaStringIPE = formulaString;
            // Must run after FormulaStringIPE and _meanIsMovingavg are assigned, because the
            // conversion reads the first and the lexer reads the second.
            ConvertToCTC();
        }

        /// <summary>
        /// Runs the lexing and tree-building stages and joins the rendered top-level nodes. An
        /// input that is empty or contains only whitespace and comments gives an empty CTC+ string.
        /// </summary>
        private void ConvertToCTC()
        {
            // Lexing fills _formulaElements, which the structuring step below consumes.
            var result = DoParse(FormulaStringIPE);
            if (result != ParseResult.NO_ERROR)
            {
                // The enum's name ends up in the message, for example Parsing-error:
                // E_INVALID_NUMBER.
                throw new Exception("Parsing-error: " + result);
            }

            // Extract all level 1 elements
            // They are passed to the recursion which extracts all brackets and contained function parameters

            List<FormulaElement> levelOneElements = GetLevelOneElements(_formulaElements);

            // The top-level nodes are joined with nothing in between, so 2+3^2 gives the nodes 2,
            // +, pow(3,2) and the result 2 + pow(3,2).
            string resultCtcString = string.Empty;

            foreach (var ele in levelOneElements)
            {
                resultCtcString += ele.ConvertToCTC();
            }

            FormulaStringCTC = resultCtcString;
        }
        
        /// <summary>
        /// If index points at an opening bracket, collects everything up to its matching closing
        /// bracket and structures that content recursively. It returns the content as a bracketed
        /// group and moves index onto the closing bracket. It returns null for any other token, and
        /// also when no matching bracket exists, leaving index unchanged in both cases.
        /// </summary>
        private FormulaElement GetBracketStatement(IReadOnlyList<FormulaElement> elements, ref int index)
        {
            FormulaElement result = null;

            // This exception is also raised when an infix function such as ^ is the last token,
            // because its right-operand probe starts one position past the end.
            if (index < 0 || index >= elements.Count)
                throw new Exception("Index out of range");

            // Returning null lets GetLevelOneElements go on to try the function handling for this
            // token.
            if (elements[index].IsBracketOpen() == false)
                return null;

            // The bracket at index itself is the first open one.
            int openBrackets = 1;
            var subEls = new List<FormulaElement>();

            for (int i = index + 1; i < elements.Count; i++)
            {
                var ele = elements[i];
                subEls.Add(ele);

                // Depth changes after the token is added, so the matching closing bracket lands in
                // subEls and is removed below. Nested bracket pairs stay inside and are grouped by
                // the recursion.
                if (ele.IsBracketClose()) openBrackets--;
                if (ele.IsBracketOpen()) openBrackets++;

                // Depth first reaches zero exactly at the partner of the bracket at index.
                if (openBrackets == 0)
                {
                    // Remove compares by reference here, and each bracket token is its own
                    // instance, so only the matching closing bracket is dropped.
                    subEls.Remove(ele);

                    // The inner content goes through the same structuring as the top level, so
                    // (2^3) first becomes pow(2,3) and is then wrapped to (pow(2,3)).
                    subEls = GetLevelOneElements(subEls);

                    result = new FormulaElementGroup(subEls, true);
                    // Leaves index on the closing bracket; the caller's loop increment then steps
                    // past it.
                    index = i;
                    break;
                }
                else if (openBrackets < 0)
                {
                    throw new Exception("Illegal closing bracket found");
                }
            }

            return result;
        }

        /// <summary>
        /// Handles infix functions that take one value from each side, such as ^, SHL or %. The
        /// left value is removed from the partly built levelOneElements so that it appears only
        /// inside the new node. The right value is a bracket group, a prefix call or a single
        /// value, and index moves onto its last token. Returns null for anything that is not a
        /// one-before-one-after function.
        /// </summary>
        private FormulaElement GetFunctionStatementWithPrecedingAndFollowingArguments(List<FormulaElement> elements, ref int index, IList<FormulaElement> levelOneElements)
        {
            if (index < 0 || index >= elements.Count)
                throw new Exception("Index out of range");

            // Both counts are read so that anything else can be declined, letting
            // GetFunctionStatement fall back to the prefix form.
            var countPre = elements[index].IncludesPrecedingArguments();
            var countFol = elements[index].IncludesFollowingArguments();
            if(countFol != 1 || countPre != 1)
                return null;

            // The token object itself becomes the tree node; its argument lists are attached at
            // the end.
            var result = elements[index];

            var precArgs = new List<FormulaElement>();

            // Erstmal gehen wir davon aus, das die Funktionsparameter in einer Klammer übergeben werden...
            // Das Argument vor der Funktion ist der letzte Operand der der Funktion auf this-level vorher steht.

            // Search for the 1st. (And in the future eventually following) operands prior to the operator
            for (int i = levelOneElements.Count - 1; i >= 0; i--)
            {
                // Stops as soon as enough values were collected; with one preceding argument only
                // the nearest value is taken.
                if(precArgs.Count == countPre)
                    break;

                var ele = levelOneElements[i];
                // Only operands and nodes with children qualify as the left value. In 2*3^2 the
                // level built so far is 2, *, 3, so 3 is taken and the result is 2 * pow(3,2).
                if ( ele.IsOperand() || ele.IsParentElement() )
                {
                    precArgs.Add(ele);
                    // Taking the value out of the level list keeps it from rendering twice, once
                    // on its own and once inside the operator.
                    levelOneElements.Remove(ele);
                }
            }

            // Raised when nothing before the operator qualifies, for example when a formula starts
            // with ^.
            if (precArgs.Count != countPre)
                throw new Exception("Preceding argument count is wrong");

            // The 1st. (And if necessary additional) following elements (only the first one for funcs. with pre + foll. args).
            // Notice: One or more of the following args can also be a bracket which contains an element group
            var folArgs = new List<FormulaElement>();
            int b = index + 1;
            // A bracket group on the right is tried first, e.g. 2^(1+1) renders as pow(2,(1 + 1)).
            FormulaElement groupedEle = GetBracketStatement(elements, ref b);
            if (groupedEle != null)
            {
                // index jumps to the closing bracket of the right operand so the caller resumes
                // after it.
                index = b;
                folArgs.Add(groupedEle);
            }
            else
            {
                b = index + 1;
                // A prefix call on the right is consumed whole, so 2^SQRT(4) renders as
                // pow(2,sqrt(4)).
                var funcEle = GetFunctionStatementWithFollowingArguments(elements, ref b);
                if (funcEle != null)
                {
                    index = b;
                    folArgs.Add(funcEle);
                }
                else if (elements[index + 1].IsOperand())
                {
                    // A plain value such as a number, constant or variable is taken as it is. A
                    // negative literal like -3 also qualifies, because the lexer folds a minus
                    // that follows an operator into the number.
                    folArgs.Add(elements[index + 1]);
                    index = index + 1;
                }
                else
                {
                    // Any other right side, for example another infix operator or a bracket that
                    // never closes, is rejected here.
                    throw new Exception("Unknown argument element found");
                }
            }

            // The order of the two setters does not matter, because each rebuilds the children
            // from both lists.
            result.SetPrecedingArguments ( precArgs );
            result.SetFollowingArguments ( folArgs );

            return result;
        }

        /// <summary>
        /// Builds a prefix function call. It expects the function's opening bracket right after the
        /// token, splits the bracket content at depth-one separators into argument groups, and
        /// attaches them as following arguments. index ends on the closing bracket. Returns null
        /// for tokens that take preceding arguments or take no arguments at all.
        /// </summary>
        private FormulaElement GetFunctionStatementWithFollowingArguments(IReadOnlyList<FormulaElement> elements,
            ref int index)
        {
            if (index < 0 || index >= elements.Count)
                throw new Exception("Index out of range");

            var countPre = elements[index].IncludesPrecedingArguments();
            var countFol = elements[index].IncludesFollowingArguments();
            // Declines infix functions and non-functions so the callers can fall back to other
            // handling.
            if (countPre != 0 || countFol <= 0)
                return null;

            // The token object itself becomes the call node.
            var result = elements[index];

            // Depth is counted relative to the function: 1 inside its own brackets, more inside
            // nested ones, and 0 once its closing bracket is reached.
            int bracketDepth = 0;
            int argCount = 0;

            var argGroups = new List<FormulaElement>();

            var subEls = new List<FormulaElement>();

            // Every token after the function is collected into subEls up to the next argument
            // boundary. The function's own brackets and separators are then stripped out of what
            // was collected.
            for (int i = index + 1; i < elements.Count; i++)
            {
                var ele = elements[i];
                subEls.Add(ele);

                // Depth is updated before the checks, so the function's opening bracket already
                // counts as depth 1 and its closing bracket as depth 0.
                if (ele.IsBracketClose()) bracketDepth--;
                if (ele.IsBracketOpen()) bracketDepth++;

                // Only separators at depth one split this function's arguments. Separators of
                // nested calls stay in subEls and are handled when that argument is structured.
                if (bracketDepth == 1)
                {
                    if (ele.IsSeparator())
                    {
                        subEls.Remove(ele);

                        // The first argument still starts with the function's opening bracket,
                        // which has to go before structuring. Otherwise it would survive as a
                        // stray token, and MAJOR(1;2) would render as max((1,2).
                        if (argCount == 0 && subEls.Count > 0 && subEls[0].IsBracketOpen()) 
                            subEls.RemoveAt ( 0 );

                        // Argumente können im IPE-Formelsyntax auch aus Rechenoperationen bestehen, müssen in CTC+
                        // aber als einzelne Statements erscheinen.
                        // Resultat ist: Alle Elemente, die im IPE-Formelsyntax nicht klammerbasiert sind, müssen auf Level 1
                        // angeordnet werden.
                        subEls = GetLevelOneElements(subEls);

                        // Aufeinander aufbauende Operationen (Nach der Anordnung auf Level 1 trennbar durch zb. eine Mal- oder Plus-Operation)
                        // Müssem in einer eigenen Hierachie-Stufe einsortiert werden.
                        // 10-25*operator_add(4;1)
                        if (subEls.Count > 0)
                        {
                            // Grouped without brackets, so an expression argument renders as
                            // written; IF("a">1;2;3) gives if('a' > 1,2,3).
                            var argElement = new FormulaElementGroup(subEls, false);
                            argGroups.Add(argElement);
                        }
                        else
                        {
                            // Raised for an empty argument, as in MAJOR(;2).
                            throw new Exception("Function argument must not be empty");
                        }

                        // Counts finished arguments. Only the first argument carries the opening
                        // bracket, which is why the strip above tests argCount == 0.
                        argCount++;

                        // Starts collecting the next argument.
                        subEls = new List<FormulaElement>();
                    }
                }
                else if (bracketDepth == 0)
                {
                    // Reached at the function's closing bracket. It is also reached at once when
                    // the token after the function is not a bracket; that token is then dropped,
                    // and the empty argument throws below.
                    subEls.Remove(ele);

                    // In a one-argument call such as SIN(x) no separator was seen, so the opening
                    // bracket is still at the front here.
                    if (argCount == 0 && subEls.Count > 0 && subEls[0].IsBracketOpen()) 
                        subEls.RemoveAt ( 0 );

                    // See nested comments above
                    subEls = GetLevelOneElements(subEls);
                    if (subEls.Count > 0)
                    {
                        var argElement = new FormulaElementGroup(subEls, false);
                        argGroups.Add(argElement);
                    }
                    else
                    {
                        throw new Exception("Function argument must not be empty");
                    }

                    // Arguments are attached only once the closing bracket has been reached.
                    result.SetFollowingArguments(argGroups);

                    // index lands on the closing bracket so the caller's loop resumes after the
                    // whole call.
                    index = i;
                    break;
                }
                else if (bracketDepth < 0)
                {
                    throw new Exception("Illegal bracket element fond");
                }
            }

            // Checks the declared count. IF(a;b) yields two groups where three are expected and
            // throws, and a function that is the last token yields no groups and throws as well.
            if (argGroups.Count != countFol)
            {
                throw new Exception("Wrong argument count inside function bracket");
            }


            return result;
        }

        /// <summary>
        /// Entry point for any function token. It tries the infix form with one value on each side
        /// first, then the prefix form with bracketed arguments. Returns null for tokens that take
        /// no arguments, so the caller keeps them unchanged.
        /// </summary>
        private FormulaElement GetFunctionStatement(List<FormulaElement> elements, ref int index, IList<FormulaElement> levelOneElements)
        {
            if (index < 0 || index >= elements.Count)
                throw new Exception("Index out of range");

            // Operands, brackets, the separator and infix arithmetic such as + take this exit and
            // stay plain tokens.
            if (elements[index].IncludesArguments() == false)
                return null; 

            // Functions with preceding and following arguments (only one preceding currently)
            var ele = GetFunctionStatementWithPrecedingAndFollowingArguments(elements, ref index, levelOneElements);
            // Null from the infix attempt means the token is a prefix function, so the bracketed
            // form is tried with the same index.
            if (ele == null)
            {
                ele = GetFunctionStatementWithFollowingArguments(elements, ref index);
                if (ele == null)
                {
                    throw new Exception("Invalid argument count");
                }
            }

            return ele;
        }

        /// <summary>
        /// Turns a flat run of tokens into one level of the tree: each bracket pair becomes a
        /// group, each function takes in its arguments, and other tokens are copied across. The
        /// result list is passed to the function handling while it is still being built, because
        /// infix functions take their left operand back out of it. The index is advanced past
        /// whatever a bracket or function consumed.
        /// </summary>
        private List<FormulaElement> GetLevelOneElements(List<FormulaElement> elements)
        {
            var result = new List<FormulaElement>();

            for (int i = 0; i < elements.Count; i++)
            {
                // A bracket right after a prefix function never arrives here as its own token,
                // since the function call before it consumes it.
                var ele = GetBracketStatement(elements, ref i);
                if (ele == null)
                {
                    // Passing result lets an infix function remove its left operand from the level
                    // built so far.
                    ele = GetFunctionStatement(elements, ref i, result);
                    if (ele == null)
                    {
                        // Anything else, including infix operators such as + and values not taken
                        // by a function, stays a leaf on this level.
                        ele = elements[i];
                    }
                }
                // The ref index now sits on the last consumed token, so the loop increment moves
                // on to the first unconsumed one.
                result.Add(ele);
            }

            return result;
        }

        /// <summary>
        /// Lexes the whole input into a fresh _formulaElements list and stops at the first error
        /// code. Each call to ParseNextElement reports back how many characters it consumed.
        /// </summary>
        private ParseResult DoParse(string formulaStringIPE)
        {
            // 'Simple' non optimized lexer...

            _formulaElements = new List<FormulaElement>();
            FormulaElement element = null;

            var parsePos = 0;
            var remainingStringLength = 0;
            var strLen = formulaStringIPE.Length;

            // Each successful ParseNextElement call consumes at least one character, so the loop
            // ends.
            while (parsePos < strLen)
            {
                // On the way in this is the number of characters left to read; ParseNextElement
                // overwrites it with the number it consumed.
                remainingStringLength = strLen - parsePos;

                // The substring lets the lexer always find the token start at position 0.
                var lres = ParseNextElement(formulaStringIPE.Substring(parsePos), ref remainingStringLength, out element);
                if (lres != ParseResult.NO_ERROR)
                {
                    return lres;
                }

                // Advance by the consumed count.
                parsePos += remainingStringLength;
                // Whitespace and comments consume input without producing a token.
                if (element != null)
                {
                    _formulaElements.Add(element);
                }
            }

            return ParseResult.NO_ERROR;
        }

        /// <summary>
        /// Reads one token from the start of the given text. remainingStringLength bounds every
        /// look-ahead on entry; on success it becomes the consumed length, and formulaElementIPE
        /// holds the token or null for whitespace and comments. Keywords are matched
        /// case-sensitively in uppercase, one character at a time, preferring the longer spelling
        /// where one exists, e.g. COSH over COS. No separator is required after a keyword; the next
        /// character simply starts the next token.
        /// </summary>
        private ParseResult ParseNextElement(string remainingFormulaStringIPE, ref int remainingStringLength, out FormulaElement formulaElementIPE)
        {
            // Offset into the text, which becomes the consumed length at the end.
            int ind = 0;
            formulaElementIPE = null;

            // num, numCount, tokenChars, hasComma and hasE serve the number and variable branches;
            // the minus branch also reuses numCount as a flag.
            double num = double.NaN;
            int numCount = 0;
            char[] tokenChars = null;
            bool hasComma = false;
            bool hasE = false;

            // Dispatches on the first character only. The text always holds at least one
            // character, because DoParse only calls while input remains.
            switch (remainingFormulaStringIPE[0])
            {
                // Only space, carriage return and line feed count as whitespace; a tab falls to
                // the default branch and yields E_INVALID_PARAMETER.
                case ' ':
                case '\r':
                case '\n':
                    ind++;
                    break;
                // Comment
                case '#':
                    // Skip the opening #; the loop below searches for the closing one.
                    ind++;
                    // Ignore anything between comment characters till the end and have the parser continue after the 2nd comment character
                    for (; ind < remainingStringLength; ind++)
                    {
                        if (remainingFormulaStringIPE[ind] == '#')
                        {
                            // Consumes both # marks and everything between them, so #note#
                            // consumes 6 characters and produces no token.
                            remainingStringLength = ind + 1;
                            return ParseResult.NO_ERROR;
                        }
                    }
                    // Reached when no closing # follows before the end of the input.
                    return ParseResult.E_COMMENT_START_WITHOUT_END;

                    // Brackets and the separator are single-character tokens.
                    case '(':
                        ind++;
                        formulaElementIPE = new OperatorBracketOpen();
                        break;
                    case ')':
                        ind++;
                        formulaElementIPE = new OperatorBracketClose();
                        break;
                    case ';':
                        ind++;
                        formulaElementIPE = new OperatorSeparator();

                        // This check runs before the new separator is added to the list, so it
                        // sees only earlier separators. If the enclosing call already has one
                        // separator at its own level, the new one is the second and the call has
                        // three arguments. If that call is MF, it is upgraded to the
                        // three-argument form.
                        if (_formulaElements.Count > 2)
                        {
                            // Easily check if the previous function had only 1 parameter or more.
                            // Detect FUNC(arg) and turn it into a monoflop with reset option if applicable.

                            int bracketDepth = 1; // The bracket after previous function was detected and map: depth->argCountInThisFunction
                            // Separator counts per depth relative to the new separator; key 1
                            // holds those belonging to the same call.
                            var argCountAtBracketDepth = new Dictionary<int, int>();

                            // Walks back from the most recent token. For MF(a;b followed by a new
                            // ; the tokens b, ;, a and ( are visited, and MF is then the token
                            // just before the bracket.
                            for (int i = _formulaElements.Count - 1; i >= 0; i--)
                            {
                                if (_formulaElements[i].IsBracketOpen()) bracketDepth--;
                                if (_formulaElements[i].IsBracketClose()) bracketDepth++;

                                // Separators inside nested calls are counted under higher keys and
                                // do not affect the decision.
                                if (_formulaElements[i].IsSeparator())
                                {
                                    if (argCountAtBracketDepth.ContainsKey(bracketDepth))
                                        argCountAtBracketDepth[bracketDepth]++;
                                    else
                                        argCountAtBracketDepth.Add(bracketDepth, 1);
                                }

                                // The previous function call, has been found and only 1 arg was detected?
                                if (bracketDepth == 0 && i > 0)
                                {
                                    // Exactly one earlier separator at level 1 means the new one
                                    // is the second, giving three arguments as in MF(a;b;c).
                                    if (argCountAtBracketDepth.ContainsKey(1) && argCountAtBracketDepth[1] == 1)
                                    {
                                        // Only MF is upgraded; any other function before the
                                        // bracket is left as it is.
                                        if (_formulaElements[i - 1] is OperatorMonoFlop2)
                                        {
                                            // The token is replaced in place, so the tree builder
                                            // later sees a node that expects three arguments.
                                            _formulaElements[i - 1] = new OperatorMonoFlop3();
                                            break;
                                        }
                                    }
                                    // The search ends once the enclosing opening bracket is found.
                                    // A bracket at position 0 has no function before it, and the
                                    // walk then simply runs on to the start.
                                    break;
                                }
                            }
                        }

                        break;
                    // A token starting with a digit is a number literal. Digits, one decimal mark,
                    // one exponent marker and a sign directly after that marker are collected.
                    // Reading stops at the first other character, which is left for the next
                    // token.
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        numCount = 0;
                        // One slot more than the remaining text; since at most one character is
                        // stored per character read, the buffer cannot overflow.
                        tokenChars = new char[remainingStringLength + 1];
                        tokenChars[numCount++] = remainingFormulaStringIPE[ind];
                        hasComma = false;
                        hasE = false;
                        ind++;
                        for (; ind < remainingStringLength; ind++)
                        {
                            char c = remainingFormulaStringIPE[ind];
                            if (c == '0' || c == '1' || c == '2' || c == '3' || c == '4' || c == '5' || c == '6' || c == '7' || c == '8' || c == '9')
                            {
                                tokenChars[numCount++] = remainingFormulaStringIPE[ind];
                                continue;
                            }
                            // Both . and , are accepted as the decimal mark and stored as ., so
                            // 1,5 and 1.5 give the same value. A second mark returns an error
                            // rather than ending the number.
                            if (c == '.' || c == ',')
                            {
                                if (hasComma)
                                {
                                    tokenChars = null;
                                    return ParseResult.E_INVALID_NUMBER;
                                }
                                hasComma = true;
                                tokenChars[numCount++] = '.';
                                continue;
                            }
                            // E or e after digits is always read as an exponent marker and stored
                            // as E; a second one returns an error. For example, 2EXP cannot lex,
                            // because 2EX is not a number.
                            if (c == 'E' || c == 'e')
                            {
                                if (hasE)
                                {
                                    tokenChars = null;
                                    return ParseResult.E_INVALID_NUMBER;
                                }
                                hasE = true;
                                tokenChars[numCount++] = 'E';
                                continue;
                            }
                            // A minus belongs to the number only directly after the exponent
                            // marker, as in 1E-3. Anywhere else it ends the number and starts the
                            // next token, so 5-3 lexes as 5, -, 3.
                            if (c == '-')
                            {
                                if (tokenChars[numCount - 1] != 'E')
                                {
                                    break;
                                }
                                tokenChars[numCount++] = '-';
                                continue;
                            }
                            // A plus likewise stays only directly after E, and any other character
                            // ends the number.
                            if (c != '+' || tokenChars[numCount - 1] != 'E')
                            {
                                break;
                            }
                            tokenChars[numCount++] = '+';
                        }
                        // The invariant culture makes the stored dot the decimal separator, so
                        // 1,5e-3 is collected as 1.5E-3 and yields 0.0015. An exponent with no
                        // digits after it, as in 2E, fails here.
                        if (!double.TryParse(Helper.CharArrToString(tokenChars, true), NumberStyles.Any, CultureInfo.InvariantCulture, out num))
                        {
                            tokenChars = null;
                            return ParseResult.E_INVALID_NUMBER;
                        }
                        tokenChars = null;
                        // The value is re-rendered by OperandConstantDouble, so the output is the
                        // double's invariant form rather than the original spelling; 1.50 renders
                        // as 1.5 and 1E3 as 1000.
                        formulaElementIPE = new OperandConstantDouble(num);
                        break;
                    // A double quote starts a variable name that runs to the next double quote.
                    // Both quotes are consumed, and the name is stored without them.
                    case '"':
                        ind++;
                        // numCount marks where the name starts, so ind - numCount indexes
                        // tokenChars from 0.
                        numCount = ind;
                        // The remaining text length bounds any name length.
                        tokenChars = new char[remainingStringLength];
                        for (; ind < remainingStringLength; ind++)
                        {
                            if (remainingFormulaStringIPE[ind] == '"')
                            {
                                // OperandVariableDouble re-quotes the name with CTC+ single
                                // quotes.
                                formulaElementIPE = new OperandVariableDouble(Helper.CharArrToString(tokenChars, true));
                                tokenChars = null;
                                // Consume the closing quote as well.
                                ind++;
                                break;
                            }
                            // Characters are copied verbatim, so a name may contain spaces and any
                            // other character except a double quote.
                            tokenChars[ind - numCount] = remainingFormulaStringIPE[ind];
                        }
                        break;
                    // Optional functions starting with '=' or '!'
                    case '=':
                        // A single = and a double == both become the equality operator; the second
                        // = is consumed when present.
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == '=')
                            ind++;
                        formulaElementIPE = new OperatorEqual();
                        ind++;
                        break;
                    case '!':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == '=')
                        {
                            ind++;
                            formulaElementIPE = new OperatorUnequal();
                        }
                        else
                        {
                            // A ! that is not followed by = is rejected.
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        ind++;
                        break;
                    // < is tested for <=, <> and << before falling back to plain <, and each
                    // two-character form consumes both characters.
                    case '<':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == '=')
                        {
                            ind++;
                            formulaElementIPE = new OperatorLessOrEqual();
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == '>')
                        {
                            ind++;
                            formulaElementIPE = new OperatorUnequal();
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == '<')
                        {
                            ind++;
                            formulaElementIPE = new OperatorShiftLeft();
                        }
                        else
                        {
                            formulaElementIPE = new OperatorLess();
                        }
                        ind++;
                        break;
                    // > is tested for >= and >> before falling back to plain >.
                    case '>':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == '=')
                        {
                            ind++;
                            formulaElementIPE = new OperatorLargerOrEqual();
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == '>')
                        {
                            ind++;
                            formulaElementIPE = new OperatorShiftRight();
                        }
                        else
                        {
                            formulaElementIPE = new OperatorLarger();
                        }
                        ind++;
                        break;
                    // A plus never starts a number literal, unlike the minus below.
                    case '+':
                        formulaElementIPE = new OperatorAdd();
                        ind++;
                        break;
                    // Chooses between subtraction and a negative number from the previous token.
                    // The minus joins a literal only when a digit follows and either there is no
                    // previous token or that token is an operator other than a closing bracket,
                    // such as (, ;, * or a function name.
                    case '-':
                        numCount = 0;
                        if (_formulaElements.Count > 0)
                        {
                            // formulaElementIPE is borrowed here to inspect the last token; both
                            // branches below overwrite it.
                            formulaElementIPE = _formulaElements[_formulaElements.Count - 1];
                            if (!formulaElementIPE.IsOperator() || formulaElementIPE.IsBracketClose())
                            {
                                // numCount = 1 marks a binary minus, because the previous token is
                                // a value or a closed group, as with the 5 in 5-3.
                                numCount = 1;
                            }
                        }
                        // With numCount still 0, 3*-2 gives the operand -2 after *, and the output
                        // is 3 * -2.
                        if (numCount == 0 && ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] >= '0' && remainingFormulaStringIPE[ind + 1] <= '9')
                        {
                            // From here the scan matches the digit branch above, with the minus
                            // stored as the first character.
                            tokenChars = new char[remainingStringLength + 1];
                            tokenChars[numCount++] = remainingFormulaStringIPE[ind];
                            hasComma = false;
                            hasE = false;
                            ind++;
                            for (; ind < remainingStringLength; ind++)
                            {
                                char c = remainingFormulaStringIPE[ind];
                                if (c == '0' || c == '1' || c == '2' || c == '3' || c == '4' || c == '5' || c == '6' || c == '7' || c == '8' || c == '9')
                                {
                                    tokenChars[numCount++] = remainingFormulaStringIPE[ind];
                                    continue;
                                }
                                if (c == '.' || c == ',')
                                {
                                    if (hasComma)
                                    {
                                        tokenChars = null;
                                        return ParseResult.E_INVALID_NUMBER;
                                    }
                                    hasComma = true;
                                    tokenChars[numCount++] = '.';
                                    continue;
                                }
                                if (c == 'E' || c == 'e')
                                {
                                    if (hasE)
                                    {
                                        tokenChars = null;
                                        return ParseResult.E_INVALID_NUMBER;
                                    }
                                    hasE = true;
                                    tokenChars[numCount++] = 'E';
                                    continue;
                                }
                                if (c == '-')
                                {
                                    if (tokenChars[numCount - 1] != 'E')
                                    {
                                        break;
                                    }
                                    tokenChars[numCount++] = '-';
                                    continue;
                                }
                                if (c != '+' || tokenChars[numCount - 1] != 'E')
                                {
                                    break;
                                }
                                tokenChars[numCount++] = '+';
                            }
                            if (!double.TryParse(Helper.CharArrToString(tokenChars, true), NumberStyles.Any, CultureInfo.InvariantCulture, out num))
                            {
                                tokenChars = null;
                                return ParseResult.E_INVALID_NUMBER;
                            }
                            tokenChars = null;
                            formulaElementIPE = new OperandConstantDouble(num);
                        }
                        else
                        {
                            // Otherwise the minus is the subtraction operator and consumes one
                            // character.
                            formulaElementIPE = new OperatorSubtract();
                            ind++;
                        }
                        break;
                    case '*':
                        formulaElementIPE = new OperatorMultiply();
                        ind++;
                        break;
                    case '/':
                        formulaElementIPE = new OperatorDivide();
                        ind++;
                        break;
                    // % is a shorthand for MOD and creates the same fmod function.
                    case '%':
                        formulaElementIPE = new OperatorModulo();
                        ind++;
                        break;
                    // Keywords starting with A: ABS, ACOS, ACOSH, AND, ANDB, ASIN, ASINH, ATAN and
                    // ATANH. Each nested test first checks its look-ahead against
                    // remainingStringLength, so a keyword cut off by the end of the input returns
                    // E_INVALID_PARAMETER instead of reading past it.
                    case 'A':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'B')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'S')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorAbs();
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'C')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'O')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'S')
                                {
                                    // An optional trailing H selects the hyperbolic variant;
                                    // without it the shorter keyword is taken and four characters
                                    // are consumed.
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'H')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorACosineH();
                                    }
                                    else
                                    {
                                        ind += 4;
                                        formulaElementIPE = new OperatorACosine();
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'N')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'D')
                            {
                                // A trailing B selects the bitwise ANDB; otherwise AND is the
                                // logical operator with three characters consumed.
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'B')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorAndB();
                                }
                                else
                                {
                                    ind += 3;
                                    formulaElementIPE = new OperatorAnd();
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'S')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'I')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'N')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'H')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorASineH();
                                    }
                                    else
                                    {
                                        ind += 4;
                                        formulaElementIPE = new OperatorASine();
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'T')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'A')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'N')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'H')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorATangensH();
                                    }
                                    else
                                    {
                                        ind += 4;
                                        formulaElementIPE = new OperatorATangens();
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with C: CEIL, COS, COSH and COUNT.
                    case 'C':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'E')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'I')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'L')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorCeil();
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'O')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'S')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'H')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorCosineH();
                                }
                                else
                                {
                                    ind += 3;
                                    formulaElementIPE = new OperatorCosine();
                                }
                            }
                            else if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'U')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'N')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'T')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorCounter();
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with D: DFF and DIFF.
                    case 'D':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'F')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'F')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorFlipFlopD();
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'I')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'F')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'F')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorDifferential();
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Only a lowercase e at the start of a token gives the constant _e; an
                    // uppercase E starts the EDGE_ and EXP keywords.
                    case 'e':
                        ind++;
                        formulaElementIPE = new OperandConstantDoubleEulersNumber();
                        break;
                    // Keywords starting with E: EDGE_NEG, EDGE_POS and EXP.
                    case 'E':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'D')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'G')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'E')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == '_')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'N')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'E')
                                            {
                                                if (ind + 7 < remainingStringLength && remainingFormulaStringIPE[ind + 7] == 'G')
                                                {
                                                    ind += 8;
                                                    formulaElementIPE = new OperatorNegEdge();
                                                }
                                                else
                                                {
                                                    return ParseResult.E_INVALID_PARAMETER;
                                                }
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'P')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'O')
                                            {
                                                if (ind + 7 < remainingStringLength && remainingFormulaStringIPE[ind + 7] == 'S')
                                                {
                                                    ind += 8;
                                                    formulaElementIPE = new OperatorPosEdge();
                                                }
                                                else
                                                {
                                                    return ParseResult.E_INVALID_PARAMETER;
                                                }
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'X')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'P')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorExp();
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // The only keyword starting with F is FLOOR.
                    case 'F':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'L')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'O')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'O')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'R')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorFloor();
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with I: IF, INT, INT_ADD, INT_STD, INT_UP and IS_NOVALUE.
                    case 'I':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'F')
                        {
                            ind += 2;
                            formulaElementIPE = new OperatorIf();
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'N')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'T')
                            {
                                // After INT, an underscore commits the lexer to one of the
                                // suffixed forms. INT_ followed by anything else is an error, not
                                // INT followed by a new token.
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == '_')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'A')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'D')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'D')
                                            {
                                                ind += 7;
                                                formulaElementIPE = new OperatorAddIntegral();
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'S')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'T')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'D')
                                            {
                                                ind += 7;
                                                formulaElementIPE = new OperatorStandardIntegral();
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'U')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'P')
                                        {
                                            ind += 6;
                                            formulaElementIPE = new OperatorUpperIntegral();
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    // INT without an underscore consumes three characters and
                                    // creates OperatorIntegral.
                                    ind += 3;
                                    formulaElementIPE = new OperatorIntegral();
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'S')
                        {
                            // After IS, only _NOVALUE is accepted, checked one character at a
                            // time.
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == '_')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'N')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'O')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'V')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'A')
                                            {
                                                if (ind + 7 < remainingStringLength && remainingFormulaStringIPE[ind + 7] == 'L')
                                                {
                                                    if (ind + 8 < remainingStringLength && remainingFormulaStringIPE[ind + 8] == 'U')
                                                    {
                                                        if (ind + 9 < remainingStringLength && remainingFormulaStringIPE[ind + 9] == 'E')
                                                        {
                                                            ind += 10;
                                                            formulaElementIPE = new OperatorIsNoValue();
                                                        }
                                                        else
                                                        {
                                                            return ParseResult.E_INVALID_PARAMETER;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        return ParseResult.E_INVALID_PARAMETER;
                                                    }
                                                }
                                                else
                                                {
                                                    return ParseResult.E_INVALID_PARAMETER;
                                                }
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with L: LN, LOG and LOG2.
                    case 'L':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'N')
                        {
                            ind += 2;
                            formulaElementIPE = new OperatorLn();
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'O')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'G')
                            {
                                // A 2 right after LOG selects LOG2, and that digit is consumed as
                                // part of the keyword.
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == '2')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorLog2();
                                }
                                else
                                {
                                    ind += 3;
                                    formulaElementIPE = new OperatorLog();
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with M: MAJOR, MAX, MEAN, MF, MIN, MINOR and MOD.
                    case 'M':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'A')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'J')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'O')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'R')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorMajor();
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'X')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorMax();
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'E')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'A')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'N')
                                {
                                    ind+=4;

                                    // The constructor's flag decides which CTC+ form MEAN takes.
                                    if (_meanIsMovingavg)
                                    { 
                                        formulaElementIPE = new OperatorMovingavg();
                                    }
                                    else
                                    { 
                                        formulaElementIPE = new OperatorMean();
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'F')
                        {
                            ind += 2;
                            formulaElementIPE = new OperatorMonoFlop2();
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'I')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'N')
                            {
                                // MIN followed by O has to complete as MINOR; MIN followed by
                                // anything else is the quoted-argument MIN.
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'O')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'R')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorMinor();
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    ind += 3;
                                    formulaElementIPE = new OperatorMin();
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'O')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'D')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorModulo();
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // The only keyword starting with N is NOTB.
                    case 'N':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'O')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'T')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'B')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorNotB();
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with O: OR and ORB.
                    case 'O':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'R')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'B')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorOrB();
                            }
                            else
                            {
                                ind += 2;
                                formulaElementIPE = new OperatorOr();
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with P: PI and PREV.
                    case 'P':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'I')
                        {
                            ind += 2;
                            formulaElementIPE = new OperandConstantDoublePi();
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'R')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'E')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'V')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorPrev();
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // The only keyword starting with R is ROUND.
                    case 'R':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'O')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'U')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'N')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'D')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorRound();
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with S: SIGN, SIN, SINH, SHL, SHR and SQRT.
                    case 'S':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'I')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'G')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'N')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorSign();
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'N')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'H')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorSineH();
                                }
                                else
                                {
                                    ind += 3;
                                    formulaElementIPE = new OperatorSine();
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'H')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'L')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorShiftLeft();
                            }
                            else if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'R')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorShiftRight();
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'Q')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'R')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'T')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorSqrt();
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with T: TAN, TANH, TESTBIT, TESTMASK, TESTMASKS, TFF,
                    // TIME, TIMEDIFF, TIMER and TRUESAMPLES.
                    case 'T':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'A')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'N')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'H')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorTangensH();
                                }
                                else
                                {
                                    ind += 3;
                                    formulaElementIPE = new OperatorTangens();
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'E')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'S')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'T')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'B')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'I')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'T')
                                            {
                                                ind += 7;
                                                formulaElementIPE = new OperatorTestbit();
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'M')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'A')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'S')
                                            {
                                                if (ind + 7 < remainingStringLength && remainingFormulaStringIPE[ind + 7] == 'K')
                                                {
                                                    // A trailing S selects the two-argument TESTMASKS;
                                                    // without it, TESTMASK takes one argument.
                                                    if (ind + 8 < remainingStringLength && remainingFormulaStringIPE[ind + 8] == 'S')
                                                    {
                                                        ind += 9;
                                                        formulaElementIPE = new OperatorTestmasks();
                                                    }
                                                    else
                                                    {
                                                        ind += 8;
                                                        formulaElementIPE = new OperatorTestmask();
                                                    }
                                                }
                                                else
                                                {
                                                    return ParseResult.E_INVALID_PARAMETER;
                                                }
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'F')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'F')
                            {
                                ind += 3;
                                formulaElementIPE = new OperatorFlipFlopT();
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'I')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'M')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'E')
                                {
                                    // After TIME, D has to complete TIMEDIFF and R gives TIMER.
                                    // Anything else leaves plain TIME with four characters
                                    // consumed.
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'D')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'I')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'F')
                                            {
                                                if (ind + 7 < remainingStringLength && remainingFormulaStringIPE[ind + 7] == 'F')
                                                {
                                                    ind += 8;
                                                    formulaElementIPE = new OperatorTimeDiff();
                                                }
                                                else
                                                {
                                                    return ParseResult.E_INVALID_PARAMETER;
                                                }
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'R')
                                    {
                                        ind += 5;
                                        formulaElementIPE = new OperatorTimer();
                                    }
                                    else
                                    {
                                        ind += 4;
                                        formulaElementIPE = new OperatorTime();
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'R')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'U')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'E')
                                {
                                    if (ind + 4 < remainingStringLength && remainingFormulaStringIPE[ind + 4] == 'S')
                                    {
                                        if (ind + 5 < remainingStringLength && remainingFormulaStringIPE[ind + 5] == 'A')
                                        {
                                            if (ind + 6 < remainingStringLength && remainingFormulaStringIPE[ind + 6] == 'M')
                                            {
                                                if (ind + 7 < remainingStringLength && remainingFormulaStringIPE[ind + 7] == 'P')
                                                {
                                                    if (ind + 8 < remainingStringLength && remainingFormulaStringIPE[ind + 8] == 'L')
                                                    {
                                                        if (ind + 9 < remainingStringLength && remainingFormulaStringIPE[ind + 9] == 'E')
                                                        {
                                                            if (ind + 10 < remainingStringLength && remainingFormulaStringIPE[ind + 10] == 'S')
                                                            {
                                                                ind += 11;
                                                                formulaElementIPE = new OperatorTruesamples();
                                                            }
                                                            else
                                                            {
                                                                return ParseResult.E_INVALID_PARAMETER;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            return ParseResult.E_INVALID_PARAMETER;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        return ParseResult.E_INVALID_PARAMETER;
                                                    }
                                                }
                                                else
                                                {
                                                    return ParseResult.E_INVALID_PARAMETER;
                                                }
                                            }
                                            else
                                            {
                                                return ParseResult.E_INVALID_PARAMETER;
                                            }
                                        }
                                        else
                                        {
                                            return ParseResult.E_INVALID_PARAMETER;
                                        }
                                    }
                                    else
                                    {
                                        return ParseResult.E_INVALID_PARAMETER;
                                    }
                                }
                                else
                                {
                                    return ParseResult.E_INVALID_PARAMETER;
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // Keywords starting with X: XOR and XORB.
                    case 'X':
                        if (ind + 1 < remainingStringLength && remainingFormulaStringIPE[ind + 1] == 'O')
                        {
                            if (ind + 2 < remainingStringLength && remainingFormulaStringIPE[ind + 2] == 'R')
                            {
                                if (ind + 3 < remainingStringLength && remainingFormulaStringIPE[ind + 3] == 'B')
                                {
                                    ind += 4;
                                    formulaElementIPE = new OperatorXorB();
                                }
                                else
                                {
                                    ind += 3;
                                    formulaElementIPE = new OperatorXor();
                                }
                            }
                            else
                            {
                                return ParseResult.E_INVALID_PARAMETER;
                            }
                        }
                        else
                        {
                            return ParseResult.E_INVALID_PARAMETER;
                        }
                        break;
                    // ^ is the power operator; it renders as pow with its left and right operands.
                    case '^':
                        ind++;
                        formulaElementIPE = new OperatorRaise();
                        break;

                    // Any other first character is rejected, including lowercase letters other
                    // than e, a tab and a single quote.
                    default:
                        return ParseResult.E_INVALID_PARAMETER;
            }

            // Reports the consumed length back to DoParse; for a whitespace character this is 1.
            remainingStringLength = ind;
            return ParseResult.NO_ERROR;
        }
    }
}
