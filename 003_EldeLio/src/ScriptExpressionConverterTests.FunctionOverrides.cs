/*
 * Checks, for many script expression element classes, that each reports the expected set of
 * classification flags and the expected argument types and argument wrapping. The shared check
 * helpers are fed fifteen positional booleans plus arrays of expected values. Function classes
 * with a variable argument count are also checked for their minimum and maximum counts. Their
 * argument arrays must grow after VariableArgumentCount is set, so that setter has to run before
 * the second round of array checks. A private stub subclass overrides every Is... query with a
 * settable property, so any mix of flags can be faked. Static tables at the end pair expression
 * texts in two syntaxes as format strings, next to sample names, constants and parameters used as
 * test data.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EldeLio.Configuration.HelperClasses;
using static EldeLio.Configuration.HelperClasses.ScriptExpressionSyntaxConverter;
using static EldeLio.Configuration.HelperClasses.SyntaxConverterBase;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
    /// <summary>
    /// Tests the class <see cref="ScriptExpressionSyntaxConverter"/>.
    /// </summary>
    public partial class ScriptExpressionConverterTests
    {
        #region Unit tests FunctionCrc8Sum
        /// <summary>
        /// Tests the overridden methods of the class <see cref="FunctionCrc8Sum"/>.
        /// </summary>
        [Test]
        public void FunctionCrc8Sum_CheckOverrideImplementation_AsExpected()
        {
            #region Prepare data
            // Built with the parameterless constructor, so the first round of checks sees the
            // class's default argument count, which the assertions below expect to be 2, equal to
            // the minimum.
            FunctionCrc8Sum element = new FunctionCrc8Sum();
            #endregion

            #region Execute and assert

            // The fifteen booleans follow the order hinted by the inline comments and mirrored by
            // the stub's properties: group, bracket statement, operand, wrapped operand, text,
            // html, parameter key, function, text function, parameter function, variable argument
            // count, bracket open, bracket close, argument separator, math operator. Here only
            // position 8 (function) and position 11 (variable argument count) are true.
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group,Bracket)*/, false, false, false,
                false, false, true /*(Func)*/, false, false,
                true /*Function with variable argument count*/, false, false, false, false);
            // The expected array holds two default enum values; its length states the expected
            // argument count named in the trailing comment, and the entries themselves are left at
            // the enum default.
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
                element, new FunctionArgumentType[2]); //we have a default argument count of 2
            // Wrapping is expected to match the argument types in length, two entries, each left
            // at the enum's default value.
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
                element, new FunctionArgumentWrapping[2]);
            // Going by these two assertions, the variable count may range from 2 to 255; the
            // default count of 2 sits exactly on the lower bound.
            Assert.AreEqual(2, element.GetVariableArgumentCountMin());
            Assert.AreEqual(255, element.GetVariableArgumentCountMax());
            // 3 lies inside 2..255, so the setter must accept it without throwing; this call
            // changes element, and the checks that follow rely on that change having taken place.
            Assert.DoesNotThrow(() => element.VariableArgumentCount = 3);
            // After the setter, both argument arrays are expected to grow to three entries,
            // showing that the argument shape follows VariableArgumentCount instead of staying at
            // the default of 2.
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
                element, new FunctionArgumentType[3]); //set to 3 now
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
                element, new FunctionArgumentWrapping[3]);

            #endregion
        }
        #endregion

        #region Unit tests FunctionCrcConversions
        /// <summary>
        /// Tests the overridden methods of the class <see cref="FunctionToChar"/>.
        /// </summary>
        [TestCase(typeof(FunctionToChar))]
        [TestCase(typeof(FunctionToHex))]
        public void FunctionConversion_CheckOverrideImplementation_AsExpected(Type type)
        {
            #region Prepare data
            // Activator.CreateInstance needs a public parameterless constructor on each listed
            // type, and the cast throws InvalidCastException if a type does not derive from
            // ScriptExpressionElement; both TestCase types run the same assertions.
            ScriptExpressionElement element = (ScriptExpressionElement)Activator.CreateInstance(type);
            #endregion

            #region Execute and assert

            // Same fifteen-flag layout as above, but position 11 is false: these conversion
            // functions have a fixed argument count, so only the function flag at position 8 is
            // set.
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, false, false, false,
                false, false, true /*(Func)*/, false, false, false, false,
                false, false, false);
            // A single default-valued entry expresses a fixed arity of one for both types.
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
                element, new FunctionArgumentType[1]);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
                element, new FunctionArgumentWrapping[1]);
            #endregion
        }

        /// <summary>
        /// Tests the overridden methods of the class <see cref="FunctionToHexFull"/>.
        /// </summary>
        [Test]
        public void FunctionToHexFull_CheckOverrideImplementation_AsExpected()
        {
            #region Prepare data
            FunctionToHexFull element = new FunctionToHexFull();
            #endregion

            #region Execute and assert

            // Flag pattern matches the variable-count function case: function at position 8 and
            // variable argument count at position 11.
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, false, false, false,
                false, false, true /*(Func)*/, false, false,
                true /*Function with variable argument count*/, false, false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
                element, new FunctionArgumentType[1]); //we have a default argument count of 1
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
                element, new FunctionArgumentWrapping[1]);
            // The count can only be 1 or 2 here: the default of 1 equals the minimum, and the
            // maximum of 2 is the only other legal value.
            Assert.AreEqual(1, element.GetVariableArgumentCountMin());
            Assert.AreEqual(2, element.GetVariableArgumentCountMax());
            // Setting 2, the upper bound itself, must not throw, so the maximum is an inclusive
            // limit.
            Assert.DoesNotThrow(() => element.VariableArgumentCount = 2);
            // Both arrays should now hold two entries, matching the count just set.
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
                element, new FunctionArgumentType[2]); //set to 2 now
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
                element, new FunctionArgumentWrapping[2]);

            #endregion
        }

        /// <summary>
        /// Tests the overridden methods of the class <see cref="FunctionToAscii"/>.
        /// </summary>
        [Test]
        public void FunctionToAscii_CheckOverrideImplementation_AsExpected()
        {
            #region Prepare data
            FunctionToAscii element = new FunctionToAscii();
            #endregion

            #region Execute and assert

            // Flagged as a function with variable argument count, with the same pattern as the
            // CRC8 and full hex cases.
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, false, false, false,
                false, false, true /*(Func)*/, false, false,
                true /*Function with variable argument count*/, false, false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
                element, new FunctionArgumentType[2]); //we have a default argument count of 2
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
                element, new FunctionArgumentWrapping[2]);
            // The range here is 2..3; the default of 2 is again the minimum, but the maximum is
            // far lower than the 255 allowed for the CRC8 function.
            Assert.AreEqual(2, element.GetVariableArgumentCountMin());
            Assert.AreEqual(3, element.GetVariableArgumentCountMax());
            // Setting the inclusive maximum of 3 must succeed; the array checks that follow expect
            // the count to be 3.
            Assert.DoesNotThrow(() => element.VariableArgumentCount = 3);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
                element, new FunctionArgumentType[3]); //set to 3 now
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
                element, new FunctionArgumentWrapping[3]);

            #endregion
        }
        #endregion

        #region Unit tests FunctionStringArgument
        /// <summary>
        /// Tests the overridden methods of the class <see cref="FunctionToInteger"/>.
        /// </summary>
        [TestCase(typeof(FunctionToInteger))]
        [TestCase(typeof(FunctionIsValidSignal))]
        [TestCase(typeof(FunctionIsValidMethod))]
        [TestCase(typeof(FunctionIsValidDatafile))]
        public void FunctionStringArg_CheckOverrideImplementation_AsExpected(Type type)
        {
            #region Prepare data
            // Four string-argument types share one body; each needs a public parameterless
            // constructor for Activator.
            ScriptExpressionElement element = (ScriptExpressionElement)Activator.CreateInstance(type);
            #endregion

            #region Execute and assert

            // Fixed-arity functions again: only position 8 is set, with no variable argument
            // count.
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, false, false, false,
                false, false, true /*(Func)*/, false, false, false, false,
                false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(
                element, new FunctionArgumentType[1]);
            // Unlike the conversion functions above, whose wrapping array holds the enum default,
            // these types expect their single argument to be wrapped by Quotation.
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(
                element, new[] { FunctionArgumentWrapping.Quotation });
            #endregion
        }
        #endregion

        #region Unit tests Operands
        /// <summary>
        /// Tests the overridden methods of the class <see cref="OperandUnwrapped"/>.
        /// </summary>
        [Test]
        public void OperandUnwrapped_CheckOverrideImplementation_AsExpected()
        {
            #region Prepare data
            // Only the operand flag at position 3 is expected true for an unwrapped operand; every
            // function, text and bracket flag stays false.
            OperandUnwrapped element = new OperandUnwrapped("name");
            #endregion

            #region Execute and assert

            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, true /*Operand*/, false, false,
                false, false, false, false, false, false, false, false, false, false);
            // Called with the element alone, without the expected arrays that the function tests
            // pass.
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(element);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(element);
            #endregion
        }

        /// <summary>
        /// Tests the overridden methods of the class <see cref="OperandDoubleValue"/>.
        /// </summary>
        [Test]
        public void OperandConstantDouble_CheckOverrideImplementation_AsExpected()
        {
            #region Prepare data
            // The double 1 is passed as the constant value; the expected flag pattern is the same
            // operand-only one as for the unwrapped operand.
            OperandDoubleValue element = new OperandDoubleValue(1);
            #endregion

            #region Execute and assert

            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, true /*Operand*/, false, false,
                false, false, false, false, false, false, false, false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(element);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(element);
            #endregion
        }

        /// <summary>
        /// Tests the overridden methods of the classes <see cref="OperandSystemTime"/>,
        /// <see cref="OperandSystemTimeFormatted"/>, <see cref="OperandMeasTime"/>, <see cref="OperandMeasTimeFormatted"/>,
        /// <see cref="OperandCountDatasetsClosed"/>, <see cref="OperandFrontnumber"/>, <see cref="OperandSpecialVin"/>
        /// and <see cref="OperandSpecialOdo"/>.
        /// </summary>
        [TestCase(typeof(OperandSystemTime))]
        [TestCase(typeof(OperandSystemTimeFormatted))]
        [TestCase(typeof(OperandMeasTime))]
        [TestCase(typeof(OperandMeasTimeFormatted))]
        [TestCase(typeof(OperandCountDatasetsClosed))]
        [TestCase(typeof(OperandFrontnumber))]
        [TestCase(typeof(OperandSpecialVin))]
        [TestCase(typeof(OperandSpecialOdo))]
        public void OperandConstantString_CheckOverrideImplementation_AsExpected(Type type)
        {
            #region Prepare data
            // Each of the eight types is created through its parameterless constructor. All share
            // the operand-only flag pattern, and the same eight names appear, in the same order,
            // in ConstantStringOperands.
            ScriptExpressionElement element = (ScriptExpressionElement)Activator.CreateInstance(type);
            #endregion

            #region Execute and assert

            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, true /*Operand*/, false, false,
                false, false, false, false, false, false, false, false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(element);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(element);
            #endregion
        }

        /// <summary>
        /// Tests the overridden methods of the class <see cref="OperandWrapped"/>.
        /// </summary>
        [Test]
        public void OperandWrapped_CheckOverrideImplementation_AsExpected()
        {
            #region Prepare data
            // Same constructor shape as OperandUnwrapped, but here the wrapped-operand flag at
            // position 4 is expected as well.
            OperandWrapped element = new OperandWrapped("name");
            #endregion

            #region Execute and assert

            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, true /*Operand*/, true /*wrapped*/, false,
                false, false, false, false, false, false, false, false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(element);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(element);
            #endregion
        }

        /// <summary>
        /// Tests the overridden methods of the class <see cref="OperandText"/>.
        /// </summary>
        [Test]
        public void OperandText_CheckOverrideImplementation_AsExpected()
        {
            #region Prepare data
            // Text without markup: the operand, wrapped and text flags at positions 3 to 5 are
            // expected, while html at position 6 is not.
            OperandText element = new OperandText("text");
            #endregion

            #region Execute and assert

            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                                                                       false, false /*(Group, Bracket)*/, true /*Operand*/, true /*wrapped*/, true /*Text*/,
                                                                       false, false, false, false, false, false, false, false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(element);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(element);
           
            // The second instance differs only by an <html> tag inside its text, and for it the
            // html flag at position 6 is expected true as well. The html classification therefore
            // depends on the content passed to the constructor.
            OperandText element2 = new OperandText("text <html> bla");
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element2,
                                                                       false, false /*(Group, Bracket)*/, true /*Operand*/, true /*wrapped*/, true /*Text*/, true /*Html*/,
                                                                       false, false, false, false, false, false, false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(element2);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(element2);
            #endregion
        }

        /// <summary>
        /// Tests the overridden methods of the class <see cref="OperandProjectParameterKey"/>.
        /// </summary>
        [Test]
        public void OperandProjectParameterKey_CheckOverrideImplementation_AsExpected()
        {
            #region Prepare data
            OperandProjectParameterKey element = new OperandProjectParameterKey("key");
            #endregion

            #region Execute and assert

            // Project parameter keys are expected to report operand, wrapped operand and the
            // parameter-key flag at position 7, but not text or html.
            ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(element,
                false, false /*(Group, Bracket)*/, true /*Operand*/, true /*wrapped*/, false,
                false, true /*PrmKey*/, false, false, false, false, false, false, false, false);
            ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(element);
            ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(element);
            #endregion
        }
        #endregion

        #region Class ScriptExpressionElementStub
        /// <summary>
        /// Class allowing to configure the needed overridden methods of an <see cref="ScriptExpressionElement"/>.
        /// </summary>
        private class ScriptExpressionElementStub : ScriptExpressionElement
        {
            /// <summary>
            /// Standard constructor.
            /// </summary>
            /// <param name="isEverything">Flag determining wether to simulate every property.</param>
            /// <param name="text">Text to set for the element.</param>
            public ScriptExpressionElementStub(bool isEverything = true, string text = "")
            {
                // With isEverything true, the default, every one of the fifteen query methods
                // returns true. Passing false starts from all-false, so a test can switch on
                // single flags through the setters afterwards.
                isElementGroup = isEverything;
                isBracketStatement = isEverything;
                isOperand = isEverything;
                isWrappedOperand = isEverything;
                isText = isEverything;
                isHtml = isEverything;
                isProjectParameterKey = isEverything;
                isFunction = isEverything;
                isTextFunction = isEverything;
                isProjectParameterFunction = isEverything;
                isFunctionWithVariableArgumentCount = isEverything;
                isBracketOpen = isEverything;
                isBracketClose = isEverything;
                isArgumentSeparator = isEverything;
                isMathOperator = isEverything;
                // The text argument, empty by default, is stored in _ipe; the flags above stay
                // settable properties, so their values can still change after construction.
                _ipe = text;
            }

            /// <summary>
            /// Simulating an element group containing multiple <see cref="ScriptExpressionElement"/>s .
            /// </summary>
            public bool isElementGroup { get; set; }

            /// <summary>
            /// Simulating a <see cref="ScriptExpressionElement"/> with a bracket statement.
            /// </summary>
            public bool isBracketStatement { get; set; }

            /// <summary>
            /// Simulating an operand.
            /// </summary>
            public bool isOperand { get; set; }
            
            /// <summary>
            /// Simulating a wrapped operand.
            /// </summary>
            public bool isWrappedOperand { get; set; }

            /// <summary>
            /// Simulating a text constant.
            /// </summary>
            public bool isText { get; set; }

            /// <summary>
            /// Simulating a html constant.
            /// </summary>
            public bool isHtml { get; set; }
            
            /// <summary>
            /// Simulating a project parameter key.
            /// </summary>
            public bool isProjectParameterKey { get; set; }
            
            /// <summary>
            /// Simulating a function.
            /// </summary>
            public bool isFunction { get; set; }

            /// <summary>
            /// Simulating a text function.
            /// </summary>
            public bool isTextFunction { get; set; }
            
            /// <summary>
            /// Simulating a project parameter function.
            /// </summary>
            public bool isProjectParameterFunction { get; set; }

            /// <summary>
            /// Simulating a function with variable argument count.
            /// </summary>
            public bool isFunctionWithVariableArgumentCount { get; set; }

            /// <summary>
            /// Simulating a bracket statement open.
            /// </summary>
            public bool isBracketOpen { get; set; }

            /// <summary>
            /// Simulating a bracket statement close.
            /// </summary>
            public bool isBracketClose { get; set; }

            /// <summary>
            /// Simulating a function argument separator.
            /// </summary>
            public bool isArgumentSeparator { get; set; }

            /// <summary>
            /// Simulating a mathematical operator.
            /// </summary>
            public bool isMathOperator { get; set; }

            /// <summary>
            /// Returns the simulated flag <see cref="isElementGroup"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isElementGroup"/></returns>
            public override bool IsElementGroup()
            {
                // Each override below returns its backing property as it is at call time, so the
                // stub's answers change as soon as a property is reassigned.
                return isElementGroup;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isBracketStatement"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isBracketStatement"/></returns>
            public override bool IsBracketStatement()
            {
                return isBracketStatement;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isOperand"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isOperand"/></returns>
            public override bool IsOperand()
            {
                return isOperand;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isWrappedOperand"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isWrappedOperand"/></returns>
            public override bool IsWrappedOperand()
            {
                return isWrappedOperand;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isText"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isText"/></returns>
            public override bool IsText()
            {
                return isText;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isHtml"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isHtml"/></returns>
            public override bool IsHtml()
            {
                // The stub's html answer comes only from its property and not from the text kept
                // in _ipe, whereas for OperandText the test above expects the flag to follow the
                // text content.
                return isHtml;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isProjectParameterKey"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isProjectParameterKey"/></returns>
            public override bool IsProjectParameterKey()
            {
                return isProjectParameterKey;
            }
            
            /// <summary>
            /// Returns the simulated flag <see cref="isFunction"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isFunction"/></returns>
            public override bool IsFunction()
            {
                return isFunction;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isTextFunction"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isTextFunction"/></returns>
            public override bool IsTextFunction()
            {
                return isTextFunction;
            }
            
            /// <summary>
            /// Returns the simulated flag <see cref="isProjectParameterFunction"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isProjectParameterFunction"/></returns>
            public override bool IsProjectParameterFunction()
            {
                return isProjectParameterFunction;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isFunctionWithVariableArgumentCount"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isFunctionWithVariableArgumentCount"/></returns>
            public override bool IsFunctionWithVariableArgumentCount()
            {
                // Only the flag is faked here; the stub overrides none of the count range methods
                // that the function tests call.
                return isFunctionWithVariableArgumentCount;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isBracketOpen"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isBracketOpen"/></returns>
            public override bool IsBracketOpen()
            {
                return isBracketOpen;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isBracketClose"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isBracketClose"/></returns>
            public override bool IsBracketClose()
            {
                return isBracketClose;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isArgumentSeparator"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isArgumentSeparator"/></returns>
            public override bool IsArgumentSeparator()
            {
                return isArgumentSeparator;
            }

            /// <summary>
            /// Returns the simulated flag <see cref="isMathOperator"/>.
            /// </summary>
            /// <returns>Simulated flag <see cref="isMathOperator"/></returns>
            public override bool IsMathOperator()
            {
                return isMathOperator;
            }
        }
        #endregion

        /// <summary>
        /// Each row pairs one operator spelling with its counterpart in the other syntax, spaces
        /// included on both sides, for example " MOD " with " % " and " = " with " == ". XOR is
        /// spelled the same in both columns, while the bitwise forms carry a trailing B, such as "
        /// XORB " with " ^ ".
        /// </summary>
        private static readonly string[][] MathOperators
            = new[]
              {
                    new[]{" + ", " + "}
                  , new[]{" - ", " - "}
                  , new[]{" * ", " * "}
                  , new[]{" / ", " / "}
                  , new[]{" MOD ", " % "}
                  , new[]{" = ", " == "}
                  , new[]{" <> ", " != "}
                  , new[]{" <= ", " <= "}
                  , new[]{" < ", " < "}
                  , new[]{" >= ", " >= "}
                  , new[]{" > ", " > "}
                  , new[]{" AND ", " && "}
                  , new[]{" ANDB ", " & "}
                  , new[]{" OR ", " || "}
                  , new[]{" ORB ", " | "}
                  , new[]{" XORB ", " ^ "}
                  , new[]{" XOR ", " XOR "}
              };

        /// <summary>
        /// Format strings for single-argument functions, with {0} standing for the argument. For
        /// example, string.Format on the SQRT row with the constant "15" yields SQRT(15) and
        /// sqrt(15). NOTB is the only row whose right side has no parentheses, giving ~15 for the
        /// same input.
        /// </summary>
        private static readonly string[][] Function1
            = new[]
              {
                    new[]{"TO_CHAR({0})", "toChar({0})"}
                  , new[]{"TO_HEX({0})", "toHex({0})"}
                  , new[]{"TO_HEX_FULL({0})", "toHexFull({0})"}
                  , new[]{"TO_INTEGER({0})", "toInteger({0})"}
                  , new[]{"TO_HEX({0})", "toHex({0})"}
                  , new[]{"COS({0})", "cos({0})"}
                  , new[]{"SIN({0})", "sin({0})"}
                  , new[]{"TAN({0})", "tan({0})"}
                  , new[]{"ACOS({0})", "acos({0})"}
                  , new[]{"ASIN({0})", "asin({0})"}
                  , new[]{"ATAN({0})", "atan({0})"}
                  , new[]{"COSH({0})", "cosh({0})"}
                  , new[]{"SINH({0})", "sinh({0})"}
                  , new[]{"TANH({0})", "tanh({0})"}
                  , new[]{"EXP({0})", "exp({0})"}
                  , new[]{"LOG({0})", "log({0})"}
                  , new[]{"LN({0})", "ln({0})"}
                  , new[]{"SQRT({0})", "sqrt({0})"}
                  , new[]{"CEIL({0})", "ceil({0})"}
                  , new[]{"FLOOR({0})", "floor({0})"}
                  , new[]{"ABS({0})", "abs({0})"}
                  , new[]{"NOTB({0})", "~{0}"}
                  , new[]{"IS_VALID_SIGNAL({0})", "isValidSignal({0})"}
                  , new[]{"IS_VALID_METHOD({0})", "isValidMethod({0})"}
                  , new[]{"IS_VALID_DATAFILE({0})", "isValidDataFile({0})"}
              };

        /// <summary>
        /// Two-argument rows separate arguments with ';' on the left and ',' on the right. With
        /// "15" and "-93", the POW row gives POW(15;-93) and pow(15,-93). TO_HEX_FULL, TO_ASCII and
        /// CRC8_SUM appear here, and the tests above show them accepting more than one argument
        /// count; CRC8_SUM maps to crc8_calc.
        /// </summary>
        private static readonly string[][] Function2
            = new[]
              {
                    new[]{"TO_HEX_FULL({0};{1})", "toHexFull({0},{1})"}
                  , new[]{"TO_ASCII({0};{1})", "toASCII({0},{1})"}
                  , new[]{"POW({0};{1})", "pow({0},{1})"}
                  , new[]{"CRC8_SUM({0};{1})", "crc8_calc({0},{1})"}
              };
        
        /// <summary>
        /// Three-argument forms exist only for TO_ASCII and CRC8_SUM, in line with the tests above,
        /// where those two accept a count of 3 while TO_HEX_FULL stops at 2.
        /// </summary>
        private static readonly string[][] Function3
            = new[]
              {
                    new[]{"TO_ASCII({0};{1};{2})", "toASCII({0},{1},{2})"}
                  , new[]{"CRC8_SUM({0};{1};{2})", "crc8_calc({0},{1},{2})"}
              };

        /// <summary>
        /// The four functions whose class tests expect Quotation wrapping for their one argument;
        /// the same rows also appear in Function1.
        /// </summary>
        private static readonly string[][] StringFunctions
            = new[]
              {
                    new[]{"TO_INTEGER({0})", "toInteger({0})"}
                  , new[]{"IS_VALID_SIGNAL({0})", "isValidSignal({0})"}
                  , new[]{"IS_VALID_METHOD({0})", "isValidMethod({0})"}
                  , new[]{"IS_VALID_DATAFILE({0})", "isValidDataFile({0})"}
              };

        /// <summary>
        /// Signal accessors. The left form puts the name in double quotes inside a function call,
        /// and the right form puts it in single quotes followed by a property suffix. With "Signal
        /// 01", the SIGNAL_UNIT row gives SIGNAL_UNIT("Signal 01") and 'Signal 01'.unit. The
        /// escaped \" produces literal quote characters.
        /// </summary>
        private static readonly string[][] SignalFunctions
            = new[]
              {
                    new[]{"SIGNAL_VALUE(\"{0}\")", "'{0}'.value"}
                  , new[]{"SIGNAL_VALUE_STRING(\"{0}\")", "'{0}'.stringvalue"}
                  , new[]{"SIGNAL_UNIT(\"{0}\")", "'{0}'.unit"}
                  , new[]{"SIGNAL_RAW(\"{0}\")", "'{0}'.raw"}
                  , new[]{"SIGNAL_NAME(\"{0}\")", "'{0}'.name"}
                  , new[]{"SIGNAL_DESCRIPTION(\"{0}\")", "'{0}'.desc"}
                  , new[]{"SIGNAL_SCALE(\"{0}\")", "'{0}'.scale"}
                  , new[]{"SIGNAL_OFFSET(\"{0}\")", "'{0}'.offset"}
              };

        /// <summary>
        /// TRIGGER_STATE maps to the bare quoted name with no suffix, so 'Trigger 01' alone stands
        /// for the state; the other rows add .level, .pre, .post or .count.
        /// </summary>
        private static readonly string[][] TriggerFunctions
            = new[]
              {
                    new[]{"TRIGGER_STATE(\"{0}\")", "'{0}'"}
                  , new[]{"TRIGGER_LEVEL(\"{0}\")", "'{0}'.level"}
                  , new[]{"TRIGGER_PRETIME(\"{0}\")", "'{0}'.pre"}
                  , new[]{"TRIGGER_POSTTIME(\"{0}\")", "'{0}'.post"}
                  , new[]{"TRIGGER_COUNT(\"{0}\")", "'{0}'.count"}
              };

        /// <summary>
        /// Same pattern for methods: METHOD_STATE is the bare quoted name, while the other rows add
        /// a suffix such as .datafiles or .datasize.
        /// </summary>
        private static readonly string[][] MethodFunctions
            = new[]
              {
                    new[]{"METHOD_STATE(\"{0}\")", "'{0}'"}
                  , new[]{"METHOD_PRETIME(\"{0}\")", "'{0}'.pre"}
                  , new[]{"METHOD_POSTTIME(\"{0}\")", "'{0}'.post"}
                  , new[]{"METHOD_DATAFILES(\"{0}\")", "'{0}'.datafiles"}
                  , new[]{"METHOD_DATASIZE(\"{0}\")", "'{0}'.datasize"}
              };

        /// <summary>
        /// Snapshot rows kept apart from MethodFunctions. In the Methods list, the two entries
        /// named "Ringbuffer method" are the ones whose third tuple value is true.
        /// </summary>
        private static readonly string[][] RingbufferMethodFunctions
            = new[]
              {
                  new[]{"METHOD_SNAPSHOTS(\"{0}\")", "'{0}'.snapshots"}
                  , new[] { "METHOD_SNAPSHOTFILES(\"{0}\")", "'{0}'.snapshotfiles" }
                  , new[] { "METHOD_SNAPSHOTSIZE(\"{0}\")", "'{0}'.snapshotsize" }
              };

        /// <summary>
        /// Station rows follow the quoted-name-plus-suffix pattern. The two version-check rows keep
        /// the underscores in their suffixes, .versioncheck_result and .versioncheck_version.
        /// </summary>
        private static readonly string[][] StationFunctions
            = new[]
              {
                    new[]{"STATION_CONNECTED(\"{0}\")", "'{0}'.connected"}
                  , new[]{"STATION_VERSIONCHECK_RESULT(\"{0}\")", "'{0}'.versioncheck_result"}
                  , new[]{"STATION_VERSIONCHECK_VERSION(\"{0}\")", "'{0}'.versioncheck_version"}
              };

        /// <summary>
        /// The only table with two placeholders. With {0}="DaqList 01" and {1}="Station 01", the
        /// DAQ_STARTED row gives DAQ_STARTED("DaqList 01";"Station 01") and 'DaqList 01'.'Station
        /// 01'.started.
        /// </summary>
        private static readonly string[][] DaqListFunctions
            = new[]
              {
                    new[]{"DAQ_CONFIGURED(\"{0}\";\"{1}\")", "'{0}'.'{1}'.configured"}
                  , new[]{"DAQ_STARTED(\"{0}\";\"{1}\")", "'{0}'.'{1}'.started"}
              };

        /// <summary>
        /// PARTITION_USED_PERCENT maps to the plain suffix .used, while PARTITION_USED_MB keeps
        /// .used_mb, so the two suffixes are not symmetric.
        /// </summary>
        private static readonly string[][] PartitionFunctions
            = new[]
              {
                  new[]{"PARTITION_TOTAL(\"{0}\")", "'{0}'.total"}
                  , new[]{"PARTITION_USED_MB(\"{0}\")", "'{0}'.used_mb"}
                  , new[]{"PARTITION_USED_PERCENT(\"{0}\")", "'{0}'.used"}
              };
        
        /// <summary>
        /// DATASET_SIZE uses the quoted-name pattern, but the two ID rows map to a specialtagvalue
        /// call whose first argument is a fixed tag string and whose second is the dataset name.
        /// With "Dataset 01", the DATASET_ID_LOCAL row gives
        /// specialtagvalue("datasetlocalid","Dataset 01").
        /// </summary>
        private static readonly string[][] DatasetFunctions
            = new[]
              {
                  new[]{"DATASET_SIZE(\"{0}\")", "'{0}'.size"}
                  , new[]{"DATASET_ID_GLOBAL(\"{0}\")", "specialtagvalue(\"datasetglobalid\",\"{0}\")"}
                  , new[]{"DATASET_ID_LOCAL(\"{0}\")", "specialtagvalue(\"datasetlocalid\",\"{0}\")"}
              };

        /// <summary>
        /// Operands take no argument, so the rows hold plain strings and not format strings. Their
        /// order matches the eight TestCase types of the constant-string operand test.
        /// </summary>
        private static readonly string[][] ConstantStringOperands
            = new[]
              {
                  new[]{"SYSTEM_TIME", "systemtime()"}
                  , new[]{"SYSTEM_TIME_FORMATTED", "systemtimeString()"}
                  , new[]{"MEAS_TIME", "meastime()"}
                  , new[]{"MEAS_TIME_FORMATTED", "meastimeString()"}
                  , new[]{"COUNT_DATASETS_CLOSED", "closed_datasets()"}
                  , new[]{"FRONTNUMBER", "specialtagvalue(\"fn\")"}
                  , new[]{"SPECIAL_VIN", "specialtagvalue(\"vin\")"}
                  , new[]{"SPECIAL_ODO", "specialtagvalue(\"odo\")"}
              };

        /// <summary>
        /// Sample signals as tuples of a name, a second string and a flag; only the first entry is
        /// flagged true.
        /// </summary>
        private static readonly List<Tuple<string, string, bool>> Signals
            = new List<Tuple<string, string, bool>>
              {
                    new Tuple<string, string, bool>("Signal 01", "SignalRef 01", true)
                  , new Tuple<string, string, bool>("Signal 02", "SignalRef 02", false)
              };

        /// <summary>
        /// Two sample triggers, one flagged true and one false, so both values of the flag are
        /// present.
        /// </summary>
        private static readonly List<Tuple<string, bool>> Triggers
            = new List<Tuple<string, bool>>
              {
                    new Tuple<string, bool>("Trigger 01", true)
                  , new Tuple<string, bool>("Trigger 02", false)
              };

        /// <summary>
        /// Methods and ringbuffermethods.
        /// </summary>
        private static readonly List<Tuple<string, bool,bool>> Methods
            = new List<Tuple<string, bool, bool>>
              {
                    new Tuple<string, bool, bool>("Method 01", true, false)
                  , new Tuple<string, bool, bool>("Method 02", false, false)
                  ,new Tuple<string, bool, bool>("Ringbuffer method 01", true, true)
                  , new Tuple<string, bool, bool>("Ringbuffer method 02", false, true)
              };

        /// <summary>
        /// Three project parameters keyed by name. The keys have to be distinct, since a Dictionary
        /// collection initializer throws ArgumentException on a repeated key while the static
        /// fields are initialized.
        /// </summary>
        private static readonly Dictionary<string, string> ProjectParameters
            = new Dictionary<string, string>
              {
                    {"paramKey1", "paramValue1"}
                  , {"paramKey2", "paramValue2"}
                  , {"paramKey3", "paramValue3"}
              };

        /// <summary>
        /// These station names are the same strings used as the second item of DaqLists entries.
        /// </summary>
        private static readonly List<Tuple<string, bool>> Stations 
            = new List<Tuple<string, bool>>
              {
                    new Tuple<string, bool>("Station 01", true)
                  , new Tuple<string, bool>("Station 02", false)
              };
        
        /// <summary>
        /// "DaqList 01" occurs twice, once per station, with different flags, so a DAQ list here is
        /// told apart only by the pair of names and not by its own name.
        /// </summary>
        private static readonly List<Tuple<string, string, bool>> DaqLists 
            = new List<Tuple<string, string, bool>>
              {
                    new Tuple<string, string, bool>("DaqList 01", "Station 01", true)
                  , new Tuple<string, string, bool>("DaqList 01", "Station 02", false)
                  , new Tuple<string, string, bool>("DaqList 02", "Station 02", false)
              };

        /// <summary>
        /// Two sample datasets, one flagged true and one false; their names fit the quoted-name
        /// pattern of DatasetFunctions.
        /// </summary>
        private static readonly List<Tuple<string, bool>> Datasets 
            = new List<Tuple<string, bool>>
              {
                    new Tuple<string, bool>("Dataset 01", true)
                  , new Tuple<string, bool>("Dataset 02", false)
              };

        /// <summary>
        /// Empty list: no data file entries are provided, unlike the other sample collections.
        /// </summary>
        private static readonly List<Tuple<string, bool,bool>> DataFiles
            = new List<Tuple<string, bool, bool>>();
        
        /// <summary>
        /// partitions
        /// </summary>
        private static readonly List<Tuple<string, bool>> Partitions
            = new List<Tuple<string, bool>>
              {
                  new Tuple<string, bool>("internal", true)
                  , new Tuple<string, bool>("external", false)
              };

        /// <summary>
        /// Numeric literals in several forms: zero, positive and negative integers, negative and
        /// positive decimals, and scientific notation with negative and positive exponents. This
        /// gives the table rows varied argument text when filled in.
        /// </summary>
        private static readonly string[] Constants
            = new[]
              {
                  "0", "15", "-93", "1.42", "-59.1523", "1.1235E-123", "1.823259123E+16"
              };

        
        
        /// <summary>
        /// bus connectors
        /// </summary>
        private static readonly List<string> BusConnectors = new List<string>(new string[] { "BusConnector 01" });
    }
}
