// EldeLio.Configuration.TriggerGroup.cs

using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.Acquisition.Model;
using CALVETIX.Shared.Base;
using EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
	/// <summary>
	/// Represents a trigger group.
	/// </summary>
	public class TriggerGroup : TriggerBase, IEventTrigger, ITrigger, ITriggersTrigger, ITriggerLinkContainer, ICustomLinkContainer, IPatchAfterLoad, ISupportSubConfig
	{
		#region LoggerObject implementation

		/// <summary>
		/// Performs initialization tasks after a user has created the object.
		/// </summary>
		public override void InitAfterUserCreate()
		{
			base.InitAfterUserCreate();
			// Links are created only after the base initialization has run.
			AddCustomLinks();
		}

		/// <summary>
		/// Performs initialization tasks after the configuration file has been read.
		/// </summary>
		public override void InitAfterLoad()
		{
			base.InitAfterLoad();

			// Inside a monitoring range channel, the group keeps only the link named like that
			// channel. All other links are removed on load.
			if (this.MalNode.ParentMalNode.TypeName == "MonitoringRangeChannel")
			{
				// Copied to a list first because removing components changes ChildMalNodeList
				// while it is being enumerated.
				List<IMalNode> triggerList = this.MalNode.ChildMalNodeList.Where(x => x.Name != this.MalNode.ParentMalNode.Name).ToList();
				foreach (IMalNode malNode in triggerList)
				{
					this.MalNode.RemoveComponent(malNode, false);
				}
			}
		}

		/// <summary>
		/// Performs cleanup tasks before the user deletes the object.
		/// </summary>
		public override void CleanupBeforeUserDelete()
		{
			this.CleanupBeforeUserDeleteForChildren();
			base.CleanupBeforeUserDelete();
		}

		#endregion

		#region PatchAfterLoad

		/// <summary>
		/// Gets whether all patching has been done.
		/// </summary>
		public bool PatchingDone { get; private set; }

		/// <summary>
		/// Performs patching after load.
		/// </summary>
		public void PatchAfterLoad(int major, int minor, int revision)
		{
			// Applies to the listed revisions only. For example, 15.10.0 to 15.10.2 match, and of
			// 18.2 only revision 0 matches.
			if ((major == 15 && minor == 10 && revision < 3)
				|| (major == 15 && minor == 14 && revision < 1)
				|| (major == 16 && minor == 10 && revision < 2)
				|| (major == 17 && minor == 10 && revision < 1)
				|| (major == 18 && minor == 2 && revision == 0))
			{
				// In previous versions, links were attached with their "active" flag set to false to prevent
				// triggers before first configuration done from trying to check non-existing trigger group links.
				// This behaviour also affects the trigger groups themselves, which are then set to INACTIVE when
				// first configuration done, so we have to set these flags to their old values again.

				List<IMalNode> triggerGroupTriggerList = this.GetTriggerList();
				foreach (IMalNode triggerGroupLink in this.MalNode.ChildMalNodeList)
				{
					IMalNode correspondingTrigger = triggerGroupTriggerList.Find(x => x.Name == triggerGroupLink.Name);
					if (correspondingTrigger != null)
					{
						// The old Active value is saved into attachToGroup before Active is
						// overwritten. Swapping these two lines would lose it.
						triggerGroupLink.SetParameter("attachToGroup", triggerGroupLink.Active);
						triggerGroupLink.Active = correspondingTrigger.Active;
					}
				}

				// In previous versions, link sorting was broken if trigger group links were in original group,
				// i.e. in "Channels" group. Therefore, the trigger group links may be broken now, so we better
				// try to correct any defects.

				foreach (IMalNode triggerGroupLink in this.MalNode.ChildMalNodeList)
				{
					// Each link is moved to the position derived from its linked trigger type.
					this.MalNode.MoveComponent(triggerGroupLink, GetTriggerGroupLinkIndex(triggerGroupLink));
				}
			}

			// Covers every version below 17, plus the listed later revisions.
			if (major < 17 || (major == 17 && minor == 10 && revision < 2) || (major == 18 && minor == 2 && revision == 0) || (major == 18 && minor == 10 && revision < 1))
			{
				// If a connected script uses sub triggers (like in explicit mode), it
				// produces errors as the template configuration changed. In later FW revisions the
				// problem is solved as the sub triggers are not registered at a trigger group.
				// To circumvent these errors we now update the scripting part of this trigger group
				// (if there is one connected).

				IMalNode scriptFolder = ((IMalNode)this.MalNode.MalSystem).GetFirstChildOfType("Scripts", false);
				if (scriptFolder != null && scriptFolder.ChildMalNodeList.Count > 0)
				{
					// The cast assumes every child of the Scripts folder has a Script extension.
					foreach (IMalNode script in scriptFolder.ChildMalNodeList)
						((Script)script.Extension).UpdateScript(true, false);


					// In an older version a bug was fixed. It happened that links of a script were attached 
					// at a trigger group but the parameter "attachToGroup" was not set properly.
					// As this bug existed since Version 3.9, there could also be script links in simulations 
					// which have a faulty parameter. The parameter is only interpreted when the configuration is set as main configuration,
					// so it would not hurt simulations and it is not clear if it is faulty at all.
					// To keep it also clean for not connected configurations, we perform the check only once when they are open in the workspace.

					List<IMalNode> allScriptTriggers = scriptFolder.ChildMalNodeList
						.Where(x => x.TypeName == "ScriptTriggers")
						.SelectMany(triggers => triggers.ChildMalNodeList)
						.Where(x => x.Extension is ScriptTrigger)
						.ToList();

					foreach (IMalNode triggerLink in this.MalNode.ChildMalNodeList)
					{
						IMalNode correspondingScriptTrigger = allScriptTriggers.Find(x => x.Name == triggerLink.Name);
						if (correspondingScriptTrigger != null && correspondingScriptTrigger.Extension is ScriptTrigger trigger)
						{
							// Group entries are stored quoted, so the name is wrapped in single
							// quotes, e.g. 'Group1'.
							bool attachToGroup = trigger.Groups.Any(x => x == "'" + this.MalNode.Name + "'");
							triggerLink.SetParameter("attachToGroup", attachToGroup);
						}
					}
				}
			}

			// Runs for every loaded version, not only patched ones. PatchingDone becomes true only
			// after this sync.
			SyncCustomLinks();
			this.PatchingDone = true;
		}

		#endregion

		#region TriggersTrigger

		/// <summary>
		/// Gets the selection options.
		/// </summary>
		public override TriggerSelectionOptions SelectionOptions
		{
			get
			{
				// A group inside a monitoring range channel cannot be selected anywhere.
				if (this.MalNode.ParentExtension is MonitoringRangeChannel)
					return TriggerSelectionOptions.NotSelectable;

				return TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification;
			}
		}

		#endregion

		/// <summary>
		/// Gets the operation mode of the trigger group.
		/// </summary>
		public TriggerGroupMode Mode { get { return (TriggerGroupMode)(byte)this.MalNode.ReadParameterValue("mode", (byte)0); } }

		/// <summary>
		/// Gets the export trigger name.
		/// </summary>
		public string ExportTriggerName
		{
			get
			{
				// A missing or empty export name falls back to the node name.
				string exportTriggerName = ((object)this.MalNode.ReadParameterValue("exportTriggerName", string.Empty)).ToString();
				if (!string.IsNullOrEmpty(exportTriggerName))
					return exportTriggerName;
				return this.MalNode.Name;
			}
			set
			{
				this.MalNode.SetParameter("exportTriggerName", value);
			}
		}

		#region ICustomLinkContainer Implementation

		/// <summary>
		/// Gets the name of link according to the type of the target node.
		/// </summary>.
		public string GetLinkTypeName(IMalNode linkTargetNode)
		{
			return TriggerLinkContainerImpl.GetLinkTypeName(linkTargetNode);
		}

		/// <summary>
		/// Gets the list of the target nodes which are used to create the links.
		/// </summary>
		public List<IMalNode> GetLinkTargetNodes()
		{
			return TriggerLinkContainerImpl.GetLinkTargetNodes(this);
		}

		/// <summary>
		/// Initializes the link parameter of the link node corresponding to the source node.
		/// </summary>
		public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
		{
			TriggerLinkContainerImpl.InitCustomLinkData(this.MalNode, linkTargetNode, linkNode);
		}

		/// <summary>
		/// Gets the location (0 based) of link corresponding to the target node.
		/// </summary>
		public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
		{
			return TriggerLinkContainerImpl.GetCustomLinkIndex(linkTargetNode, linkNode);
		}

		/// <summary>
		/// Gets the link target type of the link.
		/// </summary>
		public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
		{
			return TriggerLinkContainerImpl.GetCustomLinkTargetTypeNameParameter(linkNode);
		}

		/// <summary>
		/// Checks the state of the link.
		/// </summary>
		public ConfigurationState CheckStateOfCustomLinks()
		{
			return TriggerLinkContainerImpl.CheckStateOfCustomLinks(this, this.MalNode);
		}

		#endregion

		/// <summary>
		/// Checks whether the configuration is valid.
		/// </summary>
		/// <returns>Enum denoting whether the configuration issues warnings or errors, if any.</returns>
		public override ConfigurationState CheckConfiguration()
		{
			// Only the state of the links is checked.
			return ConfigurationState.Ok
				| this.CheckStateOfCustomLinks();
		}

		/// <summary>
		/// Exports the trigger configuration as trigger element.
		/// </summary>
		public void ExportTriggerAsTrigger(DatalogConfigurationWriter iw)
		{
			if (!this.CanExport())
				return;

			this.MalNode.SetCurrentOperation(Resources.CurrentOperationExportingTrigger);

			iw.WriteOpenTag("triggergroup");

			iw.WriteParameter("name", this.ExportTriggerName, DatalogParameterType.String);
			// Writes the enum name, "or" or "and", without quotes.
			iw.WriteParameter("mode", this.Mode.ToString(), DatalogParameterType.StringWithoutInvComma);

			iw.WriteParameter("logmessage_on_trigger", this.MalNode, DatalogParameterType.Bool);

			iw.WriteCloseTag("triggergroup");
		}

		/// <summary>
		/// Tries to get the index of the TriggerGroupLink in the datalog file (export) by comparing the type name
		/// of the linked trigger (the first one tried to find) to the types in the TriggerGroupLink container.
		/// </summary>
		/// <param name="linkNode">TriggerGroupLink to check for the index</param>
		/// <returns>Index of the link within its container.</returns>
		public static int GetTriggerGroupLinkIndex(IMalNode linkNode)
		{
			// The index counts the sibling links whose type appears in this order up to and
			// including the link's own type. Example: a TriggerCyclic link with siblings
			// TriggerStandard, TriggerLevel and ScriptTrigger gets index 2. A type not in the list
			// includes all listed types. Siblings of unlisted types are never counted.
			string[] templateOrder = {
					"TriggerStandard",
					"TriggerLevel",
					"TriggerCyclic",
					"TriggerGroup",
					"MonitoringTrigger",
					"TriggerDisplay",
					"AudioInEventRed",
					"AudioInEventMicrophone",
					"ScriptTrigger",
				};

			var index = 0;
			var existingTypes = new List<string>();
			var typeName = linkNode.ReadParameterValue("LinkedTriggerTypeName", string.Empty).ToString();

			foreach (var singleTemplateType in templateOrder)
			{
				existingTypes.Add(singleTemplateType);

				if (typeName.Equals(singleTemplateType))
				{
					break;
				}
			}

			foreach (var linkInList in linkNode.ParentMalNode.ChildMalNodeList)
			{
				if (linkInList != linkNode)
				{
					var existingLinkType = linkInList.ReadParameterValue("LinkedTriggerTypeName", string.Empty).ToString();

					if (existingTypes.Contains(existingLinkType))
					{
						++index;
					}
				}
			}

			return index;
		}

		#region Types

		/// <summary>
		/// Specifies how a trigger group shall work.
		/// </summary>
		public enum TriggerGroupMode : byte
		{
			/// <summary>Any of the associated triggers shall be triggered.</summary>
			or,

			/// <summary>All the associated triggers shall be triggered.</summary>
			and
		}

		#endregion
	}
}
