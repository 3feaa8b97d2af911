using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using NUnit.Framework;

namespace EldeLio.Configuration.Tests
{
	public partial class ScriptExpressionConverterTests
	{
		[Test]
		public void ValidateNotificationString_InvalidOperandInMethodFunction_Error([ValueSource(nameof(MethodFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.OPERAND_INACTIVE);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.OPERAND_INACTIVE);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
		}

		[Test]
		public void ValidateNotificationString_ValidOperandInRingbufferMethodFunction_NoError([ValueSource(nameof(RingbufferMethodFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActiveRingbufferMethodName);
			string convertedNotificationString = string.Format(function[1], ActiveRingbufferMethodName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NO_ERROR, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		[Test]
		public void ValidateNotificationString_InvalidOperandInRingbufferMethodFunction_Error([ValueSource(nameof(RingbufferMethodFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.OPERAND_INACTIVE);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
		}

		[Test]
		public void ValidateNotificationString_ValidOperandInSignalFunction_NoError([ValueSource(nameof(SignalFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActiveSignalName);
			string convertedNotificationString = string.Format(function[1], ActiveSignalName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NO_ERROR, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		[Test]
		public void ValidateNotificationString_InvalidOperandInSignalFunction_Error([ValueSource(nameof(SignalFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.SIGNAL_INACTIVE);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
		}

		[Test]
		public void ValidateNotificationString_ValidOperandInStationFunction_NoError([ValueSource(nameof(StationFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActiveStationName);
			string convertedNotificationString = string.Format(function[1], ActiveStationName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NO_ERROR, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		[Test]
		public void ValidateNotificationString_InvalidOperandInStationFunction_Error([ValueSource(nameof(StationFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.STATION_INACTIVE);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
		}

		[Test]
		public void ValidateNotificationString_ValidOperandInDaqListFunction_NoError([ValueSource(nameof(DaqListFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActiveStationName, DaqListName1);
			string convertedNotificationString = string.Format(function[1], ActiveStationName, DaqListName1);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NO_ERROR, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		[Test]
		public void ValidateNotificationString_InvalidOperandInDaqListFunction_Error([ValueSource(nameof(DaqListFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveSignalName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveSignalName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveTriggerName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveTriggerName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveMethodName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveMethodName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveStationName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveStationName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, DaqListName2), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActiveDatasetName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactiveDatasetName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, ActivePartitionName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, InactivePartitionName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName, BusConnectorName), SyntaxConverterErrorCode.EXPECTED_DAQLIST_PATH);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName, DaqListName1), SyntaxConverterErrorCode.STATION_INACTIVE);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName, DaqListName2), SyntaxConverterErrorCode.STATION_INACTIVE);
		}

		[Test]
		public void ValidateNotificationString_ValidOperandInDatasetFunction_NoError([ValueSource(nameof(DatasetFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActiveDatasetName);
			string convertedNotificationString = string.Format(function[1], ActiveDatasetName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NO_ERROR, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		[Test]
		public void ValidateNotificationString_InvalidOperandInDatasetFunction_Error([ValueSource(nameof(DatasetFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.DATASET_INACTIVE);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
		}

		[Test]
		public void ValidateNotificationString_ValidOperandInPartitionFunction_NoError([ValueSource(nameof(PartitionFunctions))] string[] function)
		{
			string notificationString = string.Format(function[0], ActivePartitionName);
			string convertedNotificationString = string.Format(function[1], ActivePartitionName);

			ScriptExpressionSyntaxConverter converter = new ScriptExpressionSyntaxConverter(null, notificationString, Signals, Triggers, Methods, ProjectParameters, Stations, DaqLists, Datasets, DataFiles, Partitions, BusConnectors);

			Assert.AreEqual(SyntaxConverterErrorCode.NO_ERROR, converter.Error.ErrorCode);
			Assert.AreEqual(convertedNotificationString, converter.ExpressionCTC);
		}
		[Test]
		public void ValidateNotificationString_InvalidOperandInPartitionFunction_Error([ValueSource(nameof(PartitionFunctions))] string[] function)
		{
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveSignalName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveTriggerName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveRingbufferMethodName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveStationName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName1), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], DaqListName2), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], ActiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactiveDatasetName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], InactivePartitionName), SyntaxConverterErrorCode.PARTITION_INACTIVE);
			Validate_InvalidOperandInFunction_Error(string.Format(function[0], BusConnectorName), SyntaxConverterErrorCode.EXPECTED_OPERAND);
		}
	}
}
