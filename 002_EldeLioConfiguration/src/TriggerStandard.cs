// EldeLio.Configuration.TriggerStandard.cs

using System;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Base;
using Properties = EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
	/// <summary>
	/// Represents a standard trigger.
	/// </summary>
	public class TriggerStandard : TriggerGroupTrigger, IEventTrigger, ITrigger, ITriggersTrigger, ISupportSubConfig
	{
		#region LoggerObject implementation

		/// <summary>
		/// Performs initialization tasks after a user has created the object.
		/// </summary>
		public override void InitAfterUserCreate()
		{
			// InitAfterUserCreate and InitAfterLoad both subscribe, so new and loaded triggers get
			// pre-save events alike. CleanupBeforeUserDelete removes the same handler.
			Logger logger = (Logger)((IMalNode)this.MalNode.MalSystem).Extension;
			logger.PreSaveEvent += this.OnPreSaveEvent;
			base.InitAfterUserCreate();
		}

		/// <summary>
		/// Performs initialization tasks after the configuration file has been read.
		/// </summary>
		public override void InitAfterLoad()
		{
			Logger logger = (Logger)((IMalNode)this.MalNode.MalSystem).Extension;
			logger.PreSaveEvent += this.OnPreSaveEvent;
			base.InitAfterLoad();
		}

		/// <summary>
		/// Performs cleanup tasks before the user deletes the object.
		/// </summary>
		public override void CleanupBeforeUserDelete()
		{
			Logger logger = (Logger)((IMalNode)this.MalNode.MalSystem).Extension;
			// Unsubscribing on delete stops a removed trigger from still being called on save.
			logger.PreSaveEvent -= this.OnPreSaveEvent;
			base.CleanupBeforeUserDelete();
		}

		/// <summary>
		/// Gets the selection options.
		/// </summary>
		public override TriggerSelectionOptions SelectionOptions { get { return TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification; } }

		/// <summary>
		/// Checks whether the configuration is valid.
		/// </summary>
		/// <returns>Enum denoting whether the configuration issues warnings or errors, if any.</returns>
		public override ConfigurationState CheckConfiguration()
		{
			// Non-short-circuit | runs every check and accumulates all their state flags.
			return ConfigurationState.Ok
				| base.CheckConfiguration()
				| this.CheckFormula()
				| Signal.CheckPersistence(this.MalNode)
				| this.CheckLinkedTriggerGroups();
		}

		#endregion

		#region ICrossReferenceBuilder

		/// <summary>
		/// Builds a cross reference for the .ifu file.
		/// </summary>
		/// <param name="sourceNode">Source node (in this case a trigger, mostly a MAL value).</param>
		/// <param name="channelCrossReference">Node where the cross reference shall be built up with.</param>
		public override void BuildCrossReference(IMalNode sourceNode, IMalChannelCrossReference channelCrossReference)
		{
			// A cross reference is added only when this trigger's formula includes sourceNode. The
			// base call runs either way.
			if (this.FormulaHandler.IsNodeIncluded(sourceNode))
			{
				channelCrossReference.AddCrossReference(this.MalNode,
					Properties.Resources.Trigger,
					Properties.Resources.Trigger,
					(string)this.MalNode.GetParameter("term"));
			}

			base.BuildCrossReference(sourceNode, channelCrossReference);
		}

		#endregion

		/// <summary>
		/// Exports the trigger configuration as trigger element.
		/// </summary>
		public void ExportTriggerAsTrigger(DatalogConfigurationWriter iw)
		{
			// If export is not allowed, nothing is written, not even the open tag, so the element
			// is absent rather than empty.
			if (!this.CanExport())
				return;

			this.MalNode.SetCurrentOperation(Properties.Resources.CurrentOperationExportingTrigger);

			iw.WriteOpenTag("trigger");

			iw.WriteParameter("name", this.MalNode.Name, DatalogParameterType.String);

			this.ExportFormulaString(iw);

			// A missing continuity parameter is written as 0 milliseconds.
			iw.WriteParameter("continuity", (double)this.MalNode.ReadParameterValue("continuity", 0d), DatalogParameterType.Milliseconds);

			Signal.DoExportPersistence(this.MalNode, iw);

			// With max activations disabled, 0 is written and any stored maxtriggernum is ignored.
			bool enableMaxActivations = (bool)this.MalNode.ReadParameterValue("enableMaxActivations", false);
			if (enableMaxActivations)
				iw.WriteParameter("maxtriggernum", (int)this.MalNode.ReadParameterValue("maxtriggernum", 0), DatalogParameterType.Integer);
			else
				iw.WriteParameter("maxtriggernum", 0, DatalogParameterType.Integer);

			iw.WriteParameter("logmessage_on_trigger", (bool)this.MalNode.ReadParameterValue("logmessage_on_trigger", false), DatalogParameterType.Bool);

			// Trigger groups are written inside the trigger element, so this must come before the
			// close tag.
			this.DoExportTriggerGroups(iw);

			iw.WriteCloseTag("trigger");
		}
	}
}
