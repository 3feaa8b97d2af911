/*
 * Checks that ScriptExpressionSyntaxConverter rewrites IPE script expressions into CTC syntax when
 * a three-argument function receives arguments of mixed kinds: constants, bracketed
 * sub-expressions, nested function calls and wrapped variables. Each test fills the IPE and CTC
 * format strings of one Function3 entry with matching argument texts. It then converts the IPE
 * text and expects both no error and exactly the CTC string. NUnit combines every ValueSource
 * entry with every other, so a test runs once for each function pair and each choice of constants.
 * Test names list the argument kinds in order, first to third.
 */
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
    public partial class ScriptExpressionConverterTests
    {
        /// <summary>
        /// The first and third arguments are bracketed expressions and the middle one is a function
        /// call. The first nests six functions deep, to check that renaming reaches the innermost
        /// calls and keeps every bracket in place.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketFunctionBracket([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // function[0] is the IPE format with three placeholders, and each placeholder receives
            // one argument text in upper-case IPE spelling.
            var IPE = string.Format(function[0],
                "(COS(COSH(SQRT(EXP(" + num + ") * SIN(SINH(" + num2 + ")) / " + num + ") - (" + num + " * " + num2 + ")) + 1) - 4)",
                "SINH(" + num + " * " + num2 + ")",
                "((" + num + " AND " + num2 + ") + 2)");
            // The expected text mirrors the IPE text with lower-case function names and AND
            // written as &&. With num as 2 and num2 as 3, the middle argument SINH(2 * 3) is
            // expected as sinh(2 * 3).
            var CTC =
                string.Format(function[1],
                    "(cos(cosh(sqrt(exp(" + num + ") * sin(sinh(" + num2 + ")) / " + num + ") - (" + num + " * " + num2 +
                    ")) + 1) - 4)",
                    "sinh(" + num + " * " + num2 + ")",
                    "((" + num + " && " + num2 + ") + 2)");

            // The conversion runs in the constructor, so Error and ExpressionCTC are read straight
            // after it.
            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);
            // The error code is asserted first, so a failed conversion shows up as an error rather
            // than as a less telling string mismatch.
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketFunctionFunction([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // STATION_CONNECTED applied to a wrapped variable sits inside the first bracket, and
            // XOR joins the constants in the third argument.
            var IPE = string.Format(function[0],
                                      "(" + num + " + STATION_CONNECTED(" + SyntaxConverterBase.WrapVariableIPE("var01") + "))",
                                      "TANH(" + num + " * " + num2 + ")",
                                      "EXP((" + num + " XOR " + num2 + ") + 2)");
            // The connection check is expected as the CTC-wrapped variable followed by .connected.
            // XOR is expected unchanged, unlike AND in the other tests.
            var CTC = string.Format(function[1],
                                      "(" + num + " + " + SyntaxConverterBase.WrapVariableCTC("var01") + ".connected)",
                                      "tanh(" + num + " * " + num2 + ")",
                                      "exp((" + num + " XOR " + num2 + ") + 2)");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        /// <summary>
        /// Three separate Constants sources give num, num2 and num3, so this test runs for every
        /// triple of constants with every function pair.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionConstantConstant([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2, [ValueSource(nameof(Constants))]string num3)
        {
            // The second and third arguments are bare constants that must pass through as they
            // are; only LOG and COS are renamed.
            var IPE = string.Format(function[0], "LOG(" + num + " / (" + num2 + " - COS(90 / " + num3 + ")))", num2, num3);
            var CTC = string.Format(function[1], "log(" + num + " / (" + num2 + " - cos(90 / " + num3 + ")))", num2, num3);

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        /// <summary>
        /// One constant is reused in all four places, so only two sources vary. The last argument
        /// is a variable whose name contains a space.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionConstantVariable([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num)
        {
            // WrapVariableIPE and WrapVariableCTC supply each syntax's form of the variable, so
            // the test does not repeat how either syntax quotes a name with a space.
            var IPE = string.Format(function[0], "LOG(" + num + " / (" + num + " - COS(90 / " + num + ")))", num, SyntaxConverterBase.WrapVariableIPE("var 01"));
            var CTC = string.Format(function[1], "log(" + num + " / (" + num + " - cos(90 / " + num + ")))", num, SyntaxConverterBase.WrapVariableCTC("var 01"));

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionConstantBracket([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // A quoted signal name in SIGNAL_VALUE is expected as a single-quoted name with .value
            // appended, so SIGNAL_VALUE("sig1") gives 'sig1'.value.
            var IPE = string.Format(function[0], "SIGNAL_VALUE(\"sig1\")", num2, "(" + num + " * " + num2 + ")");
            var CTC = string.Format(function[1], "'sig1'.value", num2, "(" + num + " * " + num2 + ")");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionConstantFunction([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // TRIGGER_STATE is expected to shrink to the single-quoted trigger name alone, with no
            // suffix, while ABS is only lower-cased.
            var IPE = string.Format(function[0], "TRIGGER_STATE(\"trig1\")", num2, "ABS(" + num2 + " * " + num + ")");
            var CTC = string.Format(function[1], "'trig1'", num2, "abs(" + num2 + " * " + num + ")");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionBracketConstant([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // CEIL is renamed, and the bracketed product and the constant after it are left as
            // written.
            var IPE = string.Format(function[0], "CEIL(" + num + " - " + num2 + ")", "(" + num + " * " + num2 + ")", num2);
            var CTC = string.Format(function[1], "ceil(" + num + " - " + num2 + ")", "(" + num + " * " + num2 + ")", num2);

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        /// <summary>
        /// Only the function pair varies here, since the arguments are fixed literals, so this test
        /// runs once per Function3 entry.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionBracketVariable([ValueSource(nameof(Function3))]
            string[] function)
        {
            var IPE = string.Format(function[0], "CEIL(9 * 5)", "(42 + 0)", SyntaxConverterBase.WrapVariableIPE("var 01"));
            var CTC = string.Format(function[1], "ceil(9 * 5)", "(42 + 0)", SyntaxConverterBase.WrapVariableCTC("var 01"));

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionBracketBracket([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // SIGNAL_DESCRIPTION of a variable is expected as the wrapped variable with .desc, and
            // both bracketed arguments stay unchanged.
            var IPE = string.Format(function[0], "SIGNAL_DESCRIPTION(" + SyntaxConverterBase.WrapVariableIPE("var1") + ")", "(" + num + " * " + num2 + ")", "(" + num2 + " / " + num + ")");
            var CTC = string.Format(function[1], SyntaxConverterBase.WrapVariableCTC("var1") + ".desc", "(" + num + " * " + num2 + ")", "(" + num2 + " / " + num + ")");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionBracketFunction([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // Inside POW the IPE argument separator is a semicolon, which must become a comma in
            // CTC, so POW(2;3) gives pow(2,3). Nesting POW inside TAN checks that separators are
            // converted below the top level too.
            var IPE = string.Format(function[0], "TAN(POW(" + num + ";" + num2 + ") - " + num + ")", "(" + num + " * " + num2 + ")", "POW(" + num2 + " / " + num + ";2)");
            var CTC = string.Format(function[1], "tan(pow(" + num + "," + num2 + ") - " + num + ")", "(" + num + " * " + num2 + ")", "pow(" + num2 + " / " + num + ",2)");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionFunctionConstant([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // METHOD_STATE of a variable is expected to become the wrapped variable itself, so the
            // first argument turns into that variable plus exp(num).
            var IPE = string.Format(function[0], "METHOD_STATE(" + SyntaxConverterBase.WrapVariableIPE("varX") + ") + EXP(" + num + ")", "SIN(" + num + " * " + num2 + ")", num2);
            var CTC = string.Format(function[1], SyntaxConverterBase.WrapVariableCTC("varX") + " + exp(" + num + ")", "sin(" + num + " * " + num2 + ")", num2);

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        /// <summary>
        /// The second argument is a function with a fixed literal and the third a variable, so only
        /// the function pair varies.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionFunctionVariable([ValueSource(nameof(Function3))]
            string[] function)
        {
            // FRONTNUMBER is a keyword without brackets and is expected as specialtagvalue("fn"),
            // here as the argument of EXP.
            var IPE = string.Format(function[0], "METHOD_STATE(" + SyntaxConverterBase.WrapVariableIPE("varX") + ") + EXP(FRONTNUMBER)", "SIN(42)", SyntaxConverterBase.WrapVariableIPE("var 01"));
            var CTC = string.Format(function[1], SyntaxConverterBase.WrapVariableCTC("varX") + " + exp(specialtagvalue(\"fn\"))", "sin(42)", SyntaxConverterBase.WrapVariableCTC("var 01"));

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionFunctionBracket([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num, [ValueSource(nameof(Constants))]string num2)
        {
            // The first argument wraps the six-level nest in one more SINH, so the outermost call
            // is a function rather than a bracket. The third argument again checks AND turning
            // into &&.
            var IPE = string.Format(function[0], 
                                      "SINH(COS(COSH(SQRT(EXP(" + num + ") * SIN(SINH(" + num2 + ")) / " + num + ") - (" + num + " * " + num2 + ")) + 1))",
                                      "TAN(" + num + " * " + num2 + ")",
                                      "((" + num + " AND " + num2 + ") + 2)");
            var CTC = string.Format(function[1],
                                      "sinh(cos(cosh(sqrt(exp(" + num + ") * sin(sinh(" + num2 + ")) / " + num + ") - (" + num + " * " + num2 + ")) + 1))",
                                      "tan(" + num + " * " + num2 + ")",
                                      "((" + num + " && " + num2 + ") + 2)");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }

        /// <summary>
        /// Each of the three arguments exercises a different rewrite rule, and only the constant
        /// inside CHECK_BUS varies.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionFunctionFunction([ValueSource(nameof(Function3))]
            string[] function, [ValueSource(nameof(Constants))]string num)
        {
            // SIGNAL_RAW is expected as the wrapped variable with .raw, and FRONTNUMBER as
            // specialtagvalue("fn"). CHECK_BUS keeps its name in lower case, with its semicolon
            // turned into a comma.
            var IPE = string.Format(function[0], 
                                      "SIGNAL_RAW(" + SyntaxConverterBase.WrapVariableIPE("var01") + ")", 
                                      "COS(FRONTNUMBER)", 
                                      "CHECK_BUS(" + num + ";" + SyntaxConverterBase.WrapVariableIPE("var02") + ")");
            var CTC = string.Format(function[1],
                                      SyntaxConverterBase.WrapVariableCTC("var01") + ".raw",
                                      "cos(specialtagvalue(\"fn\"))",
                                      "check_bus(" + num + "," + SyntaxConverterBase.WrapVariableCTC("var02") + ")");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, IPE);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(CTC, syntaxConverter.ExpressionCTC);
        }
    }
}
