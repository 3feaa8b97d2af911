/*
 * Checks the ordering rules of script-expression elements and how the converter handles the
 * arguments of functions. The CanFollow tests build an element, either by reflection from a
 * TestCase type or directly. They pair it with stub predecessors whose flags mark a closing
 * bracket, operand, function, opening bracket or argument separator, and assert which predecessors
 * it accepts; null stands for the start of the expression. The remaining tests build a
 * ScriptExpressionSyntaxConverter from a script string and the fixture's shared collections of
 * signals, triggers, methods, parameters and other entities, then read Error.ErrorCode and
 * ExpressionCTC. Valid input must give NoError and an exact CTC string, and invalid input a
 * specific error code with no CTC output.
 */
using System;
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
    public partial class ScriptExpressionConverterTests
    {
        /// <summary>
        /// Each TestCase passes one function element type. Activator.CreateInstance needs a public
        /// parameterless constructor on that type, and the cast throws at run time if the type does
        /// not derive from ScriptExpressionElement. Every listed function must pass the same four
        /// predecessor checks.
        /// </summary>
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionText))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalDescription))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalName))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalOffset))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalRaw))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalScale))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalUnit))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalValueString))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalValue))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerCount))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerLevel))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerPosttime))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerPretime))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerState))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodDatafiles))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodDatasize))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodPosttime))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodPretime))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodSnapshotfiles))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodSnapshotsize))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodSnapshots))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodState))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionParameterValue))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionStationConnected))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionStationVersioncheckResult))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionStationVersioncheckVersion))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDaqConfigured))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDaqStarted))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionPartitionTotal))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionPartitionUsedMb))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionPartitionUsedPercent))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDatasetSize))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDatasetGlobalId))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDatasetLocalId))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionToChar))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionToHexFull))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionToHex))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionToAscii))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionToInteger))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCheckBus2))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionIsValidSignal))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionIsValidMethod))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionIsValidDatafile))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionACos))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionASin))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionATan))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCosH))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSinH))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTanH))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCos))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSin))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTan))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionExp))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionLog))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionLn))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionPow2))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSqrt))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCeil))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionFloor))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionAbs))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCrc8Sum))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionNotB))]
        public void Function_CanFollow_AsExpected(Type functionType)
        {
            // Arrange
            var function = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(functionType);

            // Arrange: simulate preceding element; should be allowed to follow
            var elementPrevious = new ScriptExpressionElementStub(true, "")
            {
                isBracketClose = false,
                isOperand = false
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousBracketClose = new ScriptExpressionElementStub(false, "")
            {
                isBracketClose = true
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousOperand = new ScriptExpressionElementStub(false, "")
            {
                isOperand = true
            };

            // Act + Assert
            Assert.IsTrue(function.CanFollow(null));
            // With isBracketClose and isOperand both cleared, the function must be accepted after
            // this predecessor.
            Assert.IsTrue(function.CanFollow(elementPrevious));
            // This stub sets only isBracketClose, so that flag on its own must make the function
            // reject it.
            Assert.IsFalse(function.CanFollow(elementPreviousBracketClose));
            // Likewise, isOperand on its own must be enough to reject a function.
            Assert.IsFalse(function.CanFollow(elementPreviousOperand));
        }

        /// <summary>
        /// Unwrapped operands have one more blocking rule than functions: they also may not
        /// directly follow a function element, so isFunction is a third flag that must cause
        /// rejection.
        /// </summary>
        [Test]
        public void OperandUnwrapped_CanFollow_AsExpected()
        {
            // Arrange
            var operand = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)new ScriptExpressionSyntaxConverter.OperandUnwrapped("test");

            // Arrange: simulate preceding element; should be allowed to follow
            var elementPrevious = new ScriptExpressionElementStub(true, "")
            {
                isFunction = false,
                isBracketClose = false,
                isOperand = false
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousFunction = new ScriptExpressionElementStub(false, "")
            {
                isFunction = true
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousBracketClose = new ScriptExpressionElementStub(false, "")
            {
                isBracketClose = true
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousOperand = new ScriptExpressionElementStub(false, "")
            {
                isOperand = true
            };

            // Act + Assert
            Assert.IsTrue(operand.CanFollow(null));
            // All three blocking flags are cleared explicitly, and with none set the operand must
            // be accepted.
            Assert.IsTrue(operand.CanFollow(elementPrevious));
            // A function predecessor must reject the operand, even though the same predecessor
            // flags are not asserted as blocking in the function test above.
            Assert.IsFalse(operand.CanFollow(elementPreviousFunction));
            // A closing bracket followed directly by an unwrapped operand must be rejected.
            Assert.IsFalse(operand.CanFollow(elementPreviousBracketClose));
            // Two operands in a row must be rejected.
            Assert.IsFalse(operand.CanFollow(elementPreviousOperand));
        }

        /// <summary>
        /// A negative double constant is checked only against the start position and a function
        /// predecessor. This test asserts nothing for a closing-bracket or operand predecessor.
        /// </summary>
        [Test]
        public void OperandConstantDoubleNegative_CanFollow_AsExpected()
        {
            // Arrange
            var operand = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)new ScriptExpressionSyntaxConverter.OperandDoubleValue(-1);

            // Arrange: simulate preceding element; should be allowed to follow
            var elementPrevious = new ScriptExpressionElementStub(true, "")
            {
                isFunction = false
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousFunction = new ScriptExpressionElementStub(false, "")
            {
                isFunction = true
            };

            // Act + Assert
            Assert.IsTrue(operand.CanFollow(null));
            // Only isFunction is cleared on this stub, so the constant must be accepted when that
            // flag is false.
            Assert.IsTrue(operand.CanFollow(elementPrevious));
            // Setting isFunction alone must make the negative constant reject the predecessor.
            Assert.IsFalse(operand.CanFollow(elementPreviousFunction));
        }

        /// <summary>
        /// These operand types are built by reflection in the same way as the functions, and each
        /// must obey the same three blocking flags as OperandUnwrapped. The parameter keeps the
        /// name functionType, although it holds operand types.
        /// </summary>
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperandSystemTimeFormatted))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperandSystemTime))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperandMeasTimeFormatted))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperandMeasTime))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperandCountDatasetsClosed))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperandFrontnumber))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperandSpecialVin))]
        [TestCase(typeof(ScriptExpressionSyntaxConverter.OperandSpecialOdo))]
        public void OperandConstantString_CanFollow_AsExpected(Type functionType)
        {
            // Arrange
            var operand = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(functionType);

            // Arrange: simulate preceding element; should be allowed to follow
            var elementPrevious = new ScriptExpressionElementStub(true, "")
            {
                isFunction = false,
                isBracketClose = false,
                isOperand = false
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousFunction = new ScriptExpressionElementStub(false, "")
            {
                isFunction = true
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousBracketClose = new ScriptExpressionElementStub(false, "")
            {
                isBracketClose = true
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousOperand = new ScriptExpressionElementStub(false, "")
            {
                isOperand = true
            };

            // Act + Assert
            Assert.IsTrue(operand.CanFollow(null));
            // Each operand type must be accepted when no blocking flag is set on its predecessor.
            Assert.IsTrue(operand.CanFollow(elementPrevious));
            // A function predecessor must reject every listed operand type.
            Assert.IsFalse(operand.CanFollow(elementPreviousFunction));
            // A closing-bracket predecessor must reject every listed operand type.
            Assert.IsFalse(operand.CanFollow(elementPreviousBracketClose));
            // An operand predecessor must reject every listed operand type.
            Assert.IsFalse(operand.CanFollow(elementPreviousOperand));
        }

        /// <summary>
        /// A wrapped operand follows the opposite rule: it is accepted only after an opening
        /// bracket or an argument separator. It is therefore rejected at the start of an
        /// expression, where the predecessor is null.
        /// </summary>
        [Test]
        public void OperandWrapped_CanFollow_AsExpected()
        {
            // Arrange
            var operand = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)new ScriptExpressionSyntaxConverter.OperandWrapped("test");

            // Arrange: simulate preceding element; should be allowed to follow
            var elementPreviousAnd = new ScriptExpressionElementStub(false, "")
            {
                isBracketOpen = true
            };

            // Arrange: simulate preceding element; should be allowed to follow
            var elementPreviousOrNot = new ScriptExpressionElementStub(false, "")
            {
                isArgumentSeparator = true
            };

            // Arrange: simulate preceding element; should be disallowed to follow
            var elementPreviousOperator = new ScriptExpressionElementStub(true, "")
            {
                isBracketOpen = false,
                isArgumentSeparator = false
            };

            // Act + Assert
            Assert.IsFalse(operand.CanFollow(null));
            // This stub's first constructor argument is false, yet the operand must accept it, so
            // the test expects isBracketOpen alone to allow it.
            Assert.IsTrue(operand.CanFollow(elementPreviousAnd));
            // An argument separator must also allow a wrapped operand, again with the stub's first
            // constructor argument false.
            Assert.IsTrue(operand.CanFollow(elementPreviousOrNot));
            // With both allowing flags cleared the result must be false, even though this stub's
            // first constructor argument is true.
            Assert.IsFalse(operand.CanFollow(elementPreviousOperator));
        }

        /// <summary>
        /// Shared assertion for failing conversions. It builds a converter with a null node and the
        /// fixture's collections, expects the given error code, and requires that a failed
        /// conversion leaves no CTC output.
        /// </summary>
        private void Validate_InvalidOperandInFunction_Error(string scriptExpression, SyntaxConverterErrorCode error)
        {
            // Act
            var converter = new ScriptExpressionSyntaxConverter((IMalNode)null, scriptExpression, Signals, Triggers, Methods, ProjectParameters,
                Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

            // Assert
            Assert.AreEqual(error, converter.Error.ErrorCode);
            // Is.Null.Or.Empty accepts either a null or an empty string, so the test does not tie
            // the converter to one of them.
            Assert.That(converter.ExpressionCTC, Is.Null.Or.Empty);
        }

        [Test]
        public void ValidateNotificationString_ValidOperandInParameterFunction_NoError()
        {
            // Act
            const string scriptExpression = "PARAMETER_VALUE(\"paramKey1\")";
            // The escaped quotes make the key a string literal inside the call. The expected CTC
            // is the parameter's value in quotes, so the fixture's ProjectParameters must map
            // paramKey1 to paramValue1 for this test to pass.
            const string expectedCTC = "\"paramValue1\"";
            // No method is called after construction. The converter's Error and ExpressionCTC are
            // read straight away, so the conversion must already be done once the constructor
            // returns.
            var converter = new ScriptExpressionSyntaxConverter((IMalNode)null, scriptExpression, Signals, Triggers, Methods, ProjectParameters,
                Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            // The whole expression must be replaced by the quoted parameter value, with no
            // function call left in the CTC.
            Assert.AreEqual(expectedCTC, converter.ExpressionCTC);
        }

        /// <summary>
        /// A key that is absent from ProjectParameters must give InvalidParameterKey rather than
        /// the generic InvalidOperand code.
        /// </summary>
        [Test]
        public void ValidateNotificationString_InvalidOperandInParameterFunction_Error()
        {
            // Act + Assert
            Validate_InvalidOperandInFunction_Error("PARAMETER_VALUE(\"invalid key\")", SyntaxConverterErrorCode.InvalidParameterKey);
        }

        /// <summary>
        /// TriggerFunctions supplies string pairs. Element 0 is the script template and element 1
        /// is the expected CTC template, and both are formatted with the same trigger name.
        /// </summary>
        [Test]
        public void ValidateNotificationString_ValidOperandInTriggerFunction_NoError([ValueSource("TriggerFunctions")] string[] function)
        {
            // Act
            var scriptExpression = string.Format(function[0], ActiveTriggerName);
            // The expected CTC comes from the second template of the pair, formatted with the same
            // active trigger name as the script.
            var expectedCTC = string.Format(function[1], ActiveTriggerName);
            // A fresh converter is built for each source value, so no error state carries over
            // between the trigger functions.
            var converter = new ScriptExpressionSyntaxConverter((IMalNode)null, scriptExpression, Signals, Triggers, Methods, ProjectParameters,
                Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            // The output must match the formatted template exactly, character for character.
            Assert.AreEqual(expectedCTC, converter.ExpressionCTC);
        }

        /// <summary>
        /// Each call feeds one wrong name into the current trigger function. Names of signals,
        /// methods, ringbuffer methods, stations, DAQ lists, datasets, partitions and the bus
        /// connector must all give InvalidOperand, whether active or inactive. Only an inactive
        /// trigger has its own error code.
        /// </summary>
        [Test]
        public void ValidateNotificationString_InvalidOperandInTriggerFunction_Error([ValueSource("TriggerFunctions")] string[] function)
        {
            // Act + Assert
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
            // A failing Assert throws, so the first mismatch ends the test and the names after it
            // go unchecked in that run.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
            // An inactive trigger is a known trigger, yet it must be refused with the dedicated
            // InactiveTrigger code rather than InvalidOperand.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.InactiveTrigger);
            // A method name, even one that is active, is not a valid argument for a trigger
            // function.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
            // Ringbuffer methods are refused in the same way as plain methods.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
            // Station names, active or inactive, must be refused as trigger operands.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.InvalidOperand);
            // Both DAQ list names must give InvalidOperand.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.InvalidOperand);
            // Dataset names, active or inactive, must give InvalidOperand.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
            // Partition names, active or inactive, must give InvalidOperand.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
            // The bus connector name is the last case and must also be refused as a trigger
            // operand.
            Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.InvalidOperand);
        }

        /// <summary>
        /// Each method function is checked with two names that must both convert without error: an
        /// active plain method and an active ringbuffer method. The same template pair is formatted
        /// for each.
        /// </summary>
        [Test]
        public void ValidateNotificationString_ValidOperandInMethodFunction_NoError([ValueSource("MethodFunctions")] string[] function)
        {
            // Act
            var scriptExpression = string.Format(function[0], ActiveMethodName);
            // The expected CTC is formatted from the second template with the same method name as
            // the script.
            var expectedCTC = string.Format(function[1], ActiveMethodName);
            // The converter is built with a null node and the fixture's collections, in the same
            // way as in the trigger test.
            var converter = new ScriptExpressionSyntaxConverter((IMalNode)null, scriptExpression, Signals, Triggers, Methods, ProjectParameters,
                Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            // The plain method must produce exactly the formatted CTC.
            Assert.AreEqual(expectedCTC, converter.ExpressionCTC);

            // Act
            scriptExpression = string.Format(function[0], ActiveRingbufferMethodName);
            // The variables are reused, and both strings are rebuilt from the templates so that
            // they carry the ringbuffer method's name.
            expectedCTC = string.Format(function[1], ActiveRingbufferMethodName);
            // A new converter is built here rather than reusing the first one, so the second check
            // does not depend on state left by the plain-method conversion.
            converter = new ScriptExpressionSyntaxConverter((IMalNode)null, scriptExpression, Signals, Triggers, Methods, ProjectParameters,
                Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

            // Assert
            Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
            // The ringbuffer method must produce the same template output as a plain method,
            // differing only in the name.
            Assert.AreEqual(expectedCTC, converter.ExpressionCTC);
        }
    }
}
