/*
 * Checks that ScriptExpressionSyntaxConverter turns an IPE-style call to a three-argument function
 * into the matching CTC-style text, where the first argument is always a variable. Each test fills
 * the two format templates of a Function3 pair with the same three arguments: index 0 gives the
 * input and index 1 the expected output. The second and third arguments vary among constants,
 * bracketed expressions, variables and nested function calls. The converter is built from the
 * input string alone, and its Error and ExpressionCTC are read straight after construction with no
 * further call.
 */
using EldeLio.Configuration.HelperClasses;
using NUnit.Framework;
using static EldeLio.Configuration.HelperClasses.SyntaxConverterBase;

namespace EldeLio.Configuration.Tests
{
  public partial class ScriptExpressionConverterTests
  {
    /// <summary>
    /// NUnit combines the two ValueSource parameters, so this case runs once for every pairing of a
    /// Function3 template pair with a Constants value.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableConstantBracket(
      [ValueSource(nameof(Function3))] string[] function,
      [ValueSource(nameof(Constants))] string num)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), num, "(" + num + " * " + num + ")");
      // The expected text differs from the input only in how the variable is wrapped, while the
      // constant and the bracket stay the same. With num as "2", for example, the third argument
      // is "(2 * 2)" in both strings.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), num, "(" + num + " * " + num + ")");
      // The first constructor argument is null throughout these tests, and the converted result is
      // already on the instance when the constructor returns.
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      // This runs after the error-code check, so a failed conversion is reported by its error code
      // rather than as a text mismatch.
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableConstantFunction(
      [ValueSource(nameof(Function3))] string[] function,
      [ValueSource(nameof(Constants))] string num)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), num, "ABS(" + num + " * " + num + ")");
      // Upper-case ABS in the input must come out as lower-case abs, so function names are
      // converted inside arguments as well as in the outer call.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), num, "abs(" + num + " * " + num + ")");
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableVariableConstant(
      [ValueSource(nameof(Function3))] string[] function,
      [ValueSource(nameof(Constants))] string num)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 02"), WrapVariableIPE("var 01"), num);
      // The variables are passed as var 02 then var 01, so the expected output checks that the
      // converter keeps the arguments in the order written.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 02"), WrapVariableCTC("var 01"), num);
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableVariableVariable(
      [ValueSource(nameof(Function3))] string[] function)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), WrapVariableIPE("var 02"), WrapVariableIPE("var 03"));
      // All three arguments are variables, so this case needs three separate variable rewrites
      // inside one call.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), WrapVariableCTC("var 02"), WrapVariableCTC("var 03"));
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableVariableBracket(
      [ValueSource(nameof(Function3))] string[] function)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), WrapVariableIPE("var 02"), "(1 + 2)");
      // The bracket holds fixed integers rather than a Constants value, so this test runs once per
      // Function3 entry only.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), WrapVariableCTC("var 02"), "(1 + 2)");
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableVariableFunction(
      [ValueSource(nameof(Function3))] string[] function)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), WrapVariableIPE("var 02"), "ABS(" + WrapVariableIPE("var 01") + ")");
      // var 01 appears twice, once as the first argument and once inside abs, so every occurrence
      // must be rewritten, including one nested in another call.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), WrapVariableCTC("var 02"), "abs(" + WrapVariableCTC("var 01") + ")");
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableBracketConstant(
      [ValueSource(nameof(Function3))] string[] function,
      [ValueSource(nameof(Constants))] string num)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), "(" + num + " * " + num + ")", num);
      // These are the same pieces as the constant-then-bracket case with the second and third
      // positions swapped, so position must not change how a bracket or constant comes through.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), "(" + num + " * " + num + ")", num);
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableBracketVariable(
      [ValueSource(nameof(Function3))] string[] function)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), "(5 - 2)", WrapVariableIPE("var 02"));
      // A bracket between two variables must stay intact while both variables around it are
      // rewritten.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), "(5 - 2)", WrapVariableCTC("var 02"));
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableBracketBracket(
      [ValueSource(nameof(Function3))] string[] function)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), "(1 + 1)", "(12 + 2)");
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), "(1 + 1)", "(12 + 2)");
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableBracketFunction(
      [ValueSource(nameof(Function3))] string[] function)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), "(8 - 3)", "SIN(5)");
      // SIN(5) must become sin(5), with the numeric literal inside left as it is.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), "(8 - 3)", "sin(5)");
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableFunctionConstant(
      [ValueSource(nameof(Function3))] string[] function,
      [ValueSource(nameof(Constants))] string num)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), "TAN(" + num + " / " + num + ")", num);
      // The division inside tan is expected unchanged, unlike the AND operator in a later case,
      // which is rewritten.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), "tan(" + num + " / " + num + ")", num);
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableFunctionVariable(
      [ValueSource(nameof(Function3))] string[] function)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), "TAN(" + WrapVariableIPE("var 01") + ")", WrapVariableIPE("var 02"));
      // var 01 is both the first argument and the argument of tan, so both of its occurrences must
      // be rewritten.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), "tan(" + WrapVariableCTC("var 01") + ")", WrapVariableCTC("var 02"));
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableFunctionBracket(
      [ValueSource(nameof(Function3))] string[] function,
      [ValueSource(nameof(Constants))] string num)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), "ASIN(" + num + ")", "((" + num + " AND " + num + ") + 2)");
      // Two rewrites happen in one call here: ASIN becomes asin, and the word operator AND becomes
      // &&. Both parentheses of the doubly nested bracket must be kept.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), "asin(" + num + ")", "((" + num + " && " + num + ") + 2)");
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_VariableFunctionFunction(
      [ValueSource(nameof(Function3))] string[] function)
    {
      // Arrange
      var expressionIPE = string.Format(function[0], WrapVariableIPE("var 01"), "ATAN(" + WrapVariableIPE("var 02") + ")", "COSH(" + WrapVariableIPE("var 03") + ")");
      // Both later arguments are function calls that each wrap a different variable, so function
      // names and variables are converted at two nesting levels in the same expression.
      var expressionCTC = string.Format(function[1], WrapVariableCTC("var 01"), "atan(" + WrapVariableCTC("var 02") + ")", "cosh(" + WrapVariableCTC("var 03") + ")");
      var impl = new ScriptExpressionSyntaxConverter(null, expressionIPE);

      // Assert
      Assert.AreEqual(SyntaxConverterErrorCode.NoError, impl.Error.ErrorCode);
      Assert.AreEqual(expressionCTC, impl.ExpressionCTC);
    }
  }
}
