// EldeLio.Configuration.TriggerCyclic.cs

using System;
using CALVETIX.Acquisition.Model;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
	/// <summary>
	/// Represents a cyclic trigger.
	/// </summary>
	public class TriggerCyclic : TriggerGroupTrigger, IEventTrigger, ITrigger, ISupportSubConfig
	{
		/// <summary>
		/// Gets the selection options.
		/// </summary>
		public override TriggerSelectionOptions SelectionOptions { get { return TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification; } }

		/// <summary>
		/// Exports the trigger configuration as action element.
		/// </summary>
		public override void ExportTriggerAsEvent(DatalogConfigurationWriter iw)
		{
			// Bail out before writing anything, so a trigger that cannot be exported leaves no
			// empty or half-open tags behind.
			if (!this.CanExport())
				return;

			this.MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingTrigger);

			// Output nests as cycle > actions > trigger. The close tags below must mirror this
			// open order.
			iw.WriteOpenTag("cycle");
			iw.WriteParameter("name", this.MalNode.Name, DatalogParameterType.String);
			iw.WriteParameter("cycle", this.MalNode, DatalogParameterType.Milliseconds);

			iw.WriteOpenTag("actions");
			iw.WriteOpenTag("trigger");
			iw.WriteParameter("name", this.MalNode.Name, DatalogParameterType.String);
			// The cyclic trigger is always exported with positive-edge mode, written without
			// inverted commas.
			iw.WriteParameter("mode", TriggerMode.edge_pos.ToString(), DatalogParameterType.StringWithoutInvComma);

			this.DoExportTriggerGroups(iw);

			iw.WriteCloseTag("trigger");

			// Notifications are written only when no sub-configuration is linked. They sit inside
			// actions, after the trigger element.
			if (!this.IsLinkedToSubConfig)
			{
				// Notification messages/tasks
				NotificationMessage.DoExportNotificationSection(this.MalNode, iw);
			}

			iw.WriteCloseTag("actions");
			iw.WriteCloseTag("cycle");
		}

		/// <summary>
		/// Checks whether the configuration is valid.
		/// </summary>
		/// <returns>Enum denoting whether the configuration issues warnings or errors, if any.</returns>
		public override ConfigurationState CheckConfiguration()
		{
			// The states are OR-ed as flags, so a warning or error from either check survives in
			// the result.
			return ConfigurationState.Ok
				| base.CheckConfiguration()
				| this.CheckLinkedTriggerGroups();
		}
	}
}
