/*
 * Exports a monitoring trigger into a datalog configuration. DoExport writes a trigger element
 * carrying the evaluation mode read from the parent node, nests one group element per attached
 * trigger group or script trigger, and then writes the notification section.
 */
using System.Collections.Generic;
using System.Linq;
using CALVETIX.IPEmotion.Acquisition.MalApi;

namespace EldeLio
{
    public class  MonitoringTrigger : TriggerGroupTrigger
    {
        public override TriggerSelectionOptions SelectionOptions
        {
            get { return TriggerSelectionOptions.Selectable | TriggerSelectionOptions.SelectableForNotification; }
        }

        /// <summary>
        /// specifies the mode for evaluating the trigger groups
        /// </summary>
        public TriggerBase.TriggerMode Mode
        {
            // Reads the byte parameter actionTriggerMode from the parent node; when it is unset
            // the default 0 is cast to TriggerMode.
            get { return (TriggerBase.TriggerMode)(byte)MalNode.ParentMalNode.ReadParameterValue("actionTriggerMode", (byte)0); }
        }

        public override string DoExport(DatalogConfigurationWriter iw)
        {
            // Output goes only through the writer, so both paths return an empty string; a failed
            // CanExport writes nothing at all.
            if (!CanExport())
            {
                return string.Empty;
            }
            iw.WriteOpenTag("trigger");

            iw.WriteParameter("mode", Mode.ToString(), DatalogParameterType.StringWithoutInvComma);

            DoExportTriggerGroups(iw);
            iw.WriteCloseTag("trigger");

            // Written after the trigger close tag, so the notification section is a sibling of the
            // trigger element, not a child.
            NotificationMessage.DoExportNotificationSection(MalNode, iw);
            return string.Empty;
        }

        /// <summary>
        /// both standard TriggerGroups and ScriptTriggers (Typ WriteTriggerGroup) are exported by name beneath the trigger element.
        /// </summary>
        /// <param name="iw"></param>
        public override void DoExportTriggerGroups(DatalogConfigurationWriter iw)
        {
            // Trigger groups qualify when one of their active children has this node's name and
            // attachToGroup is true, and they export under ExportTriggerName. Script triggers
            // qualify when their type is triggergroup and the parent logger lists their name in
            // AssignedTriggerGroups. Names keep that order and are not deduplicated.
            List<IMalNode> mal_nodesList = GetActiveTriggerList();

            // all active trigger groups which are attached to the logger
            List<string> trigger_groupNames = mal_nodesList.Where(x => x.TypeName == "TriggerGroup"
                                                                       && x.ChildMalNodeList.Any(
                                                                           y => y.Active &&
                                                                                y.Name == MalNode.Name && 
                                                                                (bool)y.GetParameter("attachToGroup")))
                                                                      .Select(z => ((TriggerGroup)z.Extension).ExportTriggerName)
                                                                      .ToList();



            // all active script triggers with Type WriteTriggerGroup
            trigger_groupNames.AddRange(mal_nodesList.Where(x => x.TypeName == "ScriptTrigger" &&
                                                                ((ScriptTrigger)x.Extension).ScriptTriggerType == ScriptTrigger.TriggerTypes.triggergroup &&
                                                                ((LoggerObject)MalNode.ParentMalNode.Extension).AssignedTriggerGroups.Contains(x.Name))
                                                     .Select(z => z.Name));

            // An empty name list leaves the trigger element with only its mode.
            foreach (string trigger_groupName in trigger_groupNames)
            {
                iw.WriteOpenTag("group");
                iw.WriteParameter("name", trigger_groupName, DatalogParameterType.String);
                iw.WriteCloseTag("group");
            }
        }
    }
}
