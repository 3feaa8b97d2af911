/*
 * Checks that ScriptExpressionSyntaxConverter rewrites two- and three-argument function calls into
 * their CTC form, for every mix of argument kinds: constant, variable, bracketed expression and
 * nested function. Each test fills the input template function[0] and the expected-output template
 * function[1] with matching argument texts, builds the converter from the input, and compares its
 * ExpressionCTC with the expected string. Function2, Function3 and Constants supply the rows, and
 * NUnit runs every combination of the listed ValueSource parameters.
 */
namespace EldeLio.Configuration.Tests
{
    using EldeLio.Configuration.HelperClasses;
    using NUnit.Framework;

    public partial class ScriptExpressionConverterTests
    {
        /// <summary>
        /// With two ValueSource parameters NUnit runs one case per pair, so each Function2 template
        /// is tried against every entry of Constants.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_ConstantFunction(
            [ValueSource(nameof(Function2))] string[] function,
            [ValueSource(nameof(Constants))] string num)
        {
            // The same constant fills {0} in both templates because constants are expected to pass
            // through unchanged. The second argument shows two rewrites the converter must make:
            // COS becomes cos and AND becomes &&.
            string infix = string.Format(function[0], num, "COS(3 AND 5)");
            string postfix = string.Format(function[1], num, "cos(3 && 5)");

            // The converter does its work in the constructor, because the tests read Error and
            // ExpressionCTC straight after construction with no other call.
            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            // The error code is checked before the output string, so a conversion that fails
            // reports its error code rather than a string mismatch.
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_VariableVariable(
            [ValueSource(nameof(Function2))] string[] function)
        {
            // The same variable name fills both slots. The input wraps it with WrapVariableIPE and
            // the expected output wraps it with WrapVariableCTC, so the test relies on the
            // converter mapping one wrapping to the other.
            string infix = string.Format(function[0], SyntaxConverterBase.WrapVariableIPE("var 01"), SyntaxConverterBase.WrapVariableIPE("var 01"));
            string postfix = string.Format(function[1], SyntaxConverterBase.WrapVariableCTC("var 01"), SyntaxConverterBase.WrapVariableCTC("var 01"));

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_VariableBracket(
            [ValueSource(nameof(Function2))] string[] function)
        {
            // The bracketed second argument nests a function inside two levels of parentheses. The
            // converter has to keep the brackets and the arithmetic as they are and rename only
            // TO_CHAR to toChar.
            string infix = string.Format(function[0], SyntaxConverterBase.WrapVariableIPE("var 01"), "(5 * (TO_CHAR(" + SyntaxConverterBase.WrapVariableIPE("var 02") + ") + 1))");
            string postfix = string.Format(function[1], SyntaxConverterBase.WrapVariableCTC("var 01"), "(5 * (toChar(" + SyntaxConverterBase.WrapVariableCTC("var 02") + ") + 1))");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_VariableFunction(
            [ValueSource(nameof(Function2))] string[] function)
        {
            // SYSTEM_TIME takes no parentheses in the input, but the expected output writes it as
            // a call, systemtime(). COS and TO_HEX are renamed around it.
            string infix = string.Format(function[0], SyntaxConverterBase.WrapVariableIPE("var 01"), "TO_HEX(92 / COS(SYSTEM_TIME))");
            string postfix = string.Format(function[1], SyntaxConverterBase.WrapVariableCTC("var 01"), "toHex(92 / cos(systemtime()))");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_BracketBracket(
            [ValueSource(nameof(Function2))] string[] function,
            [ValueSource(nameof(Constants))] string num,
            [ValueSource(nameof(Constants))] string num2)
        {
            // This input packs several rewrites into bracketed arguments. The semicolon argument
            // separators must become commas, and AND and OR must become && and ||. PARTITION_TOTAL
            // applied to a variable must turn into that variable followed by .total.
            string infix = string.Format(function[0], "(POW(" + num + ";(ABS(2 - PARTITION_TOTAL(" + SyntaxConverterBase.WrapVariableIPE("qwer") + ")) AND " + num2 + ")) + " + num + ")",
                "(CRC8_SUM(" + num + " OR " + num2 + ";" + num + ";" + num + " + 3) * SIGNAL_UNIT(" + SyntaxConverterBase.WrapVariableIPE("asdf") + "))");
            // In the expected form, SIGNAL_UNIT on a variable becomes the variable followed by
            // .unit, and CRC8_SUM is renamed crc8_calc. With num "1" and num2 "2", the first
            // argument would become (pow(1,(abs(2 - wrapped.total) && 2)) + 1).
            string postfix = string.Format(function[1], "(pow(" + num + ",(abs(2 - " + SyntaxConverterBase.WrapVariableCTC("qwer") + ".total) && " + num2 + ")) + " + num + ")",
                "(crc8_calc(" + num + " || " + num2 + "," + num + "," + num + " + 3) * " + SyntaxConverterBase.WrapVariableCTC("asdf") + ".unit)");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_BracketConstant(
            [ValueSource(nameof(Function2))] string[] function,
            [ValueSource(nameof(Constants))] string num,
            [ValueSource(nameof(Constants))] string num2)
        {
            // Only the OR inside the brackets changes, to ||. The trailing constant num passes
            // through as is.
            string infix = string.Format(function[0], "(" + num + " OR " + num2 + ")", num);
            string postfix = string.Format(function[1], "(" + num + " || " + num2 + ")", num);

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_BracketVariable(
            [ValueSource(nameof(Function2))] string[] function)
        {
            // A double-quoted literal used as a direct function argument is expected to come out
            // single-quoted. The FunctionFunction case below keeps double quotes inside
            // IS_VALID_SIGNAL.
            string infix = string.Format(function[0], "(1 OR 2)", "\"var 01\"");
            string postfix = string.Format(function[1], "(1 || 2)", "'var 01'");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_BracketFunction(
            [ValueSource(nameof(Function2))] string[] function,
            [ValueSource(nameof(Constants))] string num,
            [ValueSource(nameof(Constants))] string num2)
        {
            // Unlike AND and OR, XOR is expected unchanged in the output. The numeric literal with
            // a negative exponent must also survive while TO_INTEGER becomes toInteger.
            string infix = string.Format(function[0], "(" + num + " XOR " + num2 + ")", "TO_INTEGER(-1.92457E-154)");
            string postfix = string.Format(function[1], "(" + num + " XOR " + num2 + ")", "toInteger(-1.92457E-154)");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_FunctionFunction(
            [ValueSource(nameof(Function2))] string[] function)
        {
            // The quoted argument of IS_VALID_SIGNAL keeps its double quotes, while the function
            // names are rewritten to isValidSignal and toHex.
            string infix = string.Format(function[0], "IS_VALID_SIGNAL(\"asdf\")", "TO_HEX(-1.92457E-154)");
            string postfix = string.Format(function[1], "isValidSignal(\"asdf\")", "toHex(-1.92457E-154)");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_FunctionConstant(
            [ValueSource(nameof(Function2))] string[] function,
            [ValueSource(nameof(Constants))] string num)
        {
            string infix = string.Format(function[0], "LN(MEAS_TIME)", num);
            // MEAS_TIME is written without parentheses in the input and is expected as the call
            // meastime() inside ln.
            string postfix = string.Format(function[1], "ln(meastime())", num);

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_FunctionVariable(
            [ValueSource(nameof(Function2))] string[] function)
        {
            string infix = string.Format(function[0], "LN(MEAS_TIME)", SyntaxConverterBase.WrapVariableIPE("var 02"));
            string postfix = string.Format(function[1], "ln(meastime())", SyntaxConverterBase.WrapVariableCTC("var 02"));

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_FunctionBracket(
            [ValueSource(nameof(Function2))] string[] function)
        {
            // The first argument checks that a large exponent literal passes through unchanged.
            // The second checks that nested functions inside brackets are renamed and that the POW
            // separator becomes a comma.
            string infix = string.Format(function[0], "CEIL(1.9514E+90)", "(LN(SQRT(44) - 91.1) AND POW(3;6))");
            string postfix = string.Format(function[1], "ceil(1.9514E+90)", "(ln(sqrt(44) - 91.1) && pow(3,6))");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        /// <summary>
        /// This case uses Function3 with three Constants parameters, so NUnit runs one case per
        /// template for every ordered triple of constants, including repeats.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantConstantConstant(
            [ValueSource(nameof(Function3))] string[] function,
            [ValueSource(nameof(Constants))] string num,
            [ValueSource(nameof(Constants))] string num2,
            [ValueSource(nameof(Constants))] string num3)
        {
            // All three constants are put into both templates unchanged. Any difference between
            // input and expected output comes only from the Function3 template pair.
            string infix = string.Format(function[0], num, num2, num3);
            string postfix = string.Format(function[1], num, num2, num3);

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantConstantVariable(
            [ValueSource(nameof(Function3))] string[] function,
            [ValueSource(nameof(Constants))] string num,
            [ValueSource(nameof(Constants))] string num2)
        {
            // The third slot holds a wrapped variable, which checks that the variable rewriting
            // still applies after two constant arguments.
            string infix = string.Format(function[0], num, num2, SyntaxConverterBase.WrapVariableIPE("var 01"));
            string postfix = string.Format(function[1], num, num2, SyntaxConverterBase.WrapVariableCTC("var 01"));

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_ConstantConstantBracket(
            [ValueSource(nameof(Function3))] string[] function,
            [ValueSource(nameof(Constants))] string num,
            [ValueSource(nameof(Constants))] string num2)
        {
            // The bracketed third argument reuses num and num2 with *. The expected text is the
            // same as the input, because neither multiplication nor parentheses are rewritten.
            string infix = string.Format(function[0], num, num2, "(" + num + " * " + num2 + ")");
            string postfix = string.Format(function[1], num, num2, "(" + num + " * " + num2 + ")");

            var syntaxConverter = new ScriptExpressionSyntaxConverter(null, infix);

            Assert.AreEqual(SyntaxConverterErrorCode.NoError, syntaxConverter.Error.ErrorCode);
            Assert.AreEqual(postfix, syntaxConverter.ExpressionCTC);
        }
    }
}
