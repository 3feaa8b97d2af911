/*
 * Configures system-information channels: the export type is "sysinfo" and the subtype comes from
 * the node's type name. Disk space, disk I/O, process and thread channels carry extra parameters
 * (partition mode, custom partition, thread, thread reference). CheckConfiguration runs three
 * checks over them, each managing warnings: a custom partition must name an existing active
 * partition, partition choices must not repeat among active siblings of the same type, and a
 * thread reference must match a node from GetThreadReferenceList. That same list feeds the
 * selection dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Types;
using CALVETIX.Shared.Types.Validation;
using CALVETIX.Visual.Dialogs;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
	public class SysInfoSignal : InternalSignal
	{
		protected override string Type { get { return "sysinfo"; } }
		protected override string SubType
		{
			get
			{
				// Three disk I/O type names map to the same subtype, so the subtype alone does not
				// tell them apart; unknown names give an empty string.
				switch (this.MalNode.TypeName)
				{
					case "SysInfoSignalCpuLoad": return "cpu_load";
					case "SysInfoSignalCpuTemp": return "cpu_temperature";
					case "SysInfoSignalDiskSpaceFree": return "partition_free";
					case "SysInfoSignalDiskSpaceTotal": return "partition_total";
					case "SysInfoSignalDiskSpaceUsed": return "partition_used";
					case "SysInfoSignalExtDiskSpaceFree": return "ext_partition_free";
					case "SysInfoSignalExtDiskSpaceTotal": return "ext_partition_total";
					case "SysInfoSignalExtDiskSpaceUsed": return "ext_partition_used";
					case "SysInfoSignalFrontnumber": return "frontnumber";
					case "SysInfoSignalMemFree": return "mem_free";
					case "SysInfoSignalMemTotal": return "mem_total";
					case "SysInfoSignalMemUsed": return "mem_used";
					case "SysInfoSignalDiskIoLoadExternal": return "disk_io_load";
					case "SysInfoSignalDiskIoLoadInternal": return "disk_io_load";
					case "SysInfoSignalDiskIoLoadSpecific": return "disk_io_load";
					case "SysInfoSignalCpuLoadProcess": return "cpu_load_process";
					case "SysInfoSignalCpuLoadThread": return "cpu_load_thread";
					case "SysInfoSignalCpuLoadThreadMax": return "cpu_load_thread_max";
					case "SysInfoSignalCpuLoadThreadMaxName": return "cpu_load_thread_maxname";
					default: return string.Empty;
				}
			}
		}
		protected override bool SupportsUpdateRate() { return true; }

		/// <summary>
		/// The @ prefix lets the keyword internal serve as a member name.
		/// </summary>
		public enum PartitionMode : int
		{
			@internal = 0,
			external = 1,
			drivebay_left = 2,
			drivebay_right = 3,
			custom = 4,
			root = 5,
			transfertarget = 6,
		}

		public enum ProcessName : int
		{
			datalog = 0,
			nodejs = 1,
		}

		public enum ThreadName : int
		{
			main = 0,
			datalog = 1,
			meas = 2,
			rx = 3,
			tx = 4,
			diskio = 5,
			headerengine = 6,
			datatransfer = 7,
			videosignal = 8,
			webifpublisher = 9,
			webifrequesthandler = 10,
			datasetgeneration = 11,
			trackselection = 12,
			ccp = 13,
			xcp = 14
		}

		[SuppressMessage("Microsoft.Naming", "CA2214:DoNotCallOverridableMethodsInConstructors", MessageId = "EldeLio.Configuration.SysInfoSignal.ModifyName")]
		public override void InitAfterUserCreate()
		{
			string type = this.MalNode.TypeName;
			// Only these six types get a name made unique in Local search mode, and this happens
			// before base initialization.
			if (type == "SysInfoSignalDiskSpaceFree" ||
				type == "SysInfoSignalDiskSpaceTotal" ||
				type == "SysInfoSignalDiskSpaceUsed" ||
				type == "SysInfoSignalDiskIoLoadSpecific" ||
				type == "SysInfoSignalCpuLoadProcess" ||
				type == "SysInfoSignalCpuLoadThread")
			{
				ModifyName(LoggerObject.NodeSearchMode.Local);
			}
			base.InitAfterUserCreate();
		}

		/// <summary>
		/// Trims the partition-mode choices for the system's type. For the two Barros logger types
		/// indices 5 and 4 are removed, for any other system indices 7 and 6. The higher index goes
		/// first so the lower one still points at the intended entry, and the list must be long
		/// enough or RemoveAt throws.
		/// </summary>
		public void ModificationParameterPartitionMode(System.Collections.IList enumValues)
		{
			var type = ((IMalNode)this.MalNode.MalSystem).TypeName;
			if (type == "SystemLoggerBarros" || type == "SystemLoggerBarros20")
			{
				enumValues.RemoveAt(5);
				enumValues.RemoveAt(4);
			}
			else
			{
				enumValues.RemoveAt(7);
				enumValues.RemoveAt(6);
			}
		}

		/// <summary>
		/// A new thread value drops the stored reference, because each thread draws its candidates
		/// from a different list in GetThreadReferenceList; the new value itself is not read.
		/// </summary>
		public void NotificationParameterThread(byte newValue)
		{
			MalNode.RemoveParameterValue("threadReference");
		}

        [ExcludeFromCodeCoverage] //not exact classifiable, depends on diagnostic window title, no stowage or property
		private static string GetThreadReferenceDialogTitle(ThreadName thread)
		{
			// CCP and XCP both choose from station nodes, so they share one title; threads without
			// a reference list get an empty title.
			switch (thread)
			{
				case ThreadName.diskio: return Properties.Resources.DialogTitle_Datafile;
				case ThreadName.headerengine: return Properties.Resources.DialogTitle_Dataset;
				case ThreadName.videosignal: return Properties.Resources.DialogTitle_Signal;
				case ThreadName.ccp: 
				case ThreadName.xcp: return Properties.Resources.DialogTitle_Station;
				default: return string.Empty;
			}
		}

		public static List<IMalNode> GetThreadReferenceList(IMalSystem systemNode, ThreadName thread)
		{
			var datasetsNode = systemNode.GetFirstChildOfType("Datasets", false);
			// Without a Datasets node the result is an empty list for every thread, because this
			// is checked before the switch.
			if (datasetsNode == null)
			{
				return new List<IMalNode>();
			}

			// Candidates differ by thread. For diskio they are the file-format nodes one level
			// below each dataset, and for headerengine the datasets themselves. For videosignal
			// they are the active video-in channels, and for ccp and xcp the station node of each
			// protocol node. Any other thread returns null, which both callers treat as nothing to
			// select or check.
			switch (thread)
			{
				case ThreadName.diskio:
					return datasetsNode.ChildMalNodeList.SelectMany(x => x.ChildMalNodeList).Where(y => y.Extension is DatasetFileFormatBase).ToList();

				case ThreadName.headerengine:
					return datasetsNode.ChildMalNodeList.ToList();

				case ThreadName.videosignal:
					return systemNode.GetActiveChannelList().Where(x => x.Extension is VideoInSignal).Select(x => x.Extension.MalNode).ToList();

				case ThreadName.ccp:
					return ((Logger)systemNode.Extension).GetChildNodesByExtensionType(typeof(EcuProtocolCcp)).Select(x => ((EcuProtocolCcp)x.Extension).StationNode).ToList();

				case ThreadName.xcp:
					return ((Logger)systemNode.Extension).GetChildNodesByExtensionType(typeof(EcuProtocolXcp)).Select(x => ((EcuProtocolXcp)x.Extension).StationNode).ToList();
			}
			return null;
		}

        [ExcludeFromCodeCoverage] //dialog cannot be tested
		public void ShowThreadReferenceSelection(IMalNode[] nodes)
		{
			// The thread parameter is stored as a byte and defaults to main. Main has no reference
			// list, so with the default no dialog opens.
			var thread = (ThreadName)(byte)MalNode.ReadParameterValue("thread", (byte)SysInfoSignal.ThreadName.main);
			var threadReferenceNodes = GetThreadReferenceList(MalNode.MalSystem, thread);
			if (threadReferenceNodes == null) return;

			var title = GetThreadReferenceDialogTitle(thread);
			ShowSelectionDialog(nodes, "threadReference", threadReferenceNodes, title);
		}

		public ConfigurationState CheckCustomPartition()
		{
			var state = ConfigurationState.Ok;

			var partitions = MalNode.MalSystem.GetChildListOfType("DiskPartition", true);

			// The flags start false, so types that skip both checks below pass false for all three
			// warnings.
			var partitionEmpty = false;
			var partitionNotExisting = false;
			var partitionInactive = false;

			// A specific disk I/O channel always names its partition through CustomPartition, so
			// it is checked unconditionally; the disk space types are checked only in custom mode.
			if (MalNode.TypeName == "SysInfoSignalDiskIoLoadSpecific")
			{
				Helper.CheckPartitionReference(CustomPartition, partitions, ref partitionEmpty, ref partitionNotExisting, ref partitionInactive);
			}

			if (MalNode.TypeName == "SysInfoSignalDiskSpaceFree" ||
				MalNode.TypeName == "SysInfoSignalDiskSpaceTotal" ||
				MalNode.TypeName == "SysInfoSignalDiskSpaceUsed")
			{
				if (PartitionMode.custom == SelectedPartition)
				{
					Helper.CheckPartitionReference(CustomPartition, partitions, ref partitionEmpty, ref partitionNotExisting, ref partitionInactive);
				}
			}

			state |= ManageWarningStatus(
				LoggerObject.UniqueStatusId.WarningPartitionMustNotBeEmpty,
				Properties.Resources.WarningPartitionMustNotBeEmpty,
				partitionEmpty);

			state |= ManageWarningStatus(
				LoggerObject.UniqueStatusId.WarningPartitionNotExisting,
				string.Format(Properties.Resources.WarningPartitionNotExisting, CustomPartition),
				partitionNotExisting);

			state |= ManageWarningStatus(
				LoggerObject.UniqueStatusId.WarningPartitionReferenceInActive,
				Properties.Resources.WarningPartitionReferenceInActive,
				partitionInactive);

			return state;
		}

		/// <returns>true if unique</returns>
		private bool CheckPartitionTypeUnique()
		{
			// Custom mode or a missing parent counts as unique, since custom choices are left to
			// CheckPartitionCustomTypeUnique. Example: two active SysInfoSignalDiskSpaceFree
			// siblings both set to external are each non-unique. Inactive siblings and siblings of
			// other types are ignored.
			if (PartitionMode.custom == SelectedPartition ||
				MalNode.ParentMalNode == null)
			{
				return true;
			}
			return !MalNode.ParentMalNode.ChildMalNodeList.Where(x => MalNode.TypeName == x.TypeName && x != MalNode && x.Active).Select(y => (SysInfoSignal)y.Extension).Any(x => x.SelectedPartition == SelectedPartition);
		}

		/// <returns>true if unique</returns>
		private bool CheckPartitionCustomTypeUnique(bool standardCustom)
		{
			// standardCustom is true for the specific disk I/O type, where siblings clash on an
			// equal CustomPartition whatever their mode. For disk space types, both this node and
			// the sibling must be in custom mode.
			if ((standardCustom == false && PartitionMode.custom != SelectedPartition) ||
				MalNode.ParentMalNode == null)
			{
				return true;
			}
			return !MalNode.ParentMalNode.ChildMalNodeList.Where(x => MalNode.TypeName == x.TypeName && x != MalNode && x.Active).Select(y => (SysInfoSignal)y.Extension).Any(x => (standardCustom || x.SelectedPartition == PartitionMode.custom) && x.CustomPartition == CustomPartition);
		}

		public ConfigurationState CheckPartitionUniqueness()
		{
			var state = ConfigurationState.Ok;
			// isCustom marks the types that have a custom partition (specific disk I/O and the
			// three disk space types); isSpace marks only the disk space types, which also offer a
			// standard partition choice.
			bool isStandardCustom = (MalNode.TypeName == "SysInfoSignalDiskIoLoadSpecific");
			bool isCustom = isStandardCustom;
			bool isSpace = false;
			if (MalNode.TypeName == "SysInfoSignalDiskSpaceFree" ||
				MalNode.TypeName == "SysInfoSignalDiskSpaceTotal" ||
				MalNode.TypeName == "SysInfoSignalDiskSpaceUsed")
			{
				isSpace = true;
				isCustom = true;
			}

			var isSelectionDuplicate = false;
			if (isSpace)
			{
				isSelectionDuplicate = !CheckPartitionTypeUnique();

				state |= ManageWarningStatus(
					LoggerObject.UniqueStatusId.WarningPartitionSelectionDuplicate,
					string.Format(Properties.Resources.WarningPartitionSelectionDuplicate, CustomPartition),
					isSelectionDuplicate);
			}

			// The custom comparison runs only when no standard duplicate was found, and both
			// checks report under the same warning id.
			if (isCustom && !isSelectionDuplicate)
			{
				var isCustomDuplicate = !CheckPartitionCustomTypeUnique(isStandardCustom);
				state |= ManageWarningStatus(
					LoggerObject.UniqueStatusId.WarningPartitionSelectionDuplicate,
					string.Format(Properties.Resources.WarningPartitionSelectionDuplicate, CustomPartition),
					isCustomDuplicate);
			}

			return state;
		}

		public ConfigurationState CheckThreadReference()
		{
			var state = ConfigurationState.Ok;

			if (MalNode.TypeName == "SysInfoSignalCpuLoadThread")
			{
				var thread = (ThreadName)(byte)MalNode.ReadParameterValue("thread", (byte)ThreadName.main);
				var threadReference = MalNode.ReadParameterValue("threadReference", string.Empty).ToString();
				var threadReferenceNodes = GetThreadReferenceList(MalNode.MalSystem, thread);

				// The warning needs an active node and a non-null list. With an empty list All is
				// true, so an active thread channel whose thread has no candidates is flagged.
				var threadReferenceNotAvailable =
					MalNode.Active
					&& threadReferenceNodes != null
					&& threadReferenceNodes.All(x => x.Name != threadReference)
				;

				state |= ManageWarningStatus(LoggerObject.UniqueStatusId.WarningThreadReferenceInvalid, Properties.Resources.WarningThreadReferenceInvalid, threadReferenceNotAvailable);
			}

			return state;
		}

		public override ConfigurationState CheckConfiguration()
		{
			// All four checks run on every call, and their states are OR-combined.
			var state = ConfigurationState.Ok;
			state |= base.CheckConfiguration();
			state |= CheckCustomPartition();
			state |= CheckPartitionUniqueness();
			state |= CheckThreadReference();

			return state;
		}
	}
}
