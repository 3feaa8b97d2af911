/*
 * Tests how FormulaSyntaxConverter turns formula text into CTC text, covering special cases and
 * errors. The special cases are MF calls, functions that accept only a variable, lin table
 * functions and special operands, and the errors are wrong argument counts and misplaced brackets.
 * Each test builds a converter from a formula string and then reads ExpressionCTC or
 * Error.ErrorCode, with no other call in between. On success the expected CTC text is compared
 * exactly. On failure the test checks the error code and that no CTC text was produced.
 * Parameterized cases come from the ValueSource members named in each test.
 */
#define DEBUG
#define TRACE

using System;
using EldeLio.Configuration.HelperClasses;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
  public partial class FormulaConverterTests
  {
    #region Tests
    #region ConvertToCTC
    /// <summary>
    /// MF becomes mf with two arguments and mfr with three, and the four cases check that two calls
    /// on the same variable in one formula each keep their own form, whatever their order. For
    /// example, MF(var1;5;1) + MF(var1;5) must give mfr('var1',5,1) + mf('var1',5), not two mfr
    /// calls.
    /// </summary>
    [Test]
    public void ConvertToCTC_CTCPI2744_NoError()
    {
      // These locals are reused by all four sub-tests, and the first failing Assert ends the
      // method, so later sub-tests are not reached.
      string formula;
      string expected;
      string actual;

      // test 1
      formula = $"MF({SyntaxConverterBase.WrapVariableIPE("var1")};5) + MF({SyntaxConverterBase.WrapVariableIPE("var1")};5)";
      expected = $"mf('var1',5) + mf('var1',5)";
      actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);

      // test 2
      formula = $"MF({SyntaxConverterBase.WrapVariableIPE("var1")};5) + MF({SyntaxConverterBase.WrapVariableIPE("var1")};5;1)";
      expected = $"mf('var1',5) + mfr('var1',5,1)";
      actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);

      // test 3
      formula = $"MF({SyntaxConverterBase.WrapVariableIPE("var1")};5;1) + MF({SyntaxConverterBase.WrapVariableIPE("var1")};5)";
      expected = $"mfr('var1',5,1) + mf('var1',5)";
      actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);

      // test 4
      formula = $"MF({SyntaxConverterBase.WrapVariableIPE("var1")};5;1) + MF({SyntaxConverterBase.WrapVariableIPE("var1")};5;1)";
      expected = $"mfr('var1',5,1) + mfr('var1',5,1)";
      actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    /// <summary>
    /// Passing a bare constant to a function from function01s must fail with InvalidOperand, so
    /// these functions accept only a variable as their one argument.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithSpecialTreatment_Constant([ValueSource(nameof(function01s))] string[] function,
                                                                    [ValueSource(nameof(constants))] string num)
    {
      // arrange
      string formula = function[0] + '(' + num + ')';
      string expected = string.Format(function[1], SyntaxConverterBase.WrapVariableCTC(num));
      
      // act
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(formula);

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.InvalidOperand, converter.Error.ErrorCode);
      // Is.Null.Or.Empty lets a failed conversion leave ExpressionCTC either null or empty, and
      // every error test below relies on this same check.
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// function[1] is used as a string.Format pattern, and the CTC-wrapped name "var01" is
    /// substituted into it. The converted output must match that result exactly.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithSpecialTreatment_Variable([ValueSource(nameof(function01s))] string[] function)
    {
      // arrange
      string formula = function[0] + '(' + SyntaxConverterBase.WrapVariableIPE("var01") + ')';
      string expected = string.Format(function[1], SyntaxConverterBase.WrapVariableCTC("var01"));

      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    /// <summary>
    /// A bracketed expression built only from constants, such as 3 + (3 * 3), is also rejected with
    /// InvalidOperand, just like a single constant.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithSpecialTreatment_Bracket([ValueSource(nameof(function01s))] string[] function,
                                                                    [ValueSource(nameof(constants))] string num)
    {
      // arrange
      string formula = function[0] + '(' + num + " + (" + num + " * " + num + "))";

      // act
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(formula);

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.InvalidOperand, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// An operator expression such as -45&lt;&lt;2 as the argument is also rejected, even though it
    /// contains no variable or bracket issue of its own.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithSpecialTreatment_Function([ValueSource(nameof(function01s))] string[] function)
    {
      // arrange
      string formula = function[0] + "(-45<<2)";

      // act
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(formula);

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.InvalidOperand, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// For each lin operation, the first argument is the input and the remaining eight values are
    /// four table points of two values each. The call becomes a calctable reference to a generated
    /// table name plus the input. For example, with num "3" the result is
    /// calctable("'_calctable_0'",3).
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionLin_Constant([ValueSource(nameof(linOperations))] string operation,
                                                  [ValueSource(nameof(constants))] string num)
    {
      // arrange
      string formula = operation + '(' + num + ";1;2;3;4;5;6;7;8)";
      // The table values do not appear in the CTC text; only the generated name and the input
      // argument do. The name ends in _0 for the single table in this formula.
      string expected = "calctable(\"'_calctable_0'\"," + num + ')';

      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    [Test]
    public void ConvertToCTC_FunctionLin_Variable([ValueSource(nameof(linOperations))] string operation)
    {
      // arrange
      string formula = operation + '(' + SyntaxConverterBase.WrapVariableIPE("var01") + ";1;2;3;4;5;6;7;8)";
      // A variable input is written in CTC form through WrapVariableCTC, in the same way the
      // special-treatment functions handle it.
      string expected = "calctable(\"'_calctable_0'\"," + SyntaxConverterBase.WrapVariableCTC("var01") + ')';
      
      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    [Test]
    public void ConvertToCTC_FunctionLin_Bracket([ValueSource(nameof(linOperations))] string operation,
                                                  [ValueSource(nameof(constants))] string num)
    {
      // arrange
      string formula = operation + "((" + num + " + (" + num + "));1;2;3;4;5;6;7;8)";
      // The bracket structure of the input argument is copied unchanged into the calctable call.
      string expected = "calctable(\"'_calctable_0'\",(" + num + " + (" + num + ")))";
      
      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    [Test]
    public void ConvertToCTC_FunctionLin_Function([ValueSource(nameof(linOperations))] string operation)
    {
      // arrange
      string formula = operation + "(ATAN(4) + 3^5;1;2;3;4;5;6;7;8)";
      // The input argument is itself converted: ATAN becomes atan and 3^5 becomes pow(3,5) inside
      // the calctable call.
      string expected = "calctable(\"'_calctable_0'\",atan(4) + pow(3,5))";

      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    [Test]
    public void ConvertToCTC_FunctionLin_Prefix([ValueSource(nameof(linOperations))] string operation)
    {
      // arrange
      string formula = operation + "(0;1;2;3;4)";
      // The calctablePrefix is joined to the table name with an underscore, giving
      // prefix_calctable_0. Without a prefix, the other tests get a leading _calctable_0. This
      // formula has the input 0 and two table points, (1,2) and (3,4).
      string expected = "calctable(\"'prefix_calctable_0'\",0)";
      
      // act
      string actual = new FormulaSyntaxConverter(formula, calctablePrefix: "prefix").ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    /// <summary>
    /// Range(2, 16) includes both ends, so 15 point counts are run for each lin operation, and each
    /// of them must convert without error.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionLin_ValidTablepointCount([ValueSource(nameof(linOperations))] string operation,
                                                              [Range(2, 16)] int tablepointCount)
    {
      // arrange
      string arguments = "";
      // Each loop pass adds one table point as two equal values. For example, tablepointCount 3
      // builds ";0;0;1;1;2;2", so the formula is op(0;0;0;1;1;2;2).
      for (int i = 0; i < tablepointCount; i++)
        arguments += ";" + i + ";" + i;
      string formula1 = operation + "(0" + arguments + ")";
      string expected = "calctable(\"'_calctable_0'\",0)";

      // act
      string actual = new FormulaSyntaxConverter(formula1).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    /// <summary>
    /// Point counts of 0, 1 and 17 lie outside the accepted 2–16 range and must fail with
    /// IllegalFunctionArgumentCount. With 0 the formula is just op(0).
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionLin_InvalidTablepointCount([ValueSource(nameof(linOperations))] string operation,
                                                                [Values(0, 1, 17)] int tablepointCount)
    {
      // arrange
      string arguments = "";
      for (int i = 0; i < tablepointCount; i++)
        arguments += ";" + i + ";" + i;
      string formula = operation + "(0" + arguments + ")";

      // act
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(formula);

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// Each specialOperands entry pairs the input text (index 0) with its expected CTC text (index
    /// 1). Here the operand is the whole formula.
    /// </summary>
    [Test]
    public void ConvertToCTC_SpecialOperand_Standalone([ValueSource(nameof(specialOperands))] string[] operand)
    {
      // arrange
      string formula = operand[0];
      string expected = operand[1];

      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    /// <summary>
    /// The same operand must convert in the same way when it is the argument of SQRT, which becomes
    /// sqrt.
    /// </summary>
    [Test]
    public void ConvertToCTC_SpecialOperand_InFunction([ValueSource(nameof(specialOperands))] string[] operand)
    {
      // arrange
      string formula = "SQRT(" + operand[0] + ")";
      string expected = "sqrt(" + operand[1] + ")";

      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    /// <summary>
    /// Inside a bracketed subexpression, the operand is replaced and the surrounding text and
    /// spacing are kept.
    /// </summary>
    [Test]
    public void ConvertToCTC_SpecialOperand_InBracket([ValueSource(nameof(specialOperands))] string[] operand)
    {
      // arrange
      string formula = "5 + (" + operand[0] + " - 1)";
      string expected = "5 + (" + operand[1] + " - 1)";

      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    /// <summary>
    /// The ^ operator becomes pow with the converted operand as its base. The exponent 1.12E+24 is
    /// copied exactly as written.
    /// </summary>
    [Test]
    public void ConvertToCTC_SpecialOperand_InExpression([ValueSource(nameof(specialOperands))] string[] operand)
    {
      // arrange
      string formula = "5 + " + operand[0] + "^1.12E+24";
      string expected = "5 + pow(" + operand[1] + ",1.12E+24)";

      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }

    [Test]
    public void ConvertToCTC_Comment_IsIgnored()
    {
      // arrange
      string formula = "1 + 2#Hi I'm is a comment, please ignore me.# AND (5 - 2)";
      // The text between the two # marks is dropped, the space after the second # stays, and AND
      // becomes lower-case and. This gives "2 and" with a single space.
      string expected = "1 + 2 and (5 - 2)";

      // act
      string actual = new FormulaSyntaxConverter(formula).ExpressionCTC;

      // assert
      Assert.AreEqual(expected, actual);
    }


    /// <summary>
    /// function11 entries take one argument before them and one after. Starting the formula with
    /// one of them fails with InvalidStartingElementInExpression.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_NoPrecedingArg_Error([ValueSource(nameof(function11))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "1");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.InvalidStartingElementInExpression, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// Ending the formula with such a function leaves its following argument missing, which is
    /// reported as MissingFunctionArguments.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithPrecedingAndFollowingArgument_NoFollowingArg_Error([ValueSource(nameof(function11))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter("1" + function[0]);

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.MissingFunctionArguments, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// Empty brackets count as missing arguments, not as a wrong argument count. The following
    /// arity tests keep this distinction for each function group.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithOneFollowingArgument_NoArgs_Error([ValueSource(nameof(function01))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "()");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.MissingFunctionArguments, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// Two arguments for a one-argument function give IllegalFunctionArgumentCount, not
    /// MissingFunctionArguments.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithOneFollowingArgument_TooManyArgs_Error([ValueSource(nameof(function01))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "(1;2)");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    [Test]
    public void ConvertToCTC_FunctionWithTwoFollowingArguments_NoArgs_Error([ValueSource(nameof(function02))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "()");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.MissingFunctionArguments, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    [Test]
    public void ConvertToCTC_FunctionWithTwoFollowingArguments_TooFewArgs_Error([ValueSource(nameof(function02))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "(1)");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    [Test]
    public void ConvertToCTC_FunctionWithTwoFollowingArguments_TooManyArgs_Error([ValueSource(nameof(function02))] string[] function)
    {
      // mf has an optional parameter
      string formula;
      // MF allows an optional third argument, so it needs four arguments to exceed its limit.
      // Every other two-argument function already fails with three.
      if (function[0] != "MF")
        formula = function[0] + "(1;2;3)";
      else
        formula = function[0] + "(1;2;3;4)";

      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(formula);

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_NoArgs_Error([ValueSource(nameof(function03))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "()");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.MissingFunctionArguments, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_TooFewArgs_Error([ValueSource(nameof(function03))] string[] function)
    {
      string formula;
      // If MF is among the three-argument entries, one argument is enough to be too few, since two
      // is a valid MF call. The other functions need two arguments to fail.
      if (function[0] ==  "MF") // mf has an optional parameter
        formula = function[0] + "(1)";
      else
        formula = function[0] + "(1;2)";

      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(formula);

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    [Test]
    public void ConvertToCTC_FunctionWithThreeFollowingArguments_TooManyArgs_Error([ValueSource(nameof(function03))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "(1;2;3;4)");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// The special-treatment functions follow the same arity rules as the others: empty brackets
    /// give MissingFunctionArguments and two arguments give IllegalFunctionArgumentCount.
    /// </summary>
    [Test]
    public void ConvertToCTC_FunctionWithSpecialTreatment_NoArgs_Error([ValueSource(nameof(function01s))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "()");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.MissingFunctionArguments, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    [Test]
    public void ConvertToCTC_FunctionWithSpecialTreatment_TooManyArgs_Error([ValueSource(nameof(function01s))] string[] function)
    {
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter(function[0] + "(1;2)");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// Two malformed bracket forms produce different errors. In "ABS((-5)", one bracket is never
    /// closed, which gives BracketLevelMismatch. In "ABS(-5()", an opening bracket directly after
    /// the operand -5 gives CannotFollow.
    /// </summary>
    [Test]
    public void ConvertToCTC_IllegalBracketElement_Error()
    {
      // test 1
      // arrange
      FormulaSyntaxConverter converter = new FormulaSyntaxConverter("ABS((-5)");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.BracketLevelMismatch, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);

      // test 2
      // arrange
      converter = new FormulaSyntaxConverter("ABS(-5()");

      // assert
      Assert.AreEqual(SyntaxConverterErrorCode.CannotFollow, converter.Error.ErrorCode);
      Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
    }

    /// <summary>
    /// This checks CanFollow for an opening bracket directly, which is the rule behind the
    /// CannotFollow case above. The bracket may start the formula (a null predecessor) or follow a
    /// non-operand, but it may not follow an operand.
    /// </summary>
    [Test]
    public void OperatorBracketOpen_CanFollow_AsExpected()
    {
      // arrange
      FormulaSyntaxConverter.OperatorBracketOpen operatorSyntax =
        new FormulaSyntaxConverter.OperatorBracketOpen();
      // The two elements differ only in isEverything and isOperand, and the empty text plays no
      // part in the assertions.
      FormulaElementStub nonOperandElement = new FormulaElementStub(isEverything: true, text: "") { isOperand = false };
      FormulaElementStub operandElement = new FormulaElementStub(isEverything: false, text: "") { isOperand = true };

      // assert
      Assert.IsTrue(operatorSyntax.CanFollow(null));
      Assert.IsTrue(operatorSyntax.CanFollow(nonOperandElement));
      Assert.IsFalse(operatorSyntax.CanFollow(operandElement));
    }
    #endregion ConvertToCTC
    #endregion Tests
  }
}
