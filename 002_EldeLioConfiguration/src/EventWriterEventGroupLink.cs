/*
 * Represents one event link under an event group. Its link-active flag is the storeEvent
 * parameter, its event type is kept as an integer parameter, and its export writes the name and
 * type as either a trigger or an event element.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Diagnostics.CodeAnalysis;
using System.Linq;


namespace EldeLio
{
	public class EventWriterEventGroupLink : CustomLink
	{
		protected override string ParameterNameLinkActive { get { return "storeEvent"; } }

		[ExcludeFromCodeCoverage]
		public override void SyncParameters() { }

		/// <summary>
		/// trigger is 0, and marker_point and marker_range follow as 1 and 2. Export writes the
		/// member name through ToString, so renaming a member changes the exported text.
		/// </summary>
		public enum EventTypes
		{
			trigger = 0,
			marker_point,
			marker_range
		}

		public EventTypes EventType
		{
			get { return (EventTypes)(int)MalNode.GetParameter("type"); }
			set { MalNode.SetParameter("type", (int)value); }
		}

		public bool StoreEvent
		{
			get { return (bool)MalNode.GetParameter("storeEvent"); }
			set { MalNode.SetParameter("storeEvent", value); }
		}

		#region Error Handling

		public ConfigurationState CheckForEqualNames()
		{
			int state = (int)ConfigurationState.Ok;
			// Any other sibling with the same name, of any type, raises the equal-names error.
			bool equalNames = MalNode.ParentMalNode.ChildMalNodeList.Any(x => (x != MalNode) && (x.Name == MalNode.Name));
			state |= (int)ManageErrorStatus(UniqueStatusId.ErrorNotAllowedEqualNames, Configuration.Properties.Resources.ErrorNotAllowedEqualNames, equalNames);
			return (ConfigurationState)state;
		}
		public override ConfigurationState CheckConfiguration()
		{
			return ConfigurationState.Ok | base.CheckConfiguration() | CheckForEqualNames();
		}
		#endregion

		#region export Handling

		public override string DoExport(DatalogConfigurationWriter iw)
		{
			if (!CanExport())
			{
				return string.Empty;
			}
			// Links to a ScriptTrigger are exported as trigger elements, and every other target as
			// an event element, with identical name and type parameters.
			if (LinkTargetNode.Extension is ScriptTrigger)
			{
				iw.WriteOpenTag("trigger");
				
				iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
				iw.WriteParameter("type", EventType.ToString(), DatalogParameterType.StringWithoutInvComma);
				
				iw.WriteCloseTag("trigger");
			}
			else
			{
				iw.WriteOpenTag("event");
				
				iw.WriteParameter("name", MalNode.Name, DatalogParameterType.String);
				iw.WriteParameter("type", EventType.ToString(), DatalogParameterType.StringWithoutInvComma);
				
				iw.WriteCloseTag("event");
			}
			return string.Empty;
		}
		#endregion
	}
}
