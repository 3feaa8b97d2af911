/*
 * Checks, for each concrete element type of the script expression syntax converter, that its
 * overridden classification flags and its argument descriptions match a fixed expected pattern.
 * Each test builds one element and passes it to three shared helper checks, always in the same
 * order: first the fifteen positional boolean flags, then the expected FunctionArgumentType array,
 * then the expected FunctionArgumentWrapping array. Single types are built directly with new.
 * Groups of types that share one flag pattern and one argument list are built through
 * Activator.CreateInstance in a parameterized test, so a new element type of an existing kind
 * usually needs only one more TestCase line. Tests share no state, and each one creates its own
 * instance.
 */
using System;

using NUnit.Framework;

using EldeLio.Configuration.HelperClasses;


namespace EldeLio.Configuration.Tests
{
  public partial class ScriptExpressionConverterTests
  {
    /// <summary>
    /// The closing bracket is the only element in these tests whose thirteenth flag is expected to
    /// be true. It takes no arguments, so both expected argument arrays are empty.
    /// </summary>
    [Test]
    public void OperatorBracketClose_CheckOverrideImplementation_AsExpected()
    {
      // Built with new because this test covers exactly one type and does not need the Type
      // parameter.
      ScriptExpressionSyntaxConverter.OperatorBracketClose x = new ScriptExpressionSyntaxConverter.OperatorBracketClose();

      // The flags are positional: fifteen booleans with only the thirteenth set. Two swapped
      // values would still compile. If the helper's flag list grows or is reordered, every call in
      // this file must be updated in the same order.
      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, false, false, false, false, false, true, false, false);
      // An empty expected array says that the element declares no argument types at all.
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { });
      // The wrapping array is kept the same length as the type array on the line above. Here both
      // are empty.
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { });
    }

    /// <summary>
    /// Has the same shape as the closing bracket test, but the fourteenth flag is the single true
    /// value. That separates the argument separator from both the bracket and the operators.
    /// </summary>
    [Test]
    public void OperatorArgumentSeparator_CheckOverrideImplementation_AsExpected()
    {
      ScriptExpressionSyntaxConverter.OperatorArgumentSeparator x = new ScriptExpressionSyntaxConverter.OperatorArgumentSeparator();

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, false, false, false, false, false, false, true, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { });
    }

    /// <summary>
    /// NUnit runs this method once per TestCase attribute, passing the listed Type. All seventeen
    /// operator types are expected to share one flag pattern and to have no argument lists. That
    /// covers the arithmetic, comparison and logical operators, and the And, Or and Xor pairs with
    /// their B variants.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorAdd))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorSubtract))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorMultiply))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorDivide))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorModulo))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorEqual))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorNotEqual))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorLessOrEqual))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorLess))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorGreaterOrEqual))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorGreater))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorAnd))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorAndB))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorOr))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorOrB))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorXor))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.OperatorXorB))]
    public void MathOperators_CheckOverrideImplementation_AsExpected(Type type)
    {
      // Activator.CreateInstance needs a public parameterless constructor. If a listed type has
      // none, or is not a ScriptExpressionElement, the case fails with an exception before any
      // flag is checked, not with an assertion.
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      // Only the fifteenth flag is true for every operator. The empty arrays below mean no
      // function-style arguments are expected.
      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, false, false, false, false, false, false, false, true);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { });
    }

    /// <summary>
    /// Eight signal accessor functions, each expected to take exactly one Signal argument wrapped
    /// in apostrophes.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalValue))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalValueString))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalUnit))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalRaw))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalName))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalDescription))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalScale))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSignalOffset))]
    public void FunctionSignalProperty_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      // From here on, every function element is expected to have the eighth flag true. The signal
      // group sets no other flag.
      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      // Index 0 of this array and index 0 of the wrapping array on the next line describe the same
      // single argument.
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Signal });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// Five trigger property functions. They match the signal group except that the one argument
    /// type is Trigger.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerState))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerLevel))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerPretime))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerPosttime))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTriggerCount))]
    public void FunctionTriggerProperty_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      // Uses the same pattern as every plain function: only the eighth flag is set.
      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Trigger });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// Five method property functions, each with one Method argument in apostrophes.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodState))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodPretime))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodPosttime))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodDatafiles))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodDatasize))]
    public void FunctionMethodProperty_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Method });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// These three snapshot-related method functions are tested apart from the group above because
    /// their argument type is RingbufferMethod instead of Method. Their flags and wrapping are
    /// otherwise the same.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodSnapshots))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodSnapshotfiles))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionMethodSnapshotsize))]
    public void FunctionRingbufferMethodProperty_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.RingbufferMethod });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// Three station functions, each expected to take one Station argument in apostrophes.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionStationConnected))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionStationVersioncheckResult))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionStationVersioncheckVersion))]
    public void FunctionStationProperty_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Station });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// The two DAQ status functions are the first group here with two arguments. The expected order
    /// is DaqListStation first, then DaqList.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDaqConfigured))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDaqStarted))]
    public void FunctionDaqProperty_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.DaqListStation, SyntaxConverterBase.FunctionArgumentType.DaqList });
      // Two apostrophe wrappings, one for each of the two expected argument types on the line
      // above.
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe, SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// Three partition functions, each with one Partition argument in apostrophes.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionPartitionTotal))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionPartitionUsedMb))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionPartitionUsedPercent))]
    public void FunctionPartitionProperty_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Partition });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// Uses the parameterized form even with a single case, so further dataset property types can
    /// be added as extra TestCase lines.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDatasetSize))]
    public void FunctionDatasetProperty_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      // The argument type is Dataset, the same as in the dataset id test further down. The two
      // tests differ only in the expected wrapping.
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Dataset });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// FunctionText has its own test because both its flags and its wrapping differ from the plain
    /// function pattern.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionText))]
    public void FunctionText_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      // The eighth and ninth flags are both true. This is one of only two elements here with a
      // second flag set besides the function flag.
      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, true, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Any });
      // Quotation wrapping instead of apostrophes, paired with an Any argument type.
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Quotation });
    }

    /// <summary>
    /// FunctionParameterValue is the other element with an extra flag set. It has the tenth flag
    /// along with the eighth.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionParameterValue))]
    public void FunctionParameterValue_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, true, false, false, false, false, false);
      // A single ProjectParameterKey argument, wrapped in quotation marks like the text function's
      // argument.
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.ProjectParameterKey });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Quotation });
    }

    /// <summary>
    /// The global and local dataset id functions expect a Dataset argument like
    /// FunctionDatasetSize. They expect Quotation wrapping where that test expects Apostrophe,
    /// which is why they form a separate group.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDatasetGlobalId))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionDatasetLocalId))]
    public void FunctionDataset_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Dataset });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Quotation });
    }

    /// <summary>
    /// A bus check function with two arguments: Any first, then BusAlias. Both are expected in
    /// apostrophes.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCheckBus2))]
    public void FunctionBusAlias_CheckOverrideImplementation_AsExpected(Type type)
    {
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      // Order matters here: the unconstrained Any argument comes before the BusAlias argument.
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Any, SyntaxConverterBase.FunctionArgumentType.BusAlias });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe, SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// Seventeen single-argument functions share one expectation: the plain function flag and one
    /// Any argument in apostrophes. They include trigonometric and hyperbolic functions, exp and
    /// log variants, sqrt, rounding, abs and NotB.
    /// </summary>
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCos))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSin))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTan))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionACos))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionASin))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionATan))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCosH))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSinH))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionTanH))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionExp))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionLog))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionLn))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionSqrt))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionCeil))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionFloor))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionAbs))]
    [TestCase(typeof(ScriptExpressionSyntaxConverter.FunctionNotB))]
    public void FunctionMath_CheckOverrideImplementation_AsExpected(Type type)
    {
      // This instance is created the same way as in the other parameterized groups, so a type
      // listed above without a public parameterless constructor throws here.
      ScriptExpressionSyntaxConverter.ScriptExpressionElement x = (ScriptExpressionSyntaxConverter.ScriptExpressionElement)Activator.CreateInstance(type);

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Any });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

    /// <summary>
    /// FunctionPow2 differs from the math group only in its argument count, so it is tested alone
    /// with new rather than added as one more TestCase there.
    /// </summary>
    [Test]
    public void FunctionPow2_CheckOverrideImplementation_AsExpected()
    {
      ScriptExpressionSyntaxConverter.FunctionPow2 x = new ScriptExpressionSyntaxConverter.FunctionPow2();

      ScriptExpressionElement_CheckIsXXXoverrides_AsExpected(x, false, false, false, false, false, false, false, true, false, false, false, false, false, false, false);
      // Two Any arguments, for example a base and an exponent position, each paired with an
      // apostrophe wrapping on the next line.
      ScriptExpressionElement_CheckGetArgumentTypesOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentType[] { SyntaxConverterBase.FunctionArgumentType.Any, SyntaxConverterBase.FunctionArgumentType.Any });
      ScriptExpressionElement_CheckGetArgumentWrappingOverride_AsExpected(x, new SyntaxConverterBase.FunctionArgumentWrapping[] { SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe, SyntaxConverterBase.FunctionArgumentWrapping.Apostrophe });
    }

  }
}
