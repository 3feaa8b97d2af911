/*
 * Checks which operands the script expression converter accepts inside each family of functions:
 * method, ring-buffer method, signal, station, DAQ-list, dataset and partition functions. Each
 * family is an NUnit value source of template arrays, where element 0 is the expression as written
 * and element 1 is the text the converter should produce. A "valid" test fills both templates with
 * the one kind of name that fits the family and expects no error plus that exact text. An
 * "invalid" test feeds the other configured names and fixes the error code each must yield.
 */
using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
	public partial class ScriptExpressionConverterTests
	{
		/// <summary>
		/// NUnit runs this once per template in MethodFunctions, putting one name of each listed
		/// kind into placeholder {0}. Neither active method name is passed, so this method does not
		/// exercise the success case for the family. Only the two inactive method names give
		/// InactiveMethod; every non-method name must fail as InvalidOperand.
		/// </summary>
		[Test]
		public void ValidateNotificationString_InvalidOperandInMethodFunction_Error([ValueSource(nameof(MethodFunctions))] string[] function)
		{
			// The helper gets only the expression and the expected code; element 1 is not used
			// here because no converted text is compared when conversion fails.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			// An inactive method gets InactiveMethod rather than InvalidOperand, so the converter
			// tells a name of the right kind but wrong state apart from a name of the wrong kind.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.InactiveMethod);
			// For this family an inactive ring-buffer method is treated like a plain inactive
			// method and gets the same InactiveMethod code.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.InactiveMethod);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			// Both DAQ-list names are passed on their own, without a station, and both must fail
			// as InvalidOperand.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			// The bus connector name is rejected in every function family in this file, though the
			// code differs for DAQ-list functions.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.InvalidOperand);
		}

		/// <summary>
		/// Ring-buffer method functions must accept an active ring-buffer method name and produce
		/// exactly the text of template element 1.
		/// </summary>
		[Test]
		public void ValidateNotificationString_ValidOperandInRingbufferMethodFunction_NoError([ValueSource(nameof(RingbufferMethodFunctions))] string[] function)
		{
			// Input and expected text are filled with the same name, so they can differ only where
			// the two templates differ.
			string notificationString = string.Format(function[0], ActiveRingbufferMethodName);
			string convertedNotificationString = string.Format(function[1], ActiveRingbufferMethodName);

			// The first argument is null; the rest are the shared fixture collections of signals,
			// triggers, methods, project parameters, stations, DAQ lists, datasets, data files,
			// partitions and bus connectors. Error and ExpressionCTC are read straight after
			// construction, so the constructor performs the conversion.
			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			// The error code is asserted first, so a failed conversion stops the test with its
			// code instead of a less telling string mismatch.
			Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
			// ExpressionCTC must equal element 1 character for character, so any change to spacing
			// or casing in the converter's output breaks this.
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		/// <summary>
		/// This family is narrower than the method family: plain method names, active or inactive,
		/// give InvalidOperand, and only the inactive ring-buffer method gives InactiveMethod. So a
		/// ring-buffer function needs a ring-buffer method.
		/// </summary>
		[Test]
		public void ValidateNotificationString_InvalidOperandInRingbufferMethodFunction_Error([ValueSource(nameof(RingbufferMethodFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			// An active plain method is still the wrong kind here, so it gets InvalidOperand and
			// not a method-state code.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			// This is the only name of the right kind that must fail, and it fails on its state.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.InactiveMethod);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.InvalidOperand);
		}

		/// <summary>
		/// Signal functions must accept the active signal name and convert to element 1 of each
		/// template without error.
		/// </summary>
		[Test]
		public void ValidateNotificationString_ValidOperandInSignalFunction_NoError([ValueSource(nameof(SignalFunctions))] string[] function)
		{
			// One placeholder, {0}, holds the signal name in both the written and the converted
			// form.
			string notificationString = string.Format(function[0], ActiveSignalName);
			string convertedNotificationString = string.Format(function[1], ActiveSignalName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		/// <summary>
		/// The active signal is left out because it is the valid case. The inactive signal gives
		/// InactiveSignal, and every other kind, methods of both sorts included, gives
		/// InvalidOperand.
		/// </summary>
		[Test]
		public void ValidateNotificationString_InvalidOperandInSignalFunction_Error([ValueSource(nameof(SignalFunctions))] string[] function)
		{
			// Expect InactiveSignal rather than InvalidOperand: the name is found as a signal and
			// then rejected on its state.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.InactiveSignal);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.InvalidOperand);
		}

		/// <summary>
		/// Station functions must accept the active station name and yield element 1 exactly, with
		/// no error code set.
		/// </summary>
		[Test]
		public void ValidateNotificationString_ValidOperandInStationFunction_NoError([ValueSource(nameof(StationFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActiveStationName);
			string convertedNotificationString = string.Format(function[1], ActiveStationName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		/// <summary>
		/// Only the inactive station gets InactiveStation; the active station is the valid case and
		/// is omitted, and each other kind gets InvalidOperand.
		/// </summary>
		[Test]
		public void ValidateNotificationString_InvalidOperandInStationFunction_Error([ValueSource(nameof(StationFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
			// Expect a state error rather than InvalidOperand: the name is recognised as a
			// station.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.InactiveStation);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.InvalidOperand);
		}

		/// <summary>
		/// DAQ-list templates take two placeholders, {0} for the station and {1} for the DAQ list.
		/// The accepted pair is ActiveStationName with DaqListName1.
		/// </summary>
		[Test]
		public void ValidateNotificationString_ValidOperandInDaqListFunction_NoError([ValueSource(nameof(DaqListFunctions))] string[] function)
		{
			// Arguments follow placeholder order: station first, DAQ list second; swapping them
			// would put the list name in the station slot.
			string notificationString = string.Format(function[0], ActiveStationName, DaqListName1);
			string convertedNotificationString = string.Format(function[1], ActiveStationName, DaqListName1);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		/// <summary>
		/// With the active station fixed in the first slot, any second operand other than
		/// DaqListName1 gives InvalidDaqList, never InvalidOperand, so the second slot is always
		/// judged as a DAQ list. With the inactive station, InactiveStation is expected for both
		/// list names.
		/// </summary>
		[Test]
		public void ValidateNotificationString_InvalidOperandInDaqListFunction_Error([ValueSource(nameof(DaqListFunctions))] string[] function)
		{
			// Only the second operand varies in these cases, so each failure comes from the
			// DAQ-list slot alone.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveSignalName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveSignalName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveTriggerName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveTriggerName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveMethodName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveMethodName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidDaqList);
			// Putting the active station's own name in the list slot is still InvalidDaqList, so
			// the slot's meaning is fixed by position.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveStationName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveStationName), SyntaxConverterErrorCode.InvalidDaqList);
			// Only DaqListName1 passes with ActiveStationName; DaqListName2 gets the same
			// InvalidDaqList code as names of other kinds.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, DaqListName2), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveDatasetName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveDatasetName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActivePartitionName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactivePartitionName), SyntaxConverterErrorCode.InvalidDaqList);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, BusConnectorName), SyntaxConverterErrorCode.InvalidDaqList);
			// InactiveStation is expected even with DaqListName1, which passes beside the active
			// station, and also with DaqListName2, which there gives InvalidDaqList. So the
			// station's state is reported ahead of the list check.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName, DaqListName1), SyntaxConverterErrorCode.InactiveStation);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName, DaqListName2), SyntaxConverterErrorCode.InactiveStation);
		}

		/// <summary>
		/// Dataset functions must accept the active dataset name and produce element 1 exactly.
		/// </summary>
		[Test]
		public void ValidateNotificationString_ValidOperandInDatasetFunction_NoError([ValueSource(nameof(DatasetFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActiveDatasetName);
			string convertedNotificationString = string.Format(function[1], ActiveDatasetName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		/// <summary>
		/// The active dataset is the valid case and is omitted; the inactive dataset gives
		/// InactiveDataset and every other kind gives InvalidOperand.
		/// </summary>
		[Test]
		public void ValidateNotificationString_InvalidOperandInDatasetFunction_Error([ValueSource(nameof(DatasetFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			// Passed without a station, the DAQ-list names have no special meaning here and fail
			// as InvalidOperand.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.InvalidOperand);
			// Expect InactiveDataset rather than InvalidOperand: the name is found as a dataset
			// and fails on state.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.InactiveDataset);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.InvalidOperand);
		}

		/// <summary>
		/// Partition functions must accept the active partition name, with ExpressionCTC matching
		/// element 1 of the template.
		/// </summary>
		[Test]
		public void ValidateNotificationString_ValidOperandInPartitionFunction_NoError([ValueSource(nameof(PartitionFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActivePartitionName);
			string convertedNotificationString = string.Format(function[1], ActivePartitionName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NoError, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		/// <summary>
		/// The active partition is the valid case and is omitted; only the inactive partition gives
		/// InactivePartition, and the remaining kinds give InvalidOperand.
		/// </summary>
		[Test]
		public void ValidateNotificationString_InvalidOperandInPartitionFunction_Error([ValueSource(nameof(PartitionFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.InvalidOperand);
			// Datasets are a separate kind from partitions, so even the active dataset is
			// InvalidOperand here.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.InvalidOperand);
			// Expect InactivePartition, a state error, because the name is recognised as a
			// partition.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.InactivePartition);
			// The bus connector again fails as InvalidOperand, as in every single-operand family
			// in this file.
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.InvalidOperand);
		}
	}
}
