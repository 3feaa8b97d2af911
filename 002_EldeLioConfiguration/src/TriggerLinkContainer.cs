// EldeLio.Configuration.TriggerLinkContainer.cs

using System;
using System.Collections.Generic;
using System.Linq;
using CALVETIX.Acquisition.Model;
using Properties = EldeLio.Configuration.Properties;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
	/// <summary>
	/// Implementation aggregate for useful helper methodes for classes which implements ICustomLinkContainer
	/// </summary>
	public class TriggerLinkContainerImpl
	{

		#region Methods

		/// <summary>
		/// Gets the name of group according to the type of the target node.
		/// </summary>
		public static string GetLinkTypeName(IMalNode linkTargetNode)
		{
			// Simple and level script triggers and trigger-group triggers all share the group name
			// "TriggerGroupLink". Every other node gets an empty string, which GetLinkTargetNodes
			// treats as "not a link target".
			switch (linkTargetNode.Extension)
			{
				case ScriptTrigger scriptTrigger:
					switch (scriptTrigger.ScriptTriggerType)
					{
						case ScriptTrigger.TriggerTypes.simple:
						case ScriptTrigger.TriggerTypes.leveltrigger:
							return "TriggerGroupLink";
						case ScriptTrigger.TriggerTypes.unknown:
						case ScriptTrigger.TriggerTypes.triggergroup:
						default:
							return String.Empty;
					}
				case TriggerGroupTrigger _:
					return "TriggerGroupLink";
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Gets the list of the target nodes which are used to create the links.
		/// </summary>
		public static List<IMalNode> GetLinkTargetNodes(LoggerObject logObj)
		{
			// Triggers whose type name is empty are dropped, so only linkable trigger kinds get a
			// link node.
			return logObj.GetTriggerList().Where(x => !String.IsNullOrEmpty(GetLinkTypeName(x))).ToList();
		}

		/// <summary>
		/// Initializes the  parameter of link node corresponding to the target node.
		/// </summary>
		public static void InitCustomLinkData(IMalNode curMalNode, IMalNode linkTargetNode, IMalNode linkNode)
		{
			// Below a MonitoringRangeChannel, a link survives only if its target is a
			// MonitoringTrigger whose parent has the same name as the current node's parent. Any
			// other link node is removed, and nothing further is initialized.
			if (curMalNode.ParentMalNode.TypeName == "MonitoringRangeChannel")
			{
				if ((linkTargetNode.TypeName != "MonitoringTrigger") || (curMalNode.ParentMalNode.Name != linkTargetNode.ParentMalNode.Name))
				{
					linkNode.ParentMalNode.RemoveComponent(linkNode, false);
					return;
				}
			}

			// Targets whose extension is not a ScriptTrigger leave the link node as it is.
			switch (linkTargetNode.Extension)
			{
				case ScriptTrigger scriptTrigger:
					switch (scriptTrigger.ScriptTriggerType)
					{
						// The link is active only if the script trigger's Groups holds the current
						// node name in single quotes. For example, node Group1 matches the entry
						// 'Group1'.
						case ScriptTrigger.TriggerTypes.simple:
						case ScriptTrigger.TriggerTypes.leveltrigger:
							((TriggerGroupLink)linkNode.Extension).LinkActive = scriptTrigger.Groups.Any(x => x == "'" + curMalNode.Name + "'");
							break;
						case ScriptTrigger.TriggerTypes.unknown:
						case ScriptTrigger.TriggerTypes.triggergroup:
						default:
							// Unknown script triggers and trigger-group script triggers cannot be
							// linked, so their link node is removed.
							linkNode.ParentMalNode.RemoveComponent(linkNode, false);
							break;
					}
					break;
			}
		}

		/// <summary>
		/// Gets the position of link corresponding to the target node.
		/// In general it is difficult to estimate the location of the link. As the link types like script trigger, trigger group, 
		/// level trigger, standard trigger etc can be arranged in any order. Due to this reason we are not dependent on the index
		/// of the MalNode.ChildMalNodeList, since it can be changed my the user accidentally.
		/// We implement a heuristic based on the trigger types. We assume that the corresponding trigger types are at same order 
		/// within the linked container as in the reference container. 
		/// </summary>
		public static int GetCustomLinkIndex(IMalNode linkTargetNode, IMalNode linkNode)
		{
			// linkTargetNode is not used; the index depends only on the link node.
			return TriggerGroup.GetTriggerGroupLinkIndex(linkNode);
		}

		/// <summary>
		/// Gets the link target type of the link.
		/// </summary>
		public static string GetCustomLinkTargetTypeNameParameter(IMalNode linkNode)
		{
			return "LinkedTriggerTypeName";
		}

		/// <summary>
		/// Checks the state of the link and returns configuration state.
		/// </summary>
		public static ConfigurationState CheckStateOfCustomLinks(LoggerObject lobObj, IMalNode curMalNode)
		{
			// The container counts as empty when no child is both active and LinkActive, and also
			// when it has no children. The cast assumes every child extension is a
			// TriggerGroupLink.
			var isContainerEmpty = !curMalNode.ChildMalNodeList.Any(link => link.Active && ((TriggerGroupLink)link.Extension).LinkActive);

			return ConfigurationState.Ok
				| lobObj.ManageWarningStatus(LoggerObject.UniqueStatusId.WarningNoAssignedTrigger, Properties.Resources.WarningNoAssignedTrigger, isContainerEmpty);
		}

		#endregion

	}
}
