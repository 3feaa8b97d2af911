using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using Lantavio.IPEmotion.Datalog.Configurator;

namespace EldeLio {
	public interface IStorageTarget {
		Dataset.StoragetargetMode StorageTargetMode { get; set; }
		string CustomStorageTarget { get; set; }

		/// <summary>
		/// Ext1 to Ext3 each repeat the mode and custom-string pair of the base target.
		/// </summary>
		Dataset.StoragetargetMode StorageTargetModeExt1 { get; set; }
		string CustomStorageTargetExt1 { get; set; }

		Dataset.StoragetargetMode StorageTargetModeExt2 { get; set; }
		string CustomStorageTargetExt2 { get; set; }

		Dataset.StoragetargetMode StorageTargetModeExt3 { get; set; }
		string CustomStorageTargetExt3 { get; set; }
	}

	public interface IPatchAfterLoad {
		void PatchAfterLoad(int major, int minor, int revision);
		bool PatchingDone { get; }
	}

	/// <summary>
	/// Indicates that this MalNode supports the "Option" for creating sub configurations
	/// </summary>
	public interface ISupportSubConfig {
		bool CreateSubConfigSupported { get; }
	}

	/// <summary>
	/// Represents a signal engine station that is part of a datalog file but has no configuration file of its own.
	/// </summary>
	public interface ISignalEngineStation {
		string StationName { get; }
		IMalNode StationNode { get; }
	}

	//Trigger
	[Flags]
	public enum TriggerSelectionOptions : byte {
		/// <summary>
		/// NotSelectable means no flag is set, so Enum.HasFlag(NotSelectable) is always true; test
		/// for it by comparing the whole value with 0.
		/// </summary>
		NotSelectable = 0,
		Selectable = 1,
		/// <summary>
		/// The flags can combine: Selectable | SelectableForNotification gives 3, which fits the
		/// byte base type.
		/// </summary>
		SelectableForNotification = 2
	}

	public interface ITriggerConfiguration {
		TriggerSelectionOptions SelectionOptions { get; }
		ConfigurationState CheckTriggerConfiguration();
		void TriggerOnReferenceChanged(ReferenceChangedEventArgs referenceChangedEventArgs);
		List<string> ReferencedTriggerNames();
	}

	public interface ITrigger {
		bool DeletionRequested { get; }
		TriggerSelectionOptions SelectionOptions { get; }
	}

	public interface ITriggersTrigger : ITrigger {
		void ExportTriggerAsTrigger(DatalogConfigurationWriter iw);
	}

	//SignalCheck
	public interface ISignalCheckConfiguration : ITriggerConfiguration {
		bool SignalCheckActive { get; set; }
		TriggerConfigMode SignalCheckMode { get; set; }
		string SignalCheckStarttrigger { get; set; }
		string SignalCheckStoptrigger { get; set; }
		double SignalCheckTimeout { get; set; }
		ConfigurationState CheckSignalCheckTriggerConfiguration();
		string DoExportSignalCheckSettings(DatalogConfigurationWriter iw);
	}

	public enum TriggerConfigMode {
		/// <summary>
		/// Global is -1, so default(TriggerConfigMode) is ContinuousAcquisition (0), not Global.
		/// The explicit values stay the same if members are reordered.
		/// </summary>
		Global = -1,
		ContinuousAcquisition = 0,
		StartAndStopTrigger = 1,
		StartIsInvertedStop = 2,
		Master = 3
	}

	/// <summary>
	/// Being a struct, this is copied on every pass, so a handler changing a field does not affect
	/// the sender's copy. A default instance has ContinuousAcquisition modes, null triggers and
	/// zero timeouts.
	/// </summary>
	public struct SignalCheckParameterChangedEventArgs {
		public TriggerConfigMode OldMode;
		public TriggerConfigMode NewMode;
		public string OldStarttrigger;
		public string NewStarttrigger;
		public string OldStoptrigger;
		public string NewStoptrigger;
		public double OldTimeout;
		public double NewTimeout;
	}

	public delegate void NodeChangedEventHandler(object sender, ReferenceChangedEventArgs e);
	/// <summary>
	/// This has the same signature as NodeChangedEventHandler but is a distinct delegate type, so
	/// one cannot be assigned to the other without wrapping.
	/// </summary>
	public delegate void NodeReferenceChangedEventHandler(object sender, ReferenceChangedEventArgs e);

	//Source: The Dataset-Connection which Triggers the Acquisition, 
	//and all its antecedents, think of a trigger which is only "on" if another trigger is "on"
	//These antecedents are connected to the source via SingleCustomLink, so that we can 
	//track this Element, when the User changes the Target in the StorageTargetProperties(Editor)
	//Target: A Signal or Generator or something which shuld be "busy" while it is part of the Acquisition

	public interface ISingleCustomLink {
		IMalNode LinkTargetNode { get; set; }//the Target of the Link
		string LinkTargetGuid { get; set; }//so we can find the target
		string LinkName { get; set; }//IPEmotion Links need a name
		List<IMalNode> GetSourceNodesForTarget(IMalNode node);//Tell us the described Source Nodes
	}


	public interface ISingleCustomLinkSource {
		//give us the Links to the Targets we can Link to
		List<IMalNode> GetPossibleTargetNodesForSource(IMalNode node);
	}

	public interface IWriter {
		void WriteText(string s);
		void WriteLine(string s);
		void WriteLine(string format, object arg0);
		void WriteLine(string format, object arg0, object arg1);
		void WriteLine(string format, object arg0, object arg1, object arg2);

		int Indent { get; set; }
	}
}
