/*
 * Configures an event writer method inside a dataset and exports it as an eventwriter block.
 * MethodMalNode selects whose name is used: the writer itself when directly under a file format,
 * otherwise its parent. The name properties build the exported name, alias and sub-config name
 * with parameter placeholders replaced. Validation combines name and alias, trigger and
 * linked-event checks, and CanExport also needs an active parent. DoExport writes header
 * parameters and the trigger setup, then each child link found in the supplied node list.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace EldeLio
{
	public class EventWriter : DatasetMethodMasterBase, ILicensedFeature
	{
		public string LicenceIdentifier
		{
			get
			{
				return "EDITION_LE";
			}
		}

		public IMalNode MethodMalNode
		{
			get 
			{
				if (MalNode.ParentExtension is DatasetFileFormatBase)
				{
					return MalNode;
				}
				return MalNode.ParentMalNode;
			}
		}

		public string Alias
		{
			get { return (MalNode.ReadParameterValue("alias", (object)string.Empty)).ToString(); }
			set { MalNode.SetParameter("alias", value); }
		}
		
		/// <summary>
		/// Returns the dictinct hardware name which is needed for export.
		/// </summary>
		public string ExportName
		{
			get { return DatasetProjectSettings.ReplaceParameterPlaceholders(MethodMalNode, MethodMalNode.Name); }
		}
		/// <summary>
		/// Returns the hardware name which is needed for export.
		/// </summary>
		public string ExportAlias
		{
			get
			{
				// An alias equal to the method name exports as empty. For name Ev1, alias Ev1
				// writes an empty alias, while alias EvA writes EvA after placeholder replacement.
				if (Alias == MethodMalNode.Name)
				{
					return string.Empty;
				}
				else
				{
					return DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, Alias);
				}
			}
		}
		/// <summary>
		/// Returns method name, which is needed for export in Measurement_Point subconfigs.
		/// Uses alias in Linkage scenario, method name otherwise.
		/// </summary>
		public string SubConfigExportName
		{
			get 
			{ 
				string subConfigMethodName = ExportName;
				// The alias replaces the export name only when the system references via alias and
				// an alias is set.
				if (GetSystem().ReferenceViaAlias && !string.IsNullOrEmpty(Alias))
				{
					subConfigMethodName = DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode, Alias);
				}
				return subConfigMethodName;
			}
		}

		/// <summary>
		/// Returns true if the method is a datafile method. False otherwise.
		/// </summary>
		private bool IsDatafileMethod
		{
			get
			{
				return this.GetAncestorWithExtensionType(typeof (DatasetFileFormatBase)) != null;
			}
		}

		#region IMethod.CreateSubConfigSupported implementation

		public override bool CreateSubConfigSupported
		{
			get { return IsDatafileMethod; }
		}

		#endregion

		public override void InitAfterUserCreate()
		{
			ModifyName(NodeSearchMode.Methods);
			InitAfterUserCreateForChildren();
		}

		[ExcludeFromCodeCoverage]
		public override void CleanupBeforeUserDelete()
		{
			CleanupBeforeUserDeleteForChildren();

		}


		#region Notification Handling

		public IMalNode PasteNotification(IMalNode sourceMalNode)
		{
			// A pasted writer without a link target is initialised as a detached single link, with
			// its own node passed as both arguments. The method always returns null.
			if (string.IsNullOrEmpty(LinkTargetGuid))
			{
				CustomLinkSingle.TargetLinkInitDetached(MalNode, MalNode, (ISingleCustomLink)MalNode.Extension);
			}
			return null;
		}

		public void NotificationPropertyName(string newName)
		{
			// Updates linked values first, then rewrites references from the previous name and
			// reference to the new ones in notifications and formulas.
			CustomLinkSingle.FindLinkUpdateValue(MalNode);
			ReferenceChangedEventArgs e = new ReferenceChangedEventArgs(MalNode.Reference, PreviousReference, newName, PreviousName);
			NotificationBase.OperandReferenceChanged(MalNode.MalSystem, e);
			FormulaScriptExpression.OperandReferenceChanged(MalNode.MalSystem, e);
		}
		#endregion
		#region Error Handling

		public ConfigurationState CheckLinkedEvents()
		{
			// A link counts only when it is active in the tree, its link flag is set and it stores
			// its event. With no such link, a warning is raised.
			bool linkedEvents = MalNode.GetChildListOfType("EventWriterEventGroupLink", true).Select(x => x.Extension).OfType<EventWriterEventGroupLink>().Any(x => (x.MalNode.Active && x.LinkActive) && x.StoreEvent);
			return ManageWarningStatus(UniqueStatusId.WarningNoLinkedEventChannel, Configuration.Properties.Resources.WarningNoLinkedEventChannel, !linkedEvents);
		}
		public override ConfigurationState CheckConfiguration()
		{
			return ConfigurationState.Ok | CheckMethodNameAndAlias() | CheckTriggerConfiguration() | CheckLinkedEvents();
		}
		public override bool CanExport()
		{
			// An inactive parent blocks export whatever the check says. Otherwise any state other
			// than Ok also blocks it.
			if (!MalNode.ParentMalNode.Active)
			{
				return false;
			}
			return (CheckConfiguration() == ConfigurationState.Ok);
		}

		#endregion
		#region export Handling

		public void DoExport(DatalogConfigurationWriter iw, List<IMalNode> nodes)
		{
			// A null or empty list exports nothing. The list also decides which child links are
			// written further down.
			if ((nodes == null) || (nodes.Count == 0)) 
			{ 
				return; 
			}

			if (!CanExport())
			{
				return;
			}
			MalNode.SetCurrentOperation(Configuration.Properties.Resources.CurrentOperationExportingEventWriter);
			iw.WriteOpenTag("eventwriter");
			iw.WriteParameter("name", ExportName, DatalogParameterType.String);
			iw.WriteParameter("alias", ExportAlias, DatalogParameterType.String);
			iw.WriteParameter("source", MalNode, DatalogParameterType.String);

			iw.WriteParameter("datafile", DatasetProjectSettings.ReplaceParameterPlaceholders(MalNode.ParentMalNode, MalNode.ParentMalNode.Name), DatalogParameterType.String);
			DoExportTriggerConfig(iw);

			// start_stop_triggerevents is written only in the StartAndStopTrigger,
			// StartIsInvertedStop and Master modes.
			if (Mode == TriggerConfigMode.StartAndStopTrigger || Mode == TriggerConfigMode.StartIsInvertedStop || Mode == TriggerConfigMode.Master)
			{
				iw.WriteParameter("start_stop_triggerevents", MalNode, DatalogParameterType.Bool);
			}
			iw.WriteParameter("useridentifier", MalNode, DatalogParameterType.String);
			foreach (var linkNode in MalNode.ChildMalNodeList.Where(nodes.Contains).Select(x=>x.Extension).OfType<LoggerObject>())
			{
				linkNode.DoExport(iw);
			}
			iw.WriteCloseTag("eventwriter");
		}

		#endregion
	}

}
