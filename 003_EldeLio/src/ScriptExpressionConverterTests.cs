/*
 * Tests script-expression conversion by building an input string and its expected output from
 * shared value sources. Each test constructs a ScriptExpressionSyntaxConverter with the input as
 * the second argument and every other argument null, then reads the converted text from
 * ExpressionCTC. Inputs use upper-case underscore function names with ';' between arguments, while
 * expected outputs use camel-case names with ',' (TO_HEX_FULL(a;b) becomes toHexFull(a,b)).
 * Operator pairs, constants and function templates come from the MathOperators, Constants,
 * Function1, Function2 and StringFunctions sources of this partial class, and every test checks
 * the error code before the text.
 */
namespace EldeLio.Configuration.Tests
{
    using EldeLio.Configuration.HelperClasses;
    using System.Linq;
    using NUnit.Framework;

    [TestFixture]
    public partial class ScriptExpressionConverterTests
    {
        private const string ActiveSignalName = "Signal 01";
        private const string InactiveSignalName = "Signal 02";
        private const string ActiveSignalReference = "SignalRef 01";
        private const string InactiveSignalReference = "SignalRef 02";
        private const string ActiveTriggerName = "Trigger 01";
        private const string InactiveTriggerName = "Trigger 02";
        private const string ActiveMethodName = "Method 01";
        private const string InactiveMethodName = "Method 02";
        private const string ActiveRingbufferMethodName = "Ringbuffer method 01";
        private const string InactiveRingbufferMethodName = "Ringbuffer method 02";
        private const string ActiveStationName = "Station 01";
        private const string InactiveStationName = "Station 02";
        private const string DaqListName1 = "DaqList 01";
        private const string DaqListName2 = "DaqList 02";
        private const string ActiveDatasetName = "Dataset 01";
        private const string InactiveDatasetName = "Dataset 02";
        private const string BusConnectorName = "BusConnector 01";
        private const string ActivePartitionName = @"internal";
        private const string InactivePartitionName = @"external";

