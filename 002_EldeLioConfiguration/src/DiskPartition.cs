/*
 * Keeps disk partition names unique among siblings and spreads a rename through the rest of the
 * configuration. ValidationPropertyName rejects a proposed name before the rename is applied.
 * NotificationPropertyName then passes the previous and new name and reference on to
 * notifications, formula expressions, signals and datasets. CheckPartitionName reports a duplicate
 * name that already exists, and CheckConfiguration uses it.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace EldeLio
{
	public class DiskPartition : LoggerObject
	{
		public override void InitAfterUserCreate()
		{
			ModifyName(NodeSearchMode.Local);
		}

		#region Notification Handling

		public void NotificationPropertyName(string newName)
		{
			// refresh all node references/formulas etc. where the disk partition/dataset is referenced 
			ReferenceChangedEventArgs e = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);
			NotificationBase.OperandReferenceChanged(MalNode.MalSystem, e);
			FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, e);
			// refresh all method references of Dataset/Signal
			Signal.PartitionNameChanged(MalNode.MalSystem, PreviousName, newName);
			Dataset.PartitionNameChanged(MalNode.MalSystem, PreviousName, newName);
		}
		#endregion

		public override string ValidationPropertyName(string newName)
		{
			// Only siblings whose extension is DiskPartition are compared here. CheckPartitionName
			// below compares against every other sibling, whatever its type.
			if (MalNode.ParentMalNode.ChildMalNodeList.Any(x => (x.Extension is DiskPartition) && ((x.Name == newName))))
			{
				return Configuration.Properties.Resources.ErrorNotAllowedEqualNames;
			}

			return base.ValidationPropertyName(newName);
		}

		#region Error Handling

		public ConfigurationState CheckPartitionName()
		{
			int state = (int)ConfigurationState.Ok;
			// The node itself is excluded, so the error is set only when another sibling shares
			// the name.
			bool hasDuplicate = MalNode.ParentMalNode.ChildMalNodeList.Any(x => (x != MalNode) && (x.Name == MalNode.Name));
			state |= ((int)ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Configuration.Properties.Resources.ErrorNotAllowedEqualNames, hasDuplicate));
			return (ConfigurationState)state;
		}
		public override ConfigurationState CheckConfiguration()
		{
			return ConfigurationState.Ok | CheckPartitionName();
		}
		#endregion
	}
}
