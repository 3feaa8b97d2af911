using EldeLio.Configuration.HelperClasses;
using CALVETIX.IPEmotion.Acquisition.MalApi;
using CALVETIX.Shared.Base;
using CALVETIX.Visual.Controls;
using CALVETIX.Visual.PropertyGrid;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace EldeLio
{
    /// <summary>
    /// Link of a trigger to one or more trigger groups.
    /// </summary>
    public class TriggerGroupTrigger : TriggerBase, IPatchAfterLoad
    {
        /// <summary>
        /// Initializes the trigger.
        /// </summary>
        public override void InitAfterUserCreate()
        {
            base.InitAfterUserCreate();
            // Links are registered after base initialisation, on both create and load, so they
            // exist either way.
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.Trigger);
        }

        /// <summary>
        /// Initializes the trigger.
        /// </summary>
        public override void InitAfterLoad()
        {
            base.InitAfterLoad();
            CustomLinkManager.AddLinks(MalNode, CustomLinkType.Trigger);
        }

        /// <summary>
        /// Removes the trigger from the CustomLink manager.
        /// </summary>
        public override void CleanupBeforeUserDelete()
        {
            base.CleanupBeforeUserDelete();
            // Links are removed only after base cleanup has run.
            CustomLinkManager.RemoveLinks(MalNode, CustomLinkType.Trigger);
        }

        /// <summary>
        /// Indicates whether any of the needed patches were already performed (defaults to false)
        /// </summary>
        public bool PatchingDone { get; private set; }

        /// <summary>
        /// Patching history of logger triggers, version &lt; 19.6 to populate a list of its linked triggergroups
        /// </summary>
        /// <param name="major"></param>
        /// <param name="minor"></param>
        /// <param name="revision"></param>
        public void PatchAfterLoad(int major, int minor, int revision)
        {
            // The version arguments are not consulted; only an empty list triggers the patch. A
            // list that is already stored is left untouched, so repeated calls do not overwrite
            // it.
            if (string.IsNullOrEmpty(AssignedTriggerGroupsList))
            {
                // Trigger groups under a MonitoringRangeChannel are excluded. A group qualifies
                // when it holds a child named like this trigger whose "attachToGroup" is true.
                // That parameter must be a bool for the cast to succeed.
                var linksToTriggerGroups = GetTriggerList().Where
                    (x => x.Extension is TriggerGroup && ! (x.ParentExtension is MonitoringRangeChannel) && x.ChildMalNodeList.Any
                        (link => link.Name == MalNode.Name && ((bool)link.GetParameter("attachToGroup"))))
                    .ToList();
                AssignedTriggerGroups = linksToTriggerGroups.Select(x => x.Name).ToList();
               
            }
            // This flag is set even when no patch was needed.
            PatchingDone = true;
        }

        /// <summary>
        /// Invoked when a change occurs in the datalog configuration while the trigger name is changed.
        /// </summary>
        public override void NotificationPropertyName(string newName)
        {
            base.NotificationPropertyName(newName);
            // The link manager is renamed after the base handles the new name.
            CustomLinkManager.RenameLinks(MalNode, CustomLinkType.Trigger);
        }

        /// <summary>
        /// Invoked when a change occurs in the datalog configuration while the trigger state is changed.
        /// </summary>
        public override void ChangeNotificationActive(bool newActiveState)
        {
            base.ChangeNotificationActive(newActiveState);
            // Link activation follows the trigger's new active state.
            CustomLinkManager.ActivateLinks(MalNode, CustomLinkType.Trigger, newActiveState);
        }

        /// <summary>
        /// Checking if a trigger is attached to at least one trigger group
        /// </summary>
        /// <returns>True if attached to any triggergroup, false else.</returns>
        public bool IsTriggerAttachedToAnyTriggerGroup()
        {
            // Only active trigger groups count, and only through an active child link that carries
            // this trigger's name.
            bool isAttachedInConfigGroup = GetActiveTriggerList().Any(x => x.TypeName == "TriggerGroup" && x.ChildMalNodeList.Any(y => y.Active && y.Name == MalNode.Name));
            
            // TimelogTriggerGroups are searched recursively below Datasets. When there is no
            // Datasets node, only the trigger groups found above count.
            IMalNode datasets = MalNode.MalSystem.GetFirstChildOfType("Datasets", false);
            if (datasets != null)
            {
                List<IMalNode> tggs = datasets.GetChildListOfType("TimelogTriggerGroup", true).ToList();
                isAttachedInConfigGroup |= tggs.Any(x => x.ChildMalNodeList.Any(y => y.Active && y.Name == MalNode.Name));
            }
            return isAttachedInConfigGroup;
        }

        /// <summary>
        /// Implements the trigger group export to the configuration file.
        /// </summary>
        /// <param name="iw">Configuration file stream</param>
        public virtual void DoExportTriggerGroups(DatalogConfigurationWriter iw)
        {
            // One group element is written per assigned name; an empty list writes nothing.
            foreach (string name in AssignedTriggerGroups)
            {
                iw.WriteOpenTag("group");

                iw.WriteParameter("name", name, DatalogParameterType.String);

                iw.WriteCloseTag("group");
            }
        }
    }
}
