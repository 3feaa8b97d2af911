using CALVETIX.IPEmotion.Acquisition.MalApi;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
	/// <summary>
	/// Base of the logger's internal signals (run state, system information, time, UPS, PPP status):
	/// exported as an internal signal of the given type and subtype.
	/// </summary>
	public class InternalSignal : SignalNamespace, ISupportSubConfig
	{
		/// <summary>
		/// Empty unless a subclass overrides it; written without quotes as "type", like SubType as
		/// "subtype".
		/// </summary>
		protected virtual string Type { get { return string.Empty; } }

		protected virtual string SubType { get { return string.Empty; } }

		/// <summary>
		/// Only when a subclass returns true is "updaterate" written, taken from the node's sample
		/// rate.
		/// </summary>
		protected virtual bool SupportsUpdateRate() { return false; }

		public override bool SupportsTimeout() { return false; }

		public override string NamespacePath { get { return Option_UseNamespace ? "'INTERNAL'" : string.Empty; } }

		public SysInfoSignal.PartitionMode SelectedPartition
		{
			// Stored as a byte; a node without the parameter reads as the internal partition.
			get { return (SysInfoSignal.PartitionMode)(byte)MalNode.ReadParameterValue("partitionMode", (byte)SysInfoSignal.PartitionMode.@internal); }
		}

		/// <summary>Name of the disk partition, where the custom partition is selected.</summary>
		public string CustomPartition
		{
			get { return MalNode.ReadParameterValue("partition", string.Empty).ToString(); }
		}

		public override string DoExport(DatalogConfigurationWriter iw, IMalNode malNode)
		{
			// Everything goes to the writer; the returned string is always empty.
			if (!CanExport())
			{
				return string.Empty;
			}
			MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingInternalSignals);

			iw.WriteOpenTag("internal");
			iw.WriteParameter("name", malNode.Name, DatalogParameterType.String);
			iw.WriteParameter("namespace", NamespacePath, DatalogParameterType.StringWithoutInvComma);
			iw.WriteParameter("desc", malNode.Comment, DatalogParameterType.String);
			iw.WriteParameter("special", GetSpecialTaskAsString(malNode), DatalogParameterType.String);
			iw.WriteParameter("source", Source, DatalogParameterType.String);
			iw.WriteParameter("type", Type, DatalogParameterType.StringWithoutInvComma);
			iw.WriteParameter("subtype", SubType, DatalogParameterType.StringWithoutInvComma);
			if (SupportsUpdateRate())
			{
				iw.WriteParameter("updaterate", malNode.SampleRate, DatalogParameterType.Double);
			}
			if (malNode.HasParameterValue("partitionMode"))
			{
				// For the custom mode the user's partition name is written, otherwise the enum
				// name of the mode.
				var partition = SelectedPartition == SysInfoSignal.PartitionMode.custom ? CustomPartition : SelectedPartition.ToString();
				iw.WriteParameter("partition", partition, DatalogParameterType.StringWithoutInvComma);
			}
			if (malNode.HasParameterValue("process"))
			{
				// Stored as a byte and written as the enum name; a missing value reads as 0.
				iw.WriteParameter("process", ((SysInfoSignal.ProcessName)(byte)malNode.ReadParameterValue("process", (byte)0)).ToString(), DatalogParameterType.StringWithoutInvComma);
			}
			if (malNode.HasParameterValue("thread"))
			{
				iw.WriteParameter("thread", ((SysInfoSignal.ThreadName)(byte)malNode.ReadParameterValue("thread", (byte)0)).ToString(), DatalogParameterType.StringWithoutInvComma);
				// The thread reference is written only together with the thread.
				iw.WriteParameter("threadreference", malNode.ReadParameterValue("threadReference", string.Empty).ToString(), DatalogParameterType.String);
			}

			Signal.DoExportPersistence(malNode, iw);

			if (ShouldDecimalPlacesBeWritten())
			{
				iw.WriteParameter("decimal_places", GetDecimalPlaces(), DatalogParameterType.Integer);
			}
			iw.WriteParameter("signalnumber", malNode, DatalogParameterType.StringWithoutInvComma);
			Signal.DoExportCompuMethod(MalNode, iw);

			iw.WriteCloseTag("internal");

			return string.Empty;
		}
	}
}
