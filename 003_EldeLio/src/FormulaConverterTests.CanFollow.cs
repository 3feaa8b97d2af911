/*
 * These NUnit tests check CanFollow on the element classes nested in FormulaSyntaxConverter. Each
 * test builds one real element and a set of FormulaElementStub instances, each flagged as one kind
 * of element, then asserts which ones CanFollow accepts, with null passed as its own case. A broad
 * stub is built with isEverything: true and then has the kinds under test cleared, and the narrow
 * stubs set just one flag. Parameterized cases build each element type by reflection. The helper
 * methods at the end compare an element's IsXxx flags, argument types and argument wrapping
 * against expected values.
 */
using System;
using EldeLio.Configuration.HelperClasses;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
	public partial class FormulaConverterTests
	{
		#region CanFollow tests

		/// <summary>
		/// Closing bracket rules: CanFollow rejects null, the math-operator stub, the separator
		/// stub and the function stub, and accepts the broad stub with those three flags cleared.
		/// </summary>
		[Test]
		public void OperatorBracketClose_CanFollow_AsExpected()
		{
			var testee = new FormulaSyntaxConverter.OperatorBracketClose();
			// Clearing exactly the flags that the narrow stubs set keeps the broad stub away from
			// every rejected kind, so its true result reflects the remaining flags alone.
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isMathOperator = false, isArgumentSeparator = false, isFunction = false };
			var followerMathOperator = new FormulaElementStub() { isMathOperator = true };
			var followerSeparator = new FormulaElementStub() { isArgumentSeparator = true };
			var followerFunction = new FormulaElementStub() { isFunction = true };

			// Null is passed directly, so CanFollow must handle a missing neighbour without
			// throwing and return false here.
			Assert.IsFalse(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerWofOperand));
			Assert.IsFalse(testee.CanFollow(followerMathOperator));
			Assert.IsFalse(testee.CanFollow(followerSeparator));
			Assert.IsFalse(testee.CanFollow(followerFunction));
		}

		/// <summary>
		/// Argument separator rules: same shape as the closing-bracket test, but the third rejected
		/// stub is bracket-open instead of function.
		/// </summary>
		[Test]
		public void OperatorArgumentSeparator_CanFollow_AsExpected()
		{
			var testee = new FormulaSyntaxConverter.OperatorArgumentSeparator();
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isMathOperator = false, isArgumentSeparator = false, isBracketOpen = false };
			var followerMathOperator = new FormulaElementStub() { isMathOperator = true };
			var followerSeparator = new FormulaElementStub() { isArgumentSeparator = true };
			var followerBracketOpen = new FormulaElementStub() { isBracketOpen = true };

			Assert.IsFalse(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerWofOperand));
			Assert.IsFalse(testee.CanFollow(followerMathOperator));
			Assert.IsFalse(testee.CanFollow(followerSeparator));
			Assert.IsFalse(testee.CanFollow(followerBracketOpen));
		}

		/// <summary>
		/// NUnit runs the method once per TestCase, passing that Type, so all twelve binary
		/// operators must pass the same set of assertions.
		/// </summary>
		[TestCase(typeof(FormulaSyntaxConverter.OperatorAdd))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorMultiply))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorDivide))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorEqual))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorNotEqual))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorLessOrEqual))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorLess))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorGreaterOrEqual))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorGreater))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorAnd))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorOr))]
		[TestCase(typeof(FormulaSyntaxConverter.OperatorXor))]
		public void MathOperator_CanFollow_AsExpected(Type operatorType)
		{
			// Activator.CreateInstance needs a public parameterless constructor on each listed
			// type. The cast throws InvalidCastException if the type does not derive from
			// FormulaElement.
			var testee = (FormulaSyntaxConverter.FormulaElement)Activator.CreateInstance(operatorType);
			// The clearing here matches the separator test: math operator, separator and
			// bracket-open are the kinds expected to be rejected.
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isMathOperator = false, isArgumentSeparator = false, isBracketOpen = false };
			var followerMathOperator = new FormulaElementStub() { isMathOperator = true };
			var followerSeparator = new FormulaElementStub() { isArgumentSeparator = true };
			var followerBracketOpen = new FormulaElementStub() { isBracketOpen = true };

			Assert.IsFalse(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerWofOperand));
			Assert.IsFalse(testee.CanFollow(followerMathOperator));
			Assert.IsFalse(testee.CanFollow(followerSeparator));
			Assert.IsFalse(testee.CanFollow(followerBracketOpen));
		}

		/// <summary>
		/// Subtraction is checked against fewer kinds than the other operators: only null and the
		/// math-operator stub are rejected, and separators and opening brackets are not asserted at
		/// all.
		/// </summary>
		public void MathOperatorSubtract_CanFollow_AsExpected()
		{
			var testee = new FormulaSyntaxConverter.OperatorSubtract();
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isMathOperator = false };
			var followerMathOperator = new FormulaElementStub() { isMathOperator = true };

			Assert.IsFalse(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerWofOperand));
			Assert.IsFalse(testee.CanFollow(followerMathOperator));
		}

		/// <summary>
		/// These function types are listed apart from the single-sided functions and get the
		/// operator-like rules. Null is rejected, and so are bracket-open, function, separator and
		/// math-operator stubs.
		/// </summary>
		[TestCase(typeof(FormulaSyntaxConverter.FunctionRaise))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionShiftLeft))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionShiftRight))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionModulo))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionAndB))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionOrB))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionXorB))]
		public void Function1Pre1Fol_CanFollow_AsExpected(Type functionType)
		{
			var testee = (FormulaSyntaxConverter.FormulaElement)Activator.CreateInstance(functionType);
			// Four flags are cleared here, matching the four narrow stubs below, so the true
			// result comes only from kinds outside that set.
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isBracketOpen = false, isFunction = false, isArgumentSeparator = false, isMathOperator = false };
			var followerBracketStatement = new FormulaElementStub() { isBracketOpen = true };
			var followerFunction = new FormulaElementStub() { isFunction = true };
			var followerSeparator = new FormulaElementStub() { isArgumentSeparator = true };
			var followerMathOperator = new FormulaElementStub() { isMathOperator = true };

			Assert.IsFalse(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerWofOperand));
			Assert.IsFalse(testee.CanFollow(followerBracketStatement));
			Assert.IsFalse(testee.CanFollow(followerFunction));
			Assert.IsFalse(testee.CanFollow(followerSeparator));
			Assert.IsFalse(testee.CanFollow(followerMathOperator));
		}

		/// <summary>
		/// Every other function type shares one rule set. Null is accepted, while close-bracket,
		/// operand and function stubs are rejected.
		/// </summary>
		[TestCase(typeof(FormulaSyntaxConverter.FunctionSignalIsNoValue))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionSignalMax))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionSignalMin))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionSignalMean))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionAbs))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionACos))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionACosH))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionASin))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionASinH))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionATan))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionATanH))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionCos))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionSin))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTan))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionCosH))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionSinH))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTanH))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionNotB))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionCeil))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionFloor))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTff))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionDiff))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionEdgeNeg))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionEdgePos))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionExp))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionIntAdd))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionIntUp))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionInt))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionIntStd))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionLn))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionLog))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionLog2))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTime))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionPrev))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionRound))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionSign))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionSqrt))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTestmask))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTruesamples))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionMovingavg))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionCount))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionDff))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionMajor))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionMinor))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionMf2))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTestbit))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTestmasks))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTimeDiff))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionTimer))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionIf))]
		[TestCase(typeof(FormulaSyntaxConverter.FunctionMf3))]
		public void FunctionXFol_CanFollow_AsExpected(Type functionType)
		{
			var testee = (FormulaSyntaxConverter.FormulaElement)Activator.CreateInstance(functionType);
			// isFunctionWithPrecedingAndFollowingArgument is cleared as well, although no narrow
			// stub tests it. The broad stub must therefore also not be one of the two-sided
			// functions for CanFollow to return true.
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isBracketClose = false, isOperand = false, isFunction = false, isFunctionWithPrecedingAndFollowingArgument = false };
			var followerBracketStatement = new FormulaElementStub() { isBracketClose = true };
			var followerOperand = new FormulaElementStub() { isOperand = true };
			var followerFunction = new FormulaElementStub() { isFunction = true };

			// Unlike the operators, a function element accepts null.
			Assert.IsTrue(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerWofOperand));
			Assert.IsFalse(testee.CanFollow(followerBracketStatement));
			Assert.IsFalse(testee.CanFollow(followerOperand));
			Assert.IsFalse(testee.CanFollow(followerFunction));
		}

		[Test]
		public void OperandUnwrapped_CanFollow_AsExpected()
		{
			// An unwrapped operand built from a plain string accepts null and the broad stub, and
			// rejects function, close-bracket and operand stubs.
			var testee = new FormulaSyntaxConverter.OperandUnwrapped("test");
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isFunction = false, isBracketClose = false, isOperand = false };
			var followerFunction = new FormulaElementStub() { isFunction = true };
			var followerBracketClose = new FormulaElementStub() { isBracketClose = true };
			var followerOperand = new FormulaElementStub() { isOperand = true };

			Assert.IsTrue(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerWofOperand));
			Assert.IsFalse(testee.CanFollow(followerFunction));
			Assert.IsFalse(testee.CanFollow(followerBracketClose));
			Assert.IsFalse(testee.CanFollow(followerOperand));
		}

		[Test]
		public void OperandDoubleValueNegative_CanFollow_AsExpected()
		{
			// With a negative value such as -1, the double operand is checked only against the
			// function kind. It accepts null and the broad stub with isFunction cleared, and
			// rejects the function stub.
			var testee = new FormulaSyntaxConverter.OperandDoubleValue(-1);
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isFunction = false };
			var followerFunction = new FormulaElementStub() { isFunction = true };

			Assert.IsTrue(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerWofOperand));
			Assert.IsFalse(testee.CanFollow(followerFunction));
		}

		[Test]
		public void OperandWrapped_CanFollow_AsExpected()
		{
			var testee = new FormulaSyntaxConverter.OperandWrapped("test");
			// These stubs pass false as the first constructor argument, where the other tests pass
			// isEverything: true, and then set one flag in the initializer.
			var followerBracketOpen = new FormulaElementStub(false) { isBracketOpen = true };
			var followerSeparator= new FormulaElementStub(false) { isArgumentSeparator = true };
			var followerWofOperand = new FormulaElementStub( isEverything: true ) { isBracketOpen = false, isArgumentSeparator = false };

			// The wrapped operand inverts the usual pattern. Null, the bracket-open stub and the
			// separator stub are accepted.
			Assert.IsTrue(testee.CanFollow(null));
			Assert.IsTrue(testee.CanFollow(followerBracketOpen));
			Assert.IsTrue(testee.CanFollow(followerSeparator));
			// The broad stub with bracket-open and separator cleared is rejected, so any other
			// flag left on it makes CanFollow false.
			Assert.IsFalse(testee.CanFollow(followerWofOperand));
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Each expected flag defaults to false, so a caller names only the kinds the element
		/// should report as true. All ten IsXxx methods are asserted, so a mismatch on any one
		/// fails the check.
		/// </summary>
		void FormulaElement_CheckIsXXXoverrides_AsExpected( FormulaSyntaxConverter.FormulaElement element,
																bool elementGroup = false,
																bool bracketStatement = false,
																bool operand = false,
																bool wrappedOperand = false,
																bool function = false,
																bool variableArgsFunction = false,
																bool bracketOpen = false,
																bool bracketClose = false,
																bool separator = false,
																bool mathOperator = false )
		{
			Assert.AreEqual( elementGroup, element.IsElementGroup() );
			Assert.AreEqual( bracketStatement, element.IsBracketStatement() );
			Assert.AreEqual( operand, element.IsOperand() );
			Assert.AreEqual( wrappedOperand, element.IsWrappedOperand() );
			Assert.AreEqual( function, element.IsFunction() );
			Assert.AreEqual( variableArgsFunction, element.IsFunctionWithVariableArgumentCount() );
			Assert.AreEqual( bracketOpen, element.IsBracketOpen() );
			Assert.AreEqual( bracketClose, element.IsBracketClose() );
			Assert.AreEqual( separator, element.IsArgumentSeparator() );
			Assert.AreEqual( mathOperator, element.IsMathOperator() );
		}

		/// <summary>
		/// The params array lists the expected argument types in order. Passing none asserts that
		/// GetArgumentTypes returns an empty array.
		/// </summary>
		void FormulaElement_CheckGetArgumentTypesOverride_AsExpected( FormulaSyntaxConverter.FormulaElement element,
			params FormulaSyntaxConverter.FunctionArgumentType[] types )
		{
			// The lengths are compared first, so the loop below cannot index past the end of the
			// returned array.
			Assert.AreEqual( types.Length, element.GetArgumentTypes().Length );

			// GetArgumentTypes is called again on each pass, so each comparison uses a fresh call
			// rather than one cached array.
			for ( int i = 0; i < types.Length; i++ )
				Assert.AreEqual( types[ i ], element.GetArgumentTypes()[ i ] );
		}


		/// <summary>
		/// Works like the argument-type helper but on GetArgumentWrapping. Lengths are compared
		/// first, then each entry by position, with an empty params list expecting an empty array.
		/// </summary>
		void FormulaElement_CheckGetArgumentWrappingOverride_AsExpected( FormulaSyntaxConverter.FormulaElement element,
			params FormulaSyntaxConverter.FunctionArgumentWrapping[] types )
		{
			Assert.AreEqual( types.Length, element.GetArgumentWrapping().Length );

			for ( int i = 0; i < types.Length; i++ )
				Assert.AreEqual( types[ i ], element.GetArgumentWrapping()[ i ] );
		}
		#endregion
	}
}
