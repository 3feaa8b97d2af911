// EldeLio.Configuration.TriggerLevel.cs

using System.Linq;
using CALVETIX.Acquisition.Model;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using Properties = EldeLio.Configuration.Properties;

namespace EldeLio
{
	/// <summary>
	/// Represents a level trigger.
	/// </summary>
	public class TriggerLevel : TriggerGroupTrigger, IEventTrigger, ITrigger, ITriggersTrigger, ISupportSubConfig
	{
		/// <summary>
		/// Gets the selection options.
		/// </summary>
		public override TriggerSelectionOptions SelectionOptions { get { return TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification; } }

		/// <summary>
		/// Checks whether the levels are valid.
		/// </summary>
		/// <returns>Enum denoting whether the configuration issues warnings or errors, if any.</returns>
		public ConfigurationState CheckLevels()
		{
			// Only active levels count. If all levels are inactive, the warning is raised.
			bool isLevelContainerEmpty = this.MalNode.ChildMalNodeList.Count(x => x.Active) == 0;
			return ConfigurationState.Ok
				| this.ManageWarningStatus(UniqueStatusId.WarningTriggerLevelHasNoLevel, Properties.Resources.WarningTriggerLevelHasNoLevel, isLevelContainerEmpty)
				| this.CheckLinkedTriggerGroups();
		}

		/// <summary>
		/// Checks whether the configuration is valid.
		/// </summary>
		/// <returns>Enum denoting whether the configuration issues warnings or errors, if any.</returns>
		public override ConfigurationState CheckConfiguration()
		{
			// The results are flags combined with OR, so every warning and error from the three
			// checks is kept.
			return ConfigurationState.Ok
				| base.CheckConfiguration()
				| this.CheckLevels()
				| Signal.CheckPersistence(this.MalNode);
		}

		/// <summary>
		/// Exports the trigger configuration as trigger element.
		/// </summary>
		/// <param name="iw">Configuration writer instance.</param>
		public void ExportTriggerAsTrigger(DatalogConfigurationWriter iw)
		{
			if (!this.CanExport())
				return;

			this.MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingTrigger);

			iw.WriteOpenTag("leveltrigger");

			iw.WriteParameter("name", this.MalNode.Name, DatalogParameterType.String);
			iw.WriteParameter("timeout", this.MalNode, DatalogParameterType.Milliseconds);
			iw.WriteParameter("continuity", this.MalNode, DatalogParameterType.Milliseconds);

			Signal.DoExportPersistence(this.MalNode, iw);

			iw.WriteParameter("maxtriggernum", this.MalNode, DatalogParameterType.Integer);
			iw.WriteParameter("logmessage_on_trigger", this.MalNode, DatalogParameterType.Bool);

			// Levels are exported in list order. The cast assumes every child extension is a
			// LoggerObject.
			foreach (IMalNode childMalNode in this.MalNode.ChildMalNodeList)
				((LoggerObject)childMalNode.Extension).DoExport(iw);

			// Trigger group references are written after the levels, inside the leveltrigger
			// element.
			this.DoExportTriggerGroups(iw);

			iw.WriteCloseTag("leveltrigger");
		}
	}
}