        /// <summary>
        /// NUnit combines every value of each ValueSource parameter with every other, so this test
        /// runs once per operator pair and per ordered pair of constants, including a constant
        /// paired with itself.
        /// </summary>
        [Test]
        public void ConvertToCTC_BasicArithmetic_ConstantConstant([ValueSource(nameof(MathOperators))] string[] operation, [ValueSource(nameof(Constants))] string num, [ValueSource(nameof(Constants))] string num2)
        {
            // Arrange
            var stringCTC = num + operation[0] + num2;
            // Index 0 of an operator pair goes into the input and index 1 into the expected
            // output; everything else is concatenated identically, so operands and spacing must
            // come through the conversion unchanged.
            var expectedStringIPE = num + operation[1] + num2;

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            // Conversion happens inside the constructor, since the results are read straight from
            // Error and ExpressionCTC with no further call; the error code is asserted first so a
            // failed conversion is reported as such rather than as a string mismatch.
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_BasicArithmetic_ConstantBracket([ValueSource(nameof(MathOperators))] string[] operation, [ValueSource(nameof(Constants))] string num, [ValueSource(nameof(Constants))] string num2)
        {
            // Arrange
            var stringCTC = num + operation[0] + "(" + num + " + " + num2 + ")";
            // The right operand is a bracketed sum with spaces, e.g. "(2 + 3)", which must appear
            // in the output exactly as written.
            var expectedStringIPE = num + operation[1] + "(" + num + " + " + num2 + ")";

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_BasicArithmetic_ConstantFunction([ValueSource(nameof(MathOperators))] string[] operation, [ValueSource(nameof(Constants))] string num)
        {
            // Arrange
            var stringCTC = num + operation[0] + "ABS(-5)";
            // Only the function name changes here: ABS becomes abs, and the unary minus inside the
            // argument is kept.
            var expectedStringIPE = num + operation[1] + "abs(-5)";

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_BasicArithmetic_BracketBracket([ValueSource(nameof(MathOperators))] string[] operation, [ValueSource(nameof(Constants))] string num, [ValueSource(nameof(Constants))] string num2)
        {
            // Arrange
            var stringCTC = "(" + num + " + " + num2 + ")" + operation[0] + "(" + num + " + " + num2 + ")";
            // Both operands are bracketed, checking that the operator is mapped even when it sits
            // between a closing and an opening parenthesis.
            var expectedStringIPE = "(" + num + " + " + num2 + ")" + operation[1] + "(" + num + " + " + num2 + ")";

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_BasicArithmetic_BracketConstant([ValueSource(nameof(MathOperators))] string[] operation, [ValueSource(nameof(Constants))] string num, [ValueSource(nameof(Constants))] string num2)
        {
            // Arrange
            var stringCTC = "(" + num + " + " + num2 + ")" + operation[0] + num;
            var expectedStringIPE = "(" + num + " + " + num2 + ")" + operation[1] + num;

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_BasicArithmetic_BracketFunction([ValueSource(nameof(MathOperators))] string[] operation, [ValueSource(nameof(Constants))] string num, [ValueSource(nameof(Constants))] string num2)
        {
            // Arrange
            var stringCTC = "(" + num + " + " + num2 + ")" + operation[0] + "TO_HEX_FULL(" + num + ";" + num2 + ")";
            // Worked example: with num "2" and num2 "3", the right operand TO_HEX_FULL(2;3) is
            // expected as toHexFull(2,3), so both the name and the argument separator are
            // rewritten.
            var expectedStringIPE = "(" + num + " + " + num2 + ")" + operation[1] + "toHexFull(" + num + "," + num2 + ")";

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_BasicArithmetic_FunctionFunction([ValueSource(nameof(MathOperators))] string[] operation)
        {
            // Arrange
            var stringCTC = "TO_ASCII(10.999;15;1)" + operation[0] + "TO_INTEGER(SYSTEM_TIME)";
            // A bare SYSTEM_TIME used as an argument is expected to gain call parentheses and
            // become systemtime(), nested inside the converted toInteger(...).
            var expectedStringIPE = "toASCII(10.999,15,1)" + operation[1] + "toInteger(systemtime())";

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_MathOperator_FunctionConstant([ValueSource(nameof(MathOperators))] string[] operation, [ValueSource(nameof(Constants))] string num)
        {
            // Arrange
            var stringCTC = "SQRT(25)" + operation[0] + num;
            // The function comes first here, so the operator mapping must also work right after a
            // closing parenthesis followed by a constant.
            var expectedStringIPE = "sqrt(25)" + operation[1] + num;

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_MathOperator_FunctionBracket([ValueSource(nameof(MathOperators))] string[] operation, [ValueSource(nameof(Constants))] string num, [ValueSource(nameof(Constants))] string num2)
        {
            // Arrange
            var stringCTC = "TO_ASCII(25;-25)" + operation[0] + "(" + num + " + " + num2 + ")";
            // A negative second argument, TO_ASCII(25;-25), must keep its minus sign while ';'
            // becomes ','.
            var expectedStringIPE = "toASCII(25,-25)" + operation[1] + "(" + num + " + " + num2 + ")";

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_Constant([ValueSource(nameof(Function1))] string[] function, [ValueSource(nameof(Constants))] string num)
        {
            // Arrange
            var stringCTC = string.Format(function[0], num);
            // Function1 entries are format templates with a single {0} slot; string.Format throws
            // a FormatException if a template refers to an index beyond the one argument passed.
            var expectedStringIPE = string.Format(function[1], num);

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_Variable([ValueSource(nameof(Function1))] string[] function)
        {
            // Arrange
            var variableSyntaxCTC = ScriptExpressionSyntaxConverter.WrapVariableCTC("var 01");
            // Both template elements must match for an entry to count as a string function, so a
            // pair that only shares its input template is treated as a non-string function.
            if (StringFunctions.Any(x => x[0] == function[0] && x[1] == function[1]))
            {
                // For string functions the expected variable keeps the same wrapping as the input,
                // which is always built with WrapVariableIPE; for all other functions the wrapping
                // is expected to change to the WrapVariableCTC form.
                variableSyntaxCTC = ScriptExpressionSyntaxConverter.WrapVariableIPE("var 01");
            }

            // The input always wraps the variable with WrapVariableIPE, whatever the function, so
            // only the expectation varies between the two cases above.
            var stringCTC = string.Format(function[0], ScriptExpressionSyntaxConverter.WrapVariableIPE("var 01"));
            var expectedStringIPE = string.Format(function[1], variableSyntaxCTC);

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_Bracket([ValueSource(nameof(Function1))] string[] function, [ValueSource(nameof(Constants))] string num)
        {
            // Arrange
            var stringCTC = string.Format(function[0], num + " + (" + num + ")");
            var expectedStringIPE = string.Format(function[1], num + " + (" + num + ")");

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_Function([ValueSource(nameof(Function1))] string[] function)
        {
            // Arrange
            string stringCTC;
            string expectedStringIPE;
            // The outer function comes from Function1, while the inner call is fixed, so nesting
            // is exercised for every template.
            stringCTC = string.Format(function[0], "IS_VALID_SIGNAL(SYSTEM_TIME_FORMATTED)");
            // SYSTEM_TIME_FORMATTED is expected as the call systemtimeString(), and
            // IS_VALID_SIGNAL as isValidSignal.
            expectedStringIPE = string.Format(function[1], "isValidSignal(systemtimeString())");

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_ConstantConstant([ValueSource(nameof(Function2))] string[] function, [ValueSource(nameof(Constants))] string num, [ValueSource(nameof(Constants))] string num2)
        {
            // Arrange
            var stringCTC = string.Format(function[0], num, num2);
            // Function2 templates hold {0} and {1}, filled in the same order in input and expected
            // output, so argument order must be preserved.
            var expectedStringIPE = string.Format(function[1], num, num2);

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_ConstantVariable([ValueSource(nameof(Function2))] string[] function, [ValueSource(nameof(Constants))] string num)
        {
            // Arrange
            var stringCTC = string.Format(function[0], num, ScriptExpressionSyntaxConverter.WrapVariableIPE("var 01"));
            // The first argument is a constant that stays as is, while the second is a variable
            // whose wrapping is expected to change from the WrapVariableIPE form to the
            // WrapVariableCTC form.
            var expectedStringIPE = string.Format(function[1], num, ScriptExpressionSyntaxConverter.WrapVariableCTC("var 01"));

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_ConstantBracket([ValueSource(nameof(Function2))] string[] function, [ValueSource(nameof(Constants))] string num)
        {
            // Arrange
            var stringCTC = string.Format(function[0], num, "(" + num + " - " + num + ")");
            // The second argument is a bracketed subtraction such as "(2 - 2)", whose spacing and
            // operator must survive the conversion unchanged.
            var expectedStringIPE = string.Format(function[1], num, "(" + num + " - " + num + ")");

            // Act
            var converter = new ScriptExpressionSyntaxConverter(null, stringCTC, null, null, null, null, null, null, null, null, null, null);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expectedStringIPE, converter.ExpressionCTC);
        }
    }
}
