/*
 * These NUnit tests exercise ScriptExpressionSyntaxConverter. Each test builds a script expression
 * as a string, converts it, and checks the resulting error code and the converted ExpressionCTC
 * text. The shared signal, trigger, method, station and bus connector lists come from the other
 * parts of this partial class. The last group of tests checks the element classes directly: which
 * Is… predicates each one reports, and its argument type and wrapping arrays.
 */
using System;
using System.Collections.Generic;

using CALVETIX.IPEmotion.Acquisition.MalApi;

using NUnit.Framework;

using EldeLio.Configuration.HelperClasses;

namespace EldeLio.Configuration.Tests
{
    [TestFixture]
    public partial class ScriptExpressionConverterTests
    {
        /// <summary>
        /// Validates the notification string.
        /// </summary>
        [Test]
        public void ValidateNotificationString_ValidOperandInBusAliasFunction_NoError()
        {
            // The input uses the script syntax: an upper-case function name, ';' between arguments
            // and the connector name in double quotes.
            string expr = string.Format("CHECK_BUS({0};\"{1}\")", "1", BusConnectorName);
            // The expected output shows the conversion rules together: the function name in lower
            // case, ',' in place of ';', and single quotes in place of double quotes. For "1" and
            // a connector named X, the result is check_bus(1,'X').
            string expected = string.Format("check_bus({0},'{1}')", "1", BusConnectorName);
            // This is the only test in this part that passes all the lookup collections. CHECK_BUS
            // needs them so it can tell whether the quoted name is a known bus connector.
            ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, expr, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            Assert.AreEqual(expected, converter.ExpressionCTC);
        }

        [Test]
        public void ValidateNotificationString_InvalidOperandInBusAliasFunction_Error()
        {
            // Every kind of named object other than a bus connector, active or inactive, must be
            // rejected with InvalidOperand when placed in the second CHECK_BUS argument. Only the
            // connector name passes, as in the test above.
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", ActiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", InactiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", ActiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", InactiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", ActiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", InactiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", ActiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", InactiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", ActiveStationName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", InactiveStationName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", DaqListName1), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", DaqListName2), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", ActiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", InactiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", ActivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format("CHECK_BUS({0};\"{1}\")", "1", InactivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
        }

        /// <summary>
        /// Validates that in arithmetic statement there are an equal amount of "(" as ")".
        /// </summary>
        [Test]
        public void Validate_BracketLevelMismatch_Error()
        {
            // Counting gives 8 '(' against 7 ')': the '(' opened after "2 *" is never closed. That
            // imbalance is the only thing this case means to trigger.
            string expr = "1 + 2 * (( COS(TRIGGER_STATE(\"trigger\")) + 1) / (3 - SIN((6 + 2) * SIGNAL_VALUE(\"signal\")))";
            // Only the expression is given, with no lookup lists. The expected error is the
            // bracket mismatch, not an unknown operand.
            ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.BracketLevelMismatch, converter.Error.ErrorCode);
            // On any error, ExpressionCTC must be null or empty. No partial conversion may be
            // exposed.
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
        }

