/*
 * Holds an event writer's links to triggers. Links are added when the user creates the group and
 * synchronised after loading. GetLinkTypeName decides which trigger nodes may be linked, and
 * GetLinkTargetNodes filters the trigger list through it. InitCustomLinkData stamps each new link
 * with its target's type name, moves it to the trigger-group link index and copies the target's
 * active state. Export writes only links that are active and store their event.
 */
using CALVETIX.IPEmotion.Acquisition.MalApi;
using System.Collections.Generic;
using System.Linq;

namespace EldeLio
{
	public class EventWriterEventGroup : LoggerObject, ITriggerLinkStorageContainer, ICustomLinkContainer
	{
		public override void InitAfterUserCreate()
		{
			AddCustomLinks();
		}

		public override void InitAfterLoad()
		{
			SyncCustomLinks();
		}

		#region interface forITriggerLinkStorageContainer

		public string GetLinkTypeName(IMalNode linkTargetNode)
		{
			if (linkTargetNode.Extension is TriggerBase)
			{
				// Triggers outside a Monitoring subtree are always linkable, but inside Monitoring
				// only nodes other than TriggerGroup are. Anything that is not a TriggerBase gets
				// an empty name, which means no link.
				if (linkTargetNode.GetAncestorOfType("Monitoring") == null)
				{
					return "EventWriterEventGroupLink";
				}
				else 
				{
					if (linkTargetNode.TypeName != "TriggerGroup")
					{
						return "EventWriterEventGroupLink";
					}
				}
			}
			return string.Empty;
		}

		public List<IMalNode> GetLinkTargetNodes()
		{
			return GetTriggerList().Where(x => (!string.IsNullOrEmpty(GetLinkTypeName(x)))).ToList();
		}
		#endregion

		public void InitCustomLinkData(IMalNode linkTargetNode, IMalNode linkNode)
		{
			linkNode.SetParameter(GetCustomLinkTargetTypeNameParameter(linkNode), linkTargetNode.TypeName);
			MalNode.MoveComponent(linkNode, GetCustomLinkIndex(linkTargetNode, linkNode));
			linkNode.Active = linkTargetNode.Active;
		}

		public int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
		{
			return TriggerGroup.GetTriggerGroupLinkIndex(linkNode);
		}
		public string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
		{
			return "LinkedTriggerTypeName";
		}

		#region Error Handling

		public ConfigurationState CheckStateOfCustomLinks()
		{
			int state = (int)ConfigurationState.Ok;
			// Warns when a link is inactive in the tree although its link-active flag is set. The
			// cast requires every child to carry a CustomLink extension.
			bool someLinksInactive = MalNode.ChildMalNodeList.Any(link => !link.Active && ((CustomLink)link.Extension).LinkActive);
			state |= (int)ManageWarningStatus(UniqueStatusId.WarningTracedTriggerInactive, Configuration.Properties.Resources.WarningTracedTriggerInactive, someLinksInactive);
			return (ConfigurationState)state;
		}
		public override ConfigurationState CheckConfiguration()
		{
			return ConfigurationState.Ok | CheckStateOfCustomLinks();
		}
		#endregion

		#region export Handling

		public override string DoExport(DatalogConfigurationWriter iw)
		{
			if (!CanExport())
			{
				return string.Empty;
			}
			foreach (EventWriterEventGroupLink egl in MalNode.ChildMalNodeList.Select(x => x.Extension).OfType<EventWriterEventGroupLink>().Where(x => (x.MalNode.Active)&& (x.StoreEvent)))
			{
				egl.DoExport(iw);
			}
			return string.Empty;
		}
		#endregion
	}
}
