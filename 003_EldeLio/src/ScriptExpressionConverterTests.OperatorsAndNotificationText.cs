/*
 * Exercises ScriptExpressionSyntaxConverter, which turns an input expression into a CTC string.
 * Each conversion test builds the converter with the expression and nulls elsewhere, then reads
 * Error.ErrorCode, ExpressionCTC or ContainsHTML right away, so conversion finishes inside the
 * constructor. The remaining tests check the grammar rules through CanFollow on individual
 * operator element classes, feeding them ScriptExpressionElementStub instances whose flags mark
 * what kind of element comes before. Cases with fixed expected text also check how quotes,
 * apostrophes and control characters are escaped in the output.
 */
using System;
using EldeLio.Configuration.HelperClasses;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
    public partial class ScriptExpressionConverterTests
    {
        /// <summary>
        /// Each case pairs a malformed SIGNAL_VALUE call with its expected code: empty parentheses
        /// give MissingFunctionArguments, a numeric literal gives InvalidOperand, and a bare word
        /// gives SyntaxErrorNear. A tagged string, TRIGGER_STATE or two adjacent strings give
        /// CannotFollow.
        /// </summary>
        [TestCase("SIGNAL_VALUE()", SyntaxConverterErrorCode.MissingFunctionArguments)]
        [TestCase("SIGNAL_VALUE(1)", SyntaxConverterErrorCode.InvalidOperand)]
        [TestCase("SIGNAL_VALUE(asdf)", SyntaxConverterErrorCode.SyntaxErrorNear)]
        [TestCase("SIGNAL_VALUE(<some tag>\"var\")", SyntaxConverterErrorCode.CannotFollow)]
        [TestCase("SIGNAL_VALUE(TRIGGER_STATE)", SyntaxConverterErrorCode.CannotFollow)]
        [TestCase("SIGNAL_VALUE(\"asdf\" \"asdf\")", SyntaxConverterErrorCode.CannotFollow)]
        public void ConvertToCTC_InvalidFunctionDeclaration_CausesError(string strIpe, SyntaxConverterErrorCode error)
        {
            // Only the expression argument is set, so these malformed inputs must be rejected
            // without any signal, parameter or other lookup data.
            var scriptExpression = new ScriptExpressionSyntaxConverter(null, strIpe, null, null, null, null, null, null, null, null, null, null);
            Assert.AreEqual(error, scriptExpression.Error.ErrorCode);
            // A failed conversion must leave ExpressionCTC null or empty rather than a partial
            // translation.
            Assert.That(scriptExpression.ExpressionCTC, Is.Null.Or.Empty);
        }

        [Test]
        public void ConvertToCTC_ValidNotificationText_ConvertsCorrectly()
        {
            var strIpe = "TEXT(\"Som' text fol\\owed by a function: \") + SIGNAL_VALUE(\"signal\") + TEXT(\" and some html <br/><table style=\\\"test\\\"><th>Header</th><tr>Row</tr></table><br /> with another text snippet at the end.\")";
            // Traced from the input: each TEXT argument becomes a double-quoted literal and the
            // apostrophe gains a backslash (Som' becomes Som\'). The lone backslash, the escaped
            // quotes and the HTML pass through unchanged, SIGNAL_VALUE("signal") becomes
            // 'signal'.value, and the + joins stay in place.
            var strCtc = "\"Som\\' text fol\\owed by a function: \" + 'signal'.value + \" and some html <br/><table style=\\\"test\\\"><th>Header</th><tr>Row</tr></table><br /> with another text snippet at the end.\"";
            var scriptExpression = new ScriptExpressionSyntaxConverter(null, strIpe, null, null, null, null, null, null, null, null, null, null);
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, scriptExpression.Error.ErrorCode);
            Assert.AreEqual(strCtc, scriptExpression.ExpressionCTC);
        }

        [TestCase("PARAMETER_VALUE(\"paramKey1\")", "\"paramValue1\"")]
        [TestCase("PARAMETER_VALUE(\"paramKey1\") + TEXT(\" and text\")", "\"paramValue1\" + \" and text\"")]
        [TestCase("TEXT(\"Param: \") + PARAMETER_VALUE(\"paramKey1\")", "\"Param: \" + \"paramValue1\"")]
        [TestCase("TEXT(\"Param: \") + PARAMETER_VALUE(\"paramKey1\") + TEXT(\" and text\")", "\"Param: \" + \"paramValue1\" + \" and text\"")]
        public void ConvertToCTC_NotificationTextContainingParameterKeys_ConvertsCorrectly(string strIpe, string strCtc)
        {
            // ProjectParameters goes in as the sixth constructor argument. The expected outputs
            // show paramKey1 replaced in place by the quoted literal "paramValue1", while
            // neighbouring TEXT pieces and + operators keep their order.
            var scriptExpression = new ScriptExpressionSyntaxConverter(null, strIpe, null, null, null, ProjectParameters, null, null, null, null, null, null);
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, scriptExpression.Error.ErrorCode);
            Assert.AreEqual(strCtc, scriptExpression.ExpressionCTC);
        }

        [Test]
        public void ConvertToCTC_ValidNotificationTextWithCharactersThatNeedToBeEscaped_ConvertsCorrectly()
        {
            var strIpe = "TEXT(\"Text with quotation marks \\\", apostrophe ' and \\ backslash that needs to be escaped.\r\nNewline as well as \ttab, \vvertical tab, \bbackspace, \abell, \fform feed, \rcarriage return and \nline feed.\")";
            var strCtc = "\"Text with quotation marks \\\", apostrophe \\' and \\ backslash that needs to be escaped.\r\nNewline as well as \ttab, \u000Bvertical tab, \bbackspace, \abell, \fform feed, \rcarriage return and \nline feed.\"";
            var scriptExpression = new ScriptExpressionSyntaxConverter(null, strIpe, null, null, null, null, null, null, null, null, null, null);
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, scriptExpression.Error.ErrorCode);
            Assert.AreEqual(strCtc, scriptExpression.ExpressionCTC);
        }

        //check ContainsHtml
        [TestCase("TEXT(\"Text without html\")", false)]
        [TestCase("1 + TEXT(\"Text without html\") * SIGNAL_VALUE(\"signal\")", false)]
        [TestCase("TEXT(\"Text with <html>\")", true)]
        [TestCase("1 + TEXT(\"Text with <html>\") * SIGNAL_VALUE(\"signal\")", true)]
        public void ContainsHtml_TextAsSpecified_RetrunsAsExpected(string text, bool isHtml)
        {
            // ContainsHTML is true in the two cases whose TEXT literal holds "<html>", whether the
            // TEXT stands alone or sits inside arithmetic with SIGNAL_VALUE. All four cases must
            // also convert with NoError, so a TEXT operand may be combined with + and *.
            var scriptExpression = new ScriptExpressionSyntaxConverter(null, text, null, null, null, null, null, null, null, null, null, null);
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, scriptExpression.Error.ErrorCode);
            Assert.AreEqual(isHtml, scriptExpression.ContainsHTML);
        }

        /// <summary>
        /// ValueSource pulls each case from ConstantStringOperands; element 0 of every array is the
        /// input expression and element 1 the expected CTC text.
        /// </summary>
        [Test]
        public void ConvertToCTC_OperandConstantString_ConvertsCorrectly([ValueSource("ConstantStringOperands")] string[] operand)
        {
            string strIpe = string.Format(operand[0]);
            string strCtc = string.Format(operand[1]);
            var converter = new ScriptExpressionSyntaxConverter(null, strIpe, null, null, null, null, null, null, null, null, null, null);
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(strCtc, converter.ExpressionCTC);
        }
        
        [Test]
        public void OperatorBracketOpen_CanFollow_AsExpected()
        {
            // An opening bracket is built directly, without a converter, so only its CanFollow
            // rule is tested.
            var operatorBracketOpen = new ScriptExpressionSyntaxConverter.OperatorBracketOpen();

            var elementOperator = new ScriptExpressionElementStub(true, "") { isOperand = false };
            var elementOperand = new ScriptExpressionElementStub(false, "") { isOperand = true };

            // An opening bracket accepts a null predecessor or a stub with isOperand false, but
            // refuses one with isOperand true, so "(" directly after a value is a syntax error.
            Assert.IsTrue(operatorBracketOpen.CanFollow(null));
            Assert.IsTrue(operatorBracketOpen.CanFollow(elementOperator));
            Assert.IsFalse(operatorBracketOpen.CanFollow(elementOperand));
        }

        [Test]
        public void OperatorBracketClose_CanFollow_AsExpected()
        {
            var operatorBracketClose = new ScriptExpressionSyntaxConverter.OperatorBracketClose();

            // Only the stub with isMathOperator, isArgumentSeparator and isFunction all false is
            // accepted. Each of the other three stubs sets just one of these flags, and each is
            // enough on its own to reject the closing bracket, as is a null predecessor.
            var elementOperator = new ScriptExpressionElementStub(true, "") { isMathOperator = false, isArgumentSeparator = false, isFunction = false };
            var elementOperatorMath = new ScriptExpressionElementStub(false, "") { isMathOperator = true };
            var elementOperatorArg = new ScriptExpressionElementStub(false, "") { isArgumentSeparator = true };
            var elementOperatorFunction = new ScriptExpressionElementStub(false, "") { isFunction = true };

            Assert.IsFalse(operatorBracketClose.CanFollow(null));
            Assert.IsTrue(operatorBracketClose.CanFollow(elementOperator));
            Assert.IsFalse(operatorBracketClose.CanFollow(elementOperatorMath));
            Assert.IsFalse(operatorBracketClose.CanFollow(elementOperatorArg));
            Assert.IsFalse(operatorBracketClose.CanFollow(elementOperatorFunction));
        }

        [Test]
        public void OperatorArgumentSeparator_CanFollow_AsExpected()
        {
            var operatorArgumentSeparator = new ScriptExpressionSyntaxConverter.OperatorArgumentSeparator();

            // The accepted stub clears isMathOperator, isArgumentSeparator and isBracketOpen; each
            // rejected stub sets exactly one of them.
            var operand = new ScriptExpressionElementStub(true, "") { isMathOperator = false, isArgumentSeparator = false, isBracketOpen = false };
            var operatorMath = new ScriptExpressionElementStub(false, "") { isMathOperator = true };
            var operatorArg = new ScriptExpressionElementStub(false, "") { isArgumentSeparator = true };
            var operatorBracketOpen = new ScriptExpressionElementStub(false, "") { isBracketOpen = true };

            // A separator needs a predecessor, so a null argument is rejected, and it also cannot
            // follow an operator, another separator or "(", which refuses inputs such as ",,",
            // "(," and "+,".
            Assert.IsFalse(operatorArgumentSeparator.CanFollow(null));
            Assert.IsTrue(operatorArgumentSeparator.CanFollow(operand));
            Assert.IsFalse(operatorArgumentSeparator.CanFollow(operatorMath));
            Assert.IsFalse(operatorArgumentSeparator.CanFollow(operatorArg));
            Assert.IsFalse(operatorArgumentSeparator.CanFollow(operatorBracketOpen));
        }

        /// <summary>
        /// Sixteen operator types share one acceptance table. Activator.CreateInstance needs each
        /// to have a public parameterless constructor, and the cast needs each to derive from
        /// ScriptExpressionElement, or the case throws before any assertion.
        /// </summary>
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorAdd))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorMultiply))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorDivide))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorModulo))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorEqual))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorNotEqual))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorLessOrEqual))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorLess))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorGreaterOrEqual))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorGreater))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorAndB))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorAnd))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorOrB))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorOr))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorXorB))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorXor))]
        public void MathOperator_CanFollow_AsExpected(Type operatorType)
        {
            var mathOperator = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(operatorType);

            // The stubs mirror those of the argument-separator test, so binary operators and the
            // separator follow the same rule about their predecessor.
            var operand = new ScriptExpressionElementStub(true, "") { isMathOperator = false, isArgumentSeparator = false, isBracketOpen = false };
            var operatorMath = new ScriptExpressionElementStub(false, "") { isMathOperator = true };
            var operatorArg = new ScriptExpressionElementStub(false, "") { isArgumentSeparator = true };
            var operatorBracketOpen = new ScriptExpressionElementStub(false, "") { isBracketOpen = true };

            Assert.IsFalse(mathOperator.CanFollow(null));
            Assert.IsTrue(mathOperator.CanFollow(operand));
            Assert.IsFalse(mathOperator.CanFollow(operatorMath));
            Assert.IsFalse(mathOperator.CanFollow(operatorArg));
            Assert.IsFalse(mathOperator.CanFollow(operatorBracketOpen));
        }
        
        /// <summary>
        /// Subtract is checked only against a null predecessor, a plain operand and a math
        /// operator. On those three its results match the other math operators, and the
        /// open-bracket and separator stubs are not passed to it.
        /// </summary>
        public void MathOperatorSubtract_CanFollow_AsExpected()
        {
            var mathOperator = new ScriptExpressionSyntaxConverter.OperatorSubtract();

            var operand = new ScriptExpressionElementStub(true, "") { isMathOperator = false };
            var operatorMath = new ScriptExpressionElementStub(false, "") { isMathOperator = true };

            Assert.IsFalse(mathOperator.CanFollow(null));
            Assert.IsTrue(mathOperator.CanFollow(operand));
            Assert.IsFalse(mathOperator.CanFollow(operatorMath));
        }
    }
}