        [Test]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_NoArgs_Error([ValueSource("Function1")] string[] function)
        {
            // Function1 templates hold a single "{0}" placeholder inside the brackets. Formatting
            // it with an empty string yields "NAME()", a call with no arguments at all.
            string expr = string.Format(function[0], string.Empty); // function sans args
            ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.MissingFunctionArguments, converter.Error.ErrorCode);
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
        }

        [Test]
        public void ConvertToCTC_FunctionWithOneFollowingArgument_TooManyArgs_Error([ValueSource("Function1")] string[] function)
        {
            string expr = string.Empty;
            // Templates starting with TO_HEX_FULL get three arguments instead of two. The expected
            // IllegalFunctionArgumentCount then relies on two arguments still being accepted for
            // that function.
            if (function[0].StartsWith("TO_HEX_FULL"))
            {
                // Replace swaps the whole "({0})" argument part, brackets included, for a literal
                // argument list.
                expr = function[0].Replace("({0})", "(1;2;3)");
            }
            else
            {
                expr = function[0].Replace("({0})", "(1;2)"); // function with one fefining exactly one following arg
            }
            ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_NoArgs_Error([ValueSource("Function2")] string[] function)
        {
            // Function2 templates contain "({0};{1})". Replacing that text with "()" gives a call
            // with empty brackets.
            string expr = function[0].Replace("({0};{1})", "()"); // function sans args
            ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.MissingFunctionArguments, converter.Error.ErrorCode);
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
            // "(;)" is not reported as missing arguments. A separator straight after the opening
            // bracket is a sequence error, so CannotFollow is expected instead.
            expr = function[0].Replace("({0};{1})", "(;)"); // function with two empty args
            converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.CannotFollow, converter.Error.ErrorCode);
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_TooFewArgs_Error([ValueSource("Function2")] string[] function)
        {
            string expr = function[0].Replace("({0};{1})", "(1)"); // function with one defining exactly two following args
            ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, expr);
            // For TO_HEX_FULL a single argument is not asserted to fail, which is consistent with
            // the TO_HEX_FULL case in the one-argument tests. The empty-argument cases below still
            // apply to it.
            if (!function[0].StartsWith("TO_HEX_FULL"))
            {
                Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
                Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
            }
            // An argument missing after the separator, as in "(1;)", and one missing before it, as
            // in "(;1)", are both caught as an element that cannot follow its predecessor.
            // Argument counting does not catch them.
            expr = function[0].Replace("({0};{1})", "(1;)"); // function with one defining exactly two following args
            converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.CannotFollow, converter.Error.ErrorCode);
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
            expr = function[0].Replace("({0};{1})", "(;1)"); // function with one defining exactly two following args
            converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.CannotFollow, converter.Error.ErrorCode);
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
        }

        [Test]
        public void ConvertToCTC_FunctionWithTwoFollowingArguments_TooManyArgs_Error([ValueSource("Function2")] string[] function)
        {
            string expr;
            // TO_ASCII is given four arguments here, while the other Function2 entries get three.
            if (function[0].StartsWith("TO_ASCII"))
            {
                expr = function[0].Replace("({0};{1})", "(1;2;3;4)"); // 2 args allowed: (data;bytesize)
            }
            else if (function[0].StartsWith("CRC8_SUM"))
            {
                // The loop builds a bracketed, ';'-separated list that opens with "(0" and closes
                // with ";255)". That is far more arguments than CRC8_SUM takes.
                string args = string.Empty;
                for (int i = 0; i <= 255; ++i)
                {
                    if (i == 0) args = "(" + i;
                    if (i == 255) args += ";" + i + ")";
                    else args += ";" + i;
                }
                expr = function[0].Replace("({0};{1})", args); // 2 args allowed: (data;initvalue)
            }
            else
            {
                expr = function[0].Replace("({0};{1})", "(1;2;3)"); // function with one defining exactly two following args
            }
            // Whatever list was chosen above, the expected result is an argument-count error with
            // no converted text.
            ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.IllegalFunctionArgumentCount, converter.Error.ErrorCode);
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
        }

        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_NoArgs_Error([ValueSource("Function3")] string[] function)
        {
            // Function3 templates carry three placeholders, "({0};{1};{2})". Only the
            // empty-bracket case is checked for them.
            string expr = function[0].Replace("({0};{1};{2})", "()"); // function sans args
            ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, expr);
            Assert.AreEqual(SyntaxConverterErrorCode.MissingFunctionArguments, converter.Error.ErrorCode);
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
        }

        /// <summary>
        /// Asserts each Is… predicate of an element against the matching flag. All flags default to
        /// false, so callers name only the predicates that should be true.
        /// IsFunctionWithPrecedingAndFollowingArgument is expected false for every element checked
        /// here, because no parameter is offered for it.
        /// </summary>
        private void ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(
            ScriptExpressionSyntaxConverter.ScriptExpressionElement element
            , bool elementGroup = false
            , bool bracketStatement = false
            , bool operand = false
            , bool wrappedOperand = false
            , bool text = false
            , bool html = false
            , bool projParamKey = false
            , bool function = false
            , bool textFunction = false
            , bool projParamFunction = false
            , bool variableArgsFunction = false
            , bool bracketOpen = false
            , bool bracketClose = false
            , bool separator = false
            , bool mathOperator = false
            )
        {
            // Predicates inherited from a base class must be overridden exactly where expected. A
            // subclass reporting true for an extra predicate fails this helper.
            Assert.AreEqual(elementGroup, element.IsElementGroup());
            Assert.AreEqual(bracketStatement, element.IsBracketStatement());
            Assert.AreEqual(operand, element.IsOperand());
            Assert.AreEqual(wrappedOperand, element.IsWrappedOperand());
            Assert.AreEqual(text, element.IsText());
            Assert.AreEqual(html, element.IsHtml());
            Assert.AreEqual(projParamKey, element.IsProjectParameterKey());
            Assert.AreEqual(function, element.IsFunction());
            Assert.AreEqual(textFunction, element.IsTextFunction());
            Assert.AreEqual(projParamFunction, element.IsProjectParameterFunction());
            Assert.AreEqual(variableArgsFunction, element.IsFunctionWithVariableArgumentCount());
            Assert.AreEqual(false, element.IsFunctionWithPrecedingAndFollowingArgument());
            Assert.AreEqual(bracketOpen, element.IsBracketOpen());
            Assert.AreEqual(bracketClose, element.IsBracketClose());
            Assert.AreEqual(separator, element.IsArgumentSeparator());
            Assert.AreEqual(mathOperator, element.IsMathOperator());
        }

        /// <summary>
        /// Compares GetArgumentTypes with the given values, first by length and then position by
        /// position. Calling it with no types asserts an empty array.
        /// </summary>
        private void ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
            ScriptExpressionSyntaxConverter.ScriptExpressionElement element
            , params SyntaxConverterBase.FunctionArgumentType[] types
            )
        {
            Assert.AreEqual(types.Length, element.GetArgumentTypes().Length);
            for(int i = 0; i < types.Length; ++i)
            {
                Assert.AreEqual(types[i], element.GetArgumentTypes()[i]);
            }
        }

        /// <summary>
        /// Works like the argument-type check above, but for GetArgumentWrapping.
        /// </summary>
        private void ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
            ScriptExpressionSyntaxConverter.ScriptExpressionElement element
            , params SyntaxConverterBase.FunctionArgumentWrapping[] types
            )
        {
            Assert.AreEqual(types.Length, element.GetArgumentWrapping().Length);
            for (int i = 0; i < types.Length; ++i)
            {
                Assert.AreEqual(types[i], element.GetArgumentWrapping()[i]);
            }
        }

        /// <summary>
        /// Pins the defaults of the base element class: every predicate is false, it may follow
        /// anything (even null), and all argument arrays and counts are zero. Subclasses are
        /// measured against these defaults.
        /// </summary>
        [Test]
        public void ScriptExpressionElement_CheckVirtualImplementation_AsExpected()
        {
            ScriptExpressionSyntaxConverter.ScriptExpressionElement element = new ScriptExpressionSyntaxConverter.ScriptExpressionElement();
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element);
            Assert.IsTrue(element.CanFollow(null));
            Assert.AreEqual(0, element.GetArgumentTypes().Length);
            Assert.AreEqual(0, element.GetArgumentWrapping().Length);
            Assert.AreEqual(0, element.GetVariableArgumentCountMin());
            Assert.AreEqual(0, element.GetVariableArgumentCountMax());
            Assert.AreEqual(0, element.GetExpectedPrecedingArgumentCount());
            Assert.AreEqual(0, element.GetExpectedFollowingArgumentCount());
        }

        [Test]
        public void ScriptExpressionElementGroup_CheckOverrideImplementation_AsExpected()
        {
            ScriptExpressionSyntaxConverter.ScriptExpressionElement element = new ScriptExpressionSyntaxConverter.ScriptExpressionElement();
            // A group wrapping a single plain element must report only IsElementGroup. Its
            // contents do not change its own predicates.
            ScriptExpressionSyntaxConverter.ScriptExpressionElementGroup group = new ScriptExpressionSyntaxConverter.ScriptExpressionElementGroup(new List<SyntaxConverterBase.ElementBase> { element });
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(group, elementGroup: true);
        }

        [Test]
        public void ScriptExpressionElementGroupBracketStatement_CheckOverrideImplementation_AsExpected()
        {
            ScriptExpressionSyntaxConverter.ScriptExpressionElement element = new ScriptExpressionSyntaxConverter.ScriptExpressionElement();
            // BracketStatement is a kind of element group, so it must report both IsElementGroup
            // and IsBracketStatement.
            ScriptExpressionSyntaxConverter.BracketStatement group = new ScriptExpressionSyntaxConverter.BracketStatement(new List<SyntaxConverterBase.ElementBase> { element });
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(group, elementGroup: true, bracketStatement: true);
        }

        [Test]
        public void OperatorBracketOpen_CheckOverrideImplementation_AsExpected()
        {
            // An opening bracket reports only IsBracketOpen. It declares no argument types and no
            // wrapping, unlike function elements.
            ScriptExpressionSyntaxConverter.OperatorBracketOpen element = new ScriptExpressionSyntaxConverter.OperatorBracketOpen();
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element, bracketOpen: true);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(element);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(element);
        }
    }
}
